/*
 * Adapts the shared policy view model to file share permissions, either with defaults for a new
 * policy or with values copied from a stored one.
 */
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using Microsoft.WindowsAzure.Storage.File;
    using Microsoft.WindowsAzure.Storage.Shared.Protocol;

    class SharedAccessPolicyForShareViewModel : SharedAccessPolicyViewModel<SharedAccessFilePermissions>
    {
        public SharedAccessPolicyForShareViewModel() : base()
        {
            this.Permissions = SharedAccessFilePermissions.Read | SharedAccessFilePermissions.List;
            this.SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
        }
        /// <summary>
        /// With a null policy only Key is set, leaving default permissions and no times, unlike the
        /// parameterless form's Read, List and one-day expiry.
        /// </summary>
        public SharedAccessPolicyForShareViewModel(string key, SharedAccessFilePolicy policy = null)
            : base()
        {
            Key = key;
            if (policy != null)
            {
                Permissions = policy.Permissions;
                SharedAccessExpiryTime = policy.SharedAccessExpiryTime;
                SharedAccessStartTime = policy.SharedAccessStartTime;
            }
        }
    }
}
