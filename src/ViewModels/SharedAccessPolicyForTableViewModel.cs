/*
 * Edits one stored access policy for a table, with a flag for each of Add, Query, Update and
 * Delete. An existing policy supplies permissions and both times; a new one gets Query only, an
 * expiry one day after now in UTC, and no start time, the same defaults TablePropertiesViewModel
 * uses for ad-hoc tokens. Each setter flips its flag and raises its own name and PermissionsText.
 */
using System;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels
{
    internal class SharedAccessPolicyForTableViewModel : SharedAccessPolicyViewModel<SharedAccessTablePermissions>
    {
        /// <summary>
        /// key names the policy; val is null when a policy is being created.
        /// </summary>
        public SharedAccessPolicyForTableViewModel(string key, SharedAccessTablePolicy val = null)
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
                Permissions = SharedAccessTablePermissions.Query;
                SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            }
        }

        /// <summary>
        /// Setting the property XORs its flag no matter which value is passed. Example: Query with
        /// CanAdd set true gives Query|Add, and setting true again gives Query.
        /// </summary>
        public bool CanAdd
        {
            get { return (Permissions & SharedAccessTablePermissions.Add) == SharedAccessTablePermissions.Add; }
            set
            {
                Permissions ^= SharedAccessTablePermissions.Add;
                RaisePropertyChanged("CanAdd");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanQuery
        {
            get { return (Permissions & SharedAccessTablePermissions.Query) == SharedAccessTablePermissions.Query; }
            set
            {
                Permissions ^= SharedAccessTablePermissions.Query;
                RaisePropertyChanged("CanQuery");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanUpdate
        {
            get { return (Permissions & SharedAccessTablePermissions.Update) == SharedAccessTablePermissions.Update; }
            set
            {
                Permissions ^= SharedAccessTablePermissions.Update;
                RaisePropertyChanged("CanUpdate");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanDelete
        {
            get { return (Permissions & SharedAccessTablePermissions.Delete) == SharedAccessTablePermissions.Delete; }
            set
            {
                Permissions ^= SharedAccessTablePermissions.Delete;
                RaisePropertyChanged("CanDelete");
                RaisePropertyChanged(() => PermissionsText);
            }
        }
    }
}
