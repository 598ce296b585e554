/*
 * Base for the service nodes under a storage account. It gives them a CloudStorageAccount built
 * from their parent's settings, and a folder count that raises change notifications.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;

namespace AzureStorageManager.ViewModels
{
    class StorageTypeViewModel : FolderViewModel
    {
        private int folderCount;

        protected CloudStorageAccount GetCloudStorageAccount()
        {
            // Parent must be a StorageViewModel: any other parent leaves this null, and the next
            // line throws. Any mode other than account key falls back to the SAS token.
            StorageViewModel vmStorage = Parent as StorageViewModel;

            if (vmStorage.StorageAccount.UsingAccountKey)
                return CloudStorageAccount.Parse(vmStorage.StorageAccount.StorageConnectionString);
            else
                return new CloudStorageAccount(new StorageCredentials(vmStorage.StorageAccount.SASToken), vmStorage.StorageAccount.StorageName, vmStorage.StorageAccount.DnsSuffix, vmStorage.StorageAccount.Https);
        }

        public int FolderCount
        {
            get { return folderCount; }
            set
            {
                if (folderCount == value)
                    return;

                folderCount = value;
                RaisePropertyChanged(nameof(FolderCount));
            }
        }
    }
}
