/*
 * Edits one stored access policy for a blob container. The constructor copies permissions and both
 * times from an existing policy, or for a new one sets List and Read with an expiry one day after
 * now in UTC and leaves the start time unset. Each Can property tests one flag in Permissions,
 * flips it when set, and raises both its own name and PermissionsText so the permission summary
 * updates with every change.
 */
using System;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    internal class SharedAccessPolicyForContainerViewModel : SharedAccessPolicyViewModel<SharedAccessBlobPermissions>
    {
        /// <summary>
        /// Key is the policy identifier; a null val means a new policy that has not been saved.
        /// </summary>
        public SharedAccessPolicyForContainerViewModel(string key, SharedAccessBlobPolicy val = null)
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
                Permissions = SharedAccessBlobPermissions.List | SharedAccessBlobPermissions.Read;
                SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            }
        }

        /// <summary>
        /// The setter ignores the value it gets and flips the flag with XOR, so it is right only
        /// when that value is the opposite of the getter's. Example: from List|Read, setting false
        /// gives List; setting false again gives List|Read.
        /// </summary>
        public bool CanRead
        {
            get { return (Permissions & SharedAccessBlobPermissions.Read) == SharedAccessBlobPermissions.Read; }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.Read;
                RaisePropertyChanged("CanRead");
                // PermissionsText comes from the base class and is raised here by expression
                // because every flag change alters it.
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanWrite
        {
            get { return SharedAccessBlobPermissions.Write == (SharedAccessBlobPermissions.Write & Permissions); }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.Write;
                RaisePropertyChanged("CanWrite");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanList
        {
            get { return SharedAccessBlobPermissions.List == (SharedAccessBlobPermissions.List & Permissions); }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.List;
                RaisePropertyChanged("CanList");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanDelete
        {
            get { return SharedAccessBlobPermissions.Delete == (SharedAccessBlobPermissions.Delete & Permissions); }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.Delete;
                RaisePropertyChanged("CanDelete");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        /// <summary>
        /// Add and Create flip their flags the same way as CanRead, so the same rule holds: each
        /// set toggles and does not assign.
        /// </summary>
        public bool CanAdd
        {
            get { return SharedAccessBlobPermissions.Add == (SharedAccessBlobPermissions.Add & Permissions); }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.Add;
                RaisePropertyChanged("CanAdd");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        public bool CanCreate
        {
            get { return SharedAccessBlobPermissions.Create == (SharedAccessBlobPermissions.Create & Permissions); }
            set
            {
                Permissions ^= SharedAccessBlobPermissions.Create;
                RaisePropertyChanged("CanCreate");
                RaisePropertyChanged(() => PermissionsText);
            }
        }
    }
}
