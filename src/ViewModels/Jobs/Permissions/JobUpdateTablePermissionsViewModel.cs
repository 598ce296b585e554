/*
 * Job that replaces a storage table's stored access policies. It fetches the table's current
 * permissions, replaces the policy set with the supplied list, and saves it back in one call. A
 * null list writes back the fetched permissions without change.
 */
using SDKTable = Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using SDK = Microsoft.WindowsAzure.Storage;
namespace AzureStorageManager.ViewModels.Jobs.Permissions
{
    class JobUpdateTablePermissionsViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateTablePermissions, Table.Name);
            }
        }
        public TableViewModel Table { get; set; }
        public List<SharedAccessPolicyForTableViewModel> SharedAccessPolicies { get; set; }

        protected override void RunJob()
        {

            SDKTable.CloudTable table = Table.Table;
            // The fetched permissions object is edited in place and then sent back below.
            SDKTable.TablePermissions tablePermissions = table.GetPermissions();
            // An empty list removes all stored policies. Each entry's key names the policy, so
            // keys must not repeat.
            if (SharedAccessPolicies != null)
            {
                tablePermissions.SharedAccessPolicies.Clear();
                SharedAccessPolicies.ForEach(sap =>
                {
                    tablePermissions.SharedAccessPolicies.Add(
                        sap.Key, new Microsoft.WindowsAzure.Storage.Table.SharedAccessTablePolicy()
                        {
                            Permissions = sap.Permissions,
                            SharedAccessExpiryTime = sap.SharedAccessExpiryTime,
                            SharedAccessStartTime = sap.SharedAccessStartTime
                        });
                });
            }
            // The single write that applies the new policy set on the service.
            table.SetPermissions(tablePermissions);
        }
    }
}
