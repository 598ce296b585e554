/*
 * Generic base for a stored access policy row: key, permissions, and start and expiry times, each
 * raising change notifications for binding.
 */
using System;
using System.Linq.Expressions;

namespace AzureStorageManager.ViewModels
{
    abstract class SharedAccessPolicyViewModel<TPermissions> : ViewModelBase
       where TPermissions : struct, IConvertible
    {
        private string _key;
        private TPermissions _permissions;
        private DateTimeOffset? _sharedAccessExpiryTime;
        private DateTimeOffset? _sharedAccessStartTime;

        public string Key
        {
            get { return _key; }
            set
            {
                if (_key == value) { return; }
                _key = value;
                this.RaisePropertyChanged("Key");
            }
        }

        /// <summary>
        /// No equality check, since == is not defined for a type parameter constrained only to
        /// struct; every set raises both Permissions and the derived PermissionsText.
        /// </summary>
        public TPermissions Permissions
        {
            get { return _permissions; }
            set
            {
                _permissions = value;
                RaisePropertyChanged("Permissions");
                RaisePropertyChanged(() => PermissionsText);
            }
        }

        /// <summary>
        /// The enum's ToString; for a flags value such as Read | List it gives "Read, List".
        /// </summary>
        public string PermissionsText
        {
            get { return _permissions.ToString(); }
        }

        /// <summary>
        /// Same type as the SDK policy times copied in, so no conversion is needed.
        /// </summary>
        public DateTimeOffset? SharedAccessExpiryTime
        {
            get { return _sharedAccessExpiryTime; }
            set
            {
                if (_sharedAccessExpiryTime == value) { return; }
                _sharedAccessExpiryTime = value;
                RaisePropertyChanged("SharedAccessExpiryTime");
            }
        }

        public DateTimeOffset? SharedAccessStartTime
        {
            get { return _sharedAccessStartTime; }
            set
            {
                if (_sharedAccessStartTime == value) { return; }
                _sharedAccessStartTime = value;
                RaisePropertyChanged("SharedAccessStartTime");
            }
        }
    }
}
