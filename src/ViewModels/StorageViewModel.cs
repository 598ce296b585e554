/*
 * Represents one storage account node in the tree, with fixed children for blobs, tables, queues
 * and files created in the constructor. Its name comes from the attached StorageAccountViewModel
 * when one is set. GetContainers and GetTables refresh the matching child and return its folders.
 * GetAccountSAS signs an account-level SAS from the account's connection string.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels
{
    class StorageViewModel : FolderViewModel
    {
        private BlobsViewModel vmBlobs;
        private Properties.StoragePropertiesViewModel _properties;
        private StorageAccountViewModel storageAccount;

        public StorageViewModel()
        {
            // The blobs node is kept in a field for GetContainers, and each child receives this
            // node in its constructor.
            vmBlobs = new BlobsViewModel(this);

            AddStorageType(vmBlobs);
            AddStorageType(new TablesViewModel(this));
            AddStorageType(new QueuesViewModel(this));
            AddStorageType(new FilesViewModel(this));

            this.IsLoaded = true;
        }

        public override string Name
        {
            get
            {
                // Without an account, the name set on the base is shown. Setting StorageAccount
                // raises Name, so the displayed name follows the account.
                if (storageAccount != null)
                    return storageAccount.StorageName;

                return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        public Properties.StoragePropertiesViewModel Properties
        {
            get
            {
                // Created on first access and reused after that.
                if (_properties == null)
                {
                    _properties = new Properties.StoragePropertiesViewModel(this);
                }

                return _properties;
            }
        }

        public StorageAccountViewModel StorageAccount
        {
            get { return storageAccount; }
            set
            {
                if (storageAccount == value)
                    return;

                storageAccount = value;
                RaisePropertyChanged(nameof(StorageAccount));
                RaisePropertyChanged(() => Name);
            }
        }

        public ObservableCollection<FolderViewModel> GetTables()
        {
            // The tables node stands in StorageTypes, where the constructor puts it.
            FolderViewModel vmTables = GetFolderByType(typeof(TablesViewModel));

            // Refresh is called on every request, not only the first.
            vmTables.Refresh();

            return vmTables.Folders;
        }

        private ObservableCollection<StorageTypeViewModel> _storageTypes = new ObservableCollection<StorageTypeViewModel>();
        public ObservableCollection<StorageTypeViewModel> StorageTypes
        {
            get { return _storageTypes; }
        }

        public void AddStorageType(StorageTypeViewModel vmStorageType)
        {
            _storageTypes.Add(vmStorageType);
        }

        private FolderViewModel GetFolderByType(System.Type type)
        {
            foreach (FolderViewModel f in StorageTypes)
            {
                // IsInstanceOfType also matches subclasses, so the first child of the type or of a
                // derived type is returned. The result is null when none matches.
                if (type.IsInstanceOfType(f))
                    return f;
            }

            return null;
        }

        public ObservableCollection<FolderViewModel> GetContainers()
        {
            vmBlobs.Refresh();

            return vmBlobs.Folders;
        }

        public string GetAccountSAS(SharedAccessAccountPolicy saap)
        {
            CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(StorageAccount.StorageConnectionString);

            // The account is always parsed from StorageConnectionString, not from the SAS token,
            // because signing needs the key in that string.
            return cloudStorageAccount.GetSharedAccessSignature(saap);
        }
    }
}
