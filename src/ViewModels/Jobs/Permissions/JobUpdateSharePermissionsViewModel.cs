/*
 * Job that replaces a file share's stored access policies. It reads the share's current
 * permissions, rebuilds the policy set from the supplied list, and writes it back in one call.
 * With a null list, the fetched permissions are written back as they are.
 */
using SDKFile = Microsoft.WindowsAzure.Storage.File;
using System.Collections.Generic;
using SDK = Microsoft.WindowsAzure.Storage;
namespace AzureStorageManager.ViewModels.Jobs.Permissions
{
    class JobUpdateSharePermissionsViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateSharePermissions, Share.Name);
            }
        }
        public ShareViewModel Share { get; set; }
        public List<SharedAccessPolicyForShareViewModel> SharedAccessPolicies { get; set; }

        protected override void RunJob()
        {

            SDKFile.CloudFileShare share = Share.Share;
            // Read-modify-write: this fetch supplies the object that SetPermissions later sends
            // back.
            SDKFile.FileSharePermissions sharePermissions = share.GetPermissions();
            // An empty list clears every policy. Keys come from each entry and must be distinct,
            // since each is added into a keyed collection.
            if (SharedAccessPolicies != null)
            {
                sharePermissions.SharedAccessPolicies.Clear();
                SharedAccessPolicies.ForEach(sap =>
                {
                    sharePermissions.SharedAccessPolicies.Add(
                        sap.Key, new SDKFile.SharedAccessFilePolicy()
                        {
                            Permissions = sap.Permissions,
                            SharedAccessExpiryTime = sap.SharedAccessExpiryTime,
                            SharedAccessStartTime = sap.SharedAccessStartTime
                        });
                });
            }
            // Nothing changes on the service until this call.
            share.SetPermissions(sharePermissions);
        }
    }
}
