/*
 * Edits one stored access policy for a queue, with a flag for each of Read, Add, Update and
 * ProcessMessages. An existing policy supplies permissions and both times; a new one gets Read
 * only, an expiry one day after now in UTC, and no start time. Each setter flips its flag with XOR
 * and then raises its own name and PermissionsText.
 */
using System;
using Microsoft.WindowsAzure.Storage.Queue;

namespace AzureStorageManager.ViewModels
{
    internal class SharedAccessPolicyForQueueViewModel : SharedAccessPolicyViewModel<SharedAccessQueuePermissions>
    {
        /// <summary>
        /// A null val marks a new, unsaved policy named by key.
        /// </summary>
        public SharedAccessPolicyForQueueViewModel(string key, SharedAccessQueuePolicy val = null)
        {
            Key = key;

            if (val != null)
            {
                Permissions = val.Permissions;
                SharedAccessExpiryTime = val.SharedAccessExpiryTime;
                SharedAccessStartTime = val.SharedAccessStartTime;
            }
            else
            {
                Permissions = SharedAccessQueuePermissions.Read;
                SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            }
        }

        /// <summary>
        /// The value set is ignored and the flag is toggled. Example: Read|Add with CanRead set
        /// false becomes Add, and setting false again restores Read|Add.
        /// </summary>
        public bool CanRead
        {
            get { return (Permissions & SharedAccessQueuePermissions.Read) == SharedAccessQueuePermissions.Read; }
            set
            {
                Permissions ^= SharedAccessQueuePermissions.Read;
                RaisePropertyChanged("CanRead");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanAdd
        {
            get { return SharedAccessQueuePermissions.Add == (SharedAccessQueuePermissions.Add & Permissions); }
            set
            {
                Permissions ^= SharedAccessQueuePermissions.Add;
                RaisePropertyChanged("CanAdd");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanUpdate
        {
            get { return SharedAccessQueuePermissions.Update == (SharedAccessQueuePermissions.Update & Permissions); }
            set
            {
                Permissions ^= SharedAccessQueuePermissions.Update;
                RaisePropertyChanged("CanUpdate");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        /// <summary>
        /// ProcessMessages uses the same toggle, so setting true when it is already set clears it.
        /// </summary>
        public bool CanProcessMessages
        {
            get
            {
                return SharedAccessQueuePermissions.ProcessMessages ==
                       (SharedAccessQueuePermissions.ProcessMessages & Permissions);
            }
            set
            {
                Permissions ^= SharedAccessQueuePermissions.ProcessMessages;
                RaisePropertyChanged("CanProcessMessages");
                RaisePropertyChanged(() => PermissionsText);
            }
        }
    }
}
