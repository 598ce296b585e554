/*
 * Holds the connection settings of one storage account: the name, either an account key or a SAS
 * token, the HTTPS flag, and the choice between the global cloud and the China cloud.
 * StorageConnectionString is derived from these unless one was set directly, and the setters of
 * its inputs also raise its change. VerifyConnectionAsync tests the settings by listing the first
 * segment of blob containers, and puts any error text in VerifyMessage.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    public class StorageAccountViewModel : ViewModelBase
    {
        /// <summary>
        /// Each template takes the account name as {0} and the account key as {1}. The getter picks
        /// one by Https and IsAzureChina.
        /// </summary>
        private const string StorageConnectionStringHttpsUS = "BlobEndpoint=https://{0}.blob.core.windows.net/;QueueEndpoint=https://{0}.queue.core.windows.net/;TableEndpoint=https://{0}.table.core.windows.net/;FileEndpoint=https://{0}.file.core.windows.net/;AccountName={0};AccountKey={1}";
        private const string StorageConnectionStringChina = "BlobEndpoint=http://{0}.blob.core.chinacloudapi.cn/;QueueEndpoint=http://{0}.queue.core.chinacloudapi.cn/;TableEndpoint=http://{0}.table.core.chinacloudapi.cn/;FileEndpoint=http://{0}.file.core.chinacloudapi.cn/;AccountName={0};AccountKey={1}";

        private const string StorageConnectionStringUS = "BlobEndpoint=https://{0}.blob.core.windows.net/;QueueEndpoint=https://{0}.queue.core.windows.net/;TableEndpoint=https://{0}.table.core.windows.net/;FileEndpoint=https://{0}.file.core.windows.net/;AccountName={0};AccountKey={1}";
        private const string StorageConnectionStringHttpsChina = "BlobEndpoint=https://{0}.blob.core.chinacloudapi.cn/;QueueEndpoint=https://{0}.queue.core.chinacloudapi.cn/;TableEndpoint=https://{0}.table.core.chinacloudapi.cn/;FileEndpoint=https://{0}.file.core.chinacloudapi.cn/;AccountName={0};AccountKey={1}";

        /// <summary>
        /// Set only directly. When it is null or whitespace, the getter builds a string from the
        /// fields below.
        /// </summary>
        private string storageConnectionString;
        private string storageName;
        /// <summary>
        /// Key mode is the default. StorageTypeViewModel uses SAS whenever this is false, while
        /// VerifyConnectionAsync checks UsingSASToken separately.
        /// </summary>
        private bool usingAccountKey = true;
        private bool usingSASToken;
        private string storageKey;
        private string sasToken;
        private bool https;
        private bool isAzureChina;
        private string verifyMessage;

        public string StorageConnectionString
        {
            get
            {
                // A stored value wins over the templates, so changes to the name, key or flags
                // have no effect on the result until that value is cleared.
                if (!string.IsNullOrWhiteSpace(storageConnectionString))
                    return storageConnectionString;

                // Example: with Https false and IsAzureChina true, StorageConnectionStringChina is
                // chosen and formatted with StorageName and StorageKey.
                if (Https)
                {
                    if (IsAzureChina)
                    {
                        return string.Format(StorageConnectionStringHttpsChina, StorageName, StorageKey);
                    }

                    return string.Format(StorageConnectionStringHttpsUS, StorageName, StorageKey);
                }

                if (IsAzureChina)
                {
                    return string.Format(StorageConnectionStringChina, StorageName, StorageKey);
                }

                return string.Format(StorageConnectionStringUS, StorageName, StorageKey);
            }

            set
            {
                // This setter raises no change notification, unlike the setters of the values the
                // string is built from.
                storageConnectionString = value;
            }
        }

        public string DnsSuffix
        {
            get
            {
                // Also used as the endpoint suffix when an account is built from a SAS token.
                if (IsAzureChina)
                    return "core.chinacloudapi.cn";

                return "core.windows.net";
            }
        }

        public string StorageName
        {
            get { return storageName; }
            set
            {
                if (storageName == value)
                    return;

                storageName = value;
                RaisePropertyChanged(nameof(StorageName));
                RaisePropertyChanged(() => StorageConnectionString);
            }
        }

        public bool UsingAccountKey
        {
            get { return usingAccountKey; }
            set
            {
                if (usingAccountKey == value)
                    return;

                usingAccountKey = value;
                RaisePropertyChanged(nameof(UsingAccountKey));
                // The two flags are kept in separate fields; nothing here sets one from the other.
                RaisePropertyChanged(() => UsingSASToken);
            }
        }

        public bool UsingSASToken
        {
            get { return usingSASToken; }
            set
            {
                if (usingSASToken == value)
                    return;

                usingSASToken = value;
                RaisePropertyChanged(nameof(UsingSASToken));
                RaisePropertyChanged(() => UsingSASToken);
            }
        }

        public string StorageKey
        {
            get { return storageKey; }
            set
            {
                if (storageKey == value)
                    return;

                storageKey = value;
                RaisePropertyChanged(nameof(StorageKey));
                RaisePropertyChanged(() => StorageConnectionString);
            }
        }

        public string SASToken
        {
            get { return sasToken; }
            set
            {
                if (sasToken == value)
                    return;

                sasToken = value;
                RaisePropertyChanged(nameof(SASToken));
            }
        }

        public bool Https
        {
            get { return https; }
            set
            {
                if (https == value)
                    return;

                https = value;
                RaisePropertyChanged(nameof(Https));
                RaisePropertyChanged(() => StorageConnectionString);
            }
        }

        public bool IsAzureChina
        {
            get { return isAzureChina; }
            set
            {
                if (isAzureChina == value)
                    return;

                isAzureChina = value;

                RaisePropertyChanged(nameof(IsAzureChina));

                RaisePropertyChanged(() => StorageConnectionString);
            }
        }

        public string VerifyMessage
        {
            get { return verifyMessage; }
            set 
            {
                if (verifyMessage == value)
                    return;

                verifyMessage = value;
                RaisePropertyChanged(nameof(VerifyMessage));
            }
        }

        public async Task<bool> VerifyConnectionAsync()
        {
            // Cleared first so that a message from an earlier failed check does not stay after a
            // success.
            VerifyMessage = string.Empty;

            try
            {
                if (UsingAccountKey)
                {
                    // Listing one segment with a null token is a single request that needs valid
                    // credentials. Parse throws on a malformed string, and the general catch turns
                    // that into a message.
                    await CloudStorageAccount.Parse(StorageConnectionString).CreateCloudBlobClient().ListContainersSegmentedAsync(null);
                }
                else if (UsingSASToken)
                {
                    // With a SAS token, the account is built from the token, name, DNS suffix and
                    // HTTPS flag instead of from a connection string.
                    await new CloudStorageAccount(new StorageCredentials(SASToken), StorageName, DnsSuffix, Https)
                        .CreateCloudBlobClient().ListContainersSegmentedAsync(null);
                }

                // Also reached when neither flag is set; in that case no request is made and true
                // is returned.
                return true;
            }
            catch(StorageException ex)
            {
                // The HTTP status text is preferred when the service returned one; otherwise the
                // exception message is shown.
                if (ex.RequestInformation != null && ex.RequestInformation.HttpStatusMessage != null)
                {
                    VerifyMessage = ex.RequestInformation.HttpStatusMessage;
                }
                else
                {
                    VerifyMessage = ex.Message;
                }

                return false;
            }
            catch (System.Exception ex)
            {
                // Any other exception also yields false with its message, and nothing is rethrown.
                VerifyMessage = ex.Message;
                return false;
            }
        }
    }
}
