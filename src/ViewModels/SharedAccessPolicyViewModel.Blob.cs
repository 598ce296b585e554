/*
 * Holds one named blob shared access policy as a bindable view model: the policy identifier, its
 * permission flags and its optional start and expiry times. Each setter raises a change
 * notification only when the value really changes. The constructor copies the values from an SDK
 * policy once, and nothing here writes edits back.
 */
using GalaSoft.MvvmLight;
using System;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class SharedAccessPolicyViewModel : ViewModelBase
    {
        string _key;
        public string Key {

            get { return _key; }
            set
            {
                if (_key != value)
                {
                    _key = value;
                    RaisePropertyChanged("Key");
                }
            }
        }


        SharedAccessBlobPermissions _permissions;
        /// <summary>
        /// A flags enum, so one value can hold several permissions such as read together with
        /// write.
        /// </summary>
        public SharedAccessBlobPermissions Permissions {

            get { return _permissions; }
            set
            {
                if (_permissions != value)
                {
                    _permissions = value;
                    RaisePropertyChanged("Permissions");
                }
            }

        }
        /// <summary>
        /// Null means the policy leaves the expiry time unset.
        /// </summary>
        DateTimeOffset? _sharedAccessExpiryTime;
        public DateTimeOffset? SharedAccessExpiryTime {
            get { return _sharedAccessExpiryTime; }
            set {
                if (_sharedAccessExpiryTime != value)
                {
                    _sharedAccessExpiryTime = value;
                    RaisePropertyChanged("SharedAccessExpiryTime");
                }
            }
        }
        DateTimeOffset? _sharedAccessStartTime;
        public DateTimeOffset? SharedAccessStartTime {
            get { return _sharedAccessStartTime; }
            set
            {
                if (_sharedAccessStartTime != value)
                {
                    _sharedAccessStartTime = value;
                    RaisePropertyChanged("SharedAccessStartTime");
                }
            }
        }

        /// <summary>
        /// The key is the identifier the policy is stored under; val must not be null, because its
        /// fields are read at once.
        /// </summary>
        public SharedAccessPolicyViewModel(string key,SharedAccessBlobPolicy val)
        {
            Key = key;
            Permissions = val.Permissions;
            SharedAccessExpiryTime = val.SharedAccessExpiryTime;
            SharedAccessStartTime = val.SharedAccessStartTime;

        }

    }
}
