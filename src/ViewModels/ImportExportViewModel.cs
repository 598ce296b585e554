/*
 * Holds the choices for moving data from a source table to a destination table: a mode value in
 * IEType, the list of storages, and, on each side, a selected storage, the tables loaded from it
 * and a selected table. Picking a storage on either side calls its GetTables and replaces that
 * side's table list, which raises the list's change notification in turn. Each setter returns
 * early when the value is unchanged, so bound controls get no redundant notifications and
 * reselecting a storage does not reload its tables.
 */
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels
{
    internal class ImportExportViewModel : ViewModelBase
    {
        private IETypes ieType;

        private ObservableCollection<FolderViewModel> collectionStorages;

        private StorageViewModel selectedSourceStorage;
        private ObservableCollection<FolderViewModel> collectionTables;
        private TableViewModel selectedSourceTable;

        private StorageViewModel selectedDestinationStorage;
        private ObservableCollection<FolderViewModel> collectionDestinationTables;
        private TableViewModel selectedDestinationTable;

        public ImportExportViewModel(MainViewModel vmMain)
        {
            // Only the reference is assigned, so this is the main view model's own Folders
            // collection, and storages added to or removed from it show up here too.
            Storages = vmMain.Folders;
        }

        public IETypes IEType
        {
            get { return ieType; }
            set
            {
                if (ieType == value) return;
                ieType = value;
                RaisePropertyChanged("IEType");
            }
        }

        #region Source

        /// <summary>
        /// Set only in the constructor; the setter raises no change notification, so replacing the
        /// collection later would not refresh bindings.
        /// </summary>
        public ObservableCollection<FolderViewModel> Storages
        {
            get { return collectionStorages; }
            set { collectionStorages = value; }
        }

        public StorageViewModel SourceStorage
        {
            get { return selectedSourceStorage; }
            set
            {
                if (selectedSourceStorage == value) return;
                selectedSourceStorage = value;
                RaisePropertyChanged("SourceStorage");

                // Setting the storage to null leaves SourceTables and SourceTable as they were.
                if (selectedSourceStorage != null)
                {
                    // A new collection from GetTables replaces the old one through the
                    // SourceTables setter, which raises SourceTables.
                    SourceTables = selectedSourceStorage.GetTables();
                }
            }
        }

        public ObservableCollection<FolderViewModel> SourceTables
        {
            get { return collectionTables; }
            set
            {
                if (collectionTables == value) return;
                collectionTables = value;
                RaisePropertyChanged("SourceTables");
            }
        }

        public TableViewModel SourceTable
        {
            get { return selectedSourceTable; }
            set
            {
                if (selectedSourceTable == value) return;
                selectedSourceTable = value;
                RaisePropertyChanged("SourceTable");
            }
        }

        #endregion

        #region Destination

        public StorageViewModel DestinationStorage
        {
            get { return selectedDestinationStorage; }
            set
            {
                if (selectedDestinationStorage == value) return;
                selectedDestinationStorage = value;
                RaisePropertyChanged("DestinationStorage");

                // Works the same as the source side: null keeps the current list, and a storage
                // loads its tables into DestinationTables.
                if (selectedDestinationStorage != null)
                {
                    DestinationTables = selectedDestinationStorage.GetTables();
                }
            }
        }

        public ObservableCollection<FolderViewModel> DestinationTables
        {
            get { return collectionDestinationTables; }
            set
            {
                if (collectionDestinationTables == value) return;
                collectionDestinationTables = value;
                RaisePropertyChanged("DestinationTables");
            }
        }

        public TableViewModel DestinationTable
        {
            get { return selectedDestinationTable; }
            set
            {
                if (selectedDestinationTable == value) return;
                selectedDestinationTable = value;
                RaisePropertyChanged("DestinationTable");
            }
        }

        #endregion
    }
}
