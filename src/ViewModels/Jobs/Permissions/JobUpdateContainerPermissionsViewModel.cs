/*
 * Job that changes a blob container's access settings by read-modify-write. It fetches the current
 * permissions, optionally overrides the public access level, and optionally replaces the whole set
 * of stored access policies. It then writes the result back in one call. Leaving an input null
 * keeps that part as it is on the service.
 */
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDS = Microsoft.WindowsAzure.Storage;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels.Jobs.Permissions
{
    class JobUpdateContainerPermissionsViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateContainerPermissions, Container.Name);
            }
        }
        public ContainerViewModel Container { get; set; }
        public SDKBlob.BlobContainerPublicAccessType? PublicAccessType { get; set; }
        public List<SharedAccessPolicyForContainerViewModel> SharedAccessPolicies { get; set; }

        protected override void RunJob()
        {

            SDKBlob.CloudBlobContainer container = Container.Container;
            // Reading first keeps whichever part is not being changed: updating only the policies
            // leaves public access alone, and updating only public access leaves the policies
            // alone.
            SDKBlob.BlobContainerPermissions blobContainerPermissions = container.GetPermissions();
            // Null means "leave unchanged", not "no public access".
            if (PublicAccessType != null)
            {
                blobContainerPermissions.PublicAccess = (SDKBlob.BlobContainerPublicAccessType)PublicAccessType;
            }
            // Null keeps the existing policies, and an empty list removes them all. Policy keys
            // must be distinct, since each one is added into a keyed collection.
            if (SharedAccessPolicies != null)
            {
                blobContainerPermissions.SharedAccessPolicies.Clear();
                SharedAccessPolicies.ForEach(sap =>
                {
                    blobContainerPermissions.SharedAccessPolicies.Add(
                        sap.Key, new SDKBlob.SharedAccessBlobPolicy()
                        {
                            Permissions = sap.Permissions,
                            SharedAccessExpiryTime = sap.SharedAccessExpiryTime,
                            SharedAccessStartTime = sap.SharedAccessStartTime
                        });
                });
            }
            // Public access and policies are sent together in this single call, so nothing changes
            // on the service before it.
            container.SetPermissions(blobContainerPermissions);
        }
    }
}
