/*
 * Job that replaces a storage queue's stored access policies. It reads the queue's current
 * permissions, swaps the policy set for the supplied list, and writes the permissions back in one
 * call. A null list sends the fetched permissions back unchanged.
 */
using SDKQueue = Microsoft.WindowsAzure.Storage.Queue;
using System.Collections.Generic;
using SDK = Microsoft.WindowsAzure.Storage;
namespace AzureStorageManager.ViewModels.Jobs.Permissions
{
    class JobUpdateQueuePermissionsViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateQueuePermissions, Queue.Name);
            }
        }
        public QueueViewModel Queue { get; set; }
        public List<SharedAccessPolicyForQueueViewModel> SharedAccessPolicies { get; set; }

        protected override void RunJob()
        {

            SDKQueue.CloudQueue queue = Queue.Queue;
            // Fetched first so the object written back starts from the service's current state.
            SDKQueue.Protocol.QueuePermissions queuePermissions = queue.GetPermissions();
            // An empty list removes every stored policy. Each entry's key names its policy and
            // must be unique in the list.
            if (SharedAccessPolicies != null)
            {
                queuePermissions.SharedAccessPolicies.Clear();
                SharedAccessPolicies.ForEach(sap =>
                {
                    queuePermissions.SharedAccessPolicies.Add(
                        sap.Key, new SDKQueue.SharedAccessQueuePolicy()
                        {
                            Permissions = sap.Permissions,
                            SharedAccessExpiryTime = sap.SharedAccessExpiryTime,
                            SharedAccessStartTime = sap.SharedAccessStartTime
                        });
                });
            }
            // The policy replacement reaches the service only here.
            queue.SetPermissions(queuePermissions);
        }
    }
}
