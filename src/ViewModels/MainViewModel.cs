/*
 * Holds the state of the main window: the storage account nodes of the tree, the job list, the
 * selected tree item and blob item, the copied item, and the job counters. Setting SelectedFolder
 * recomputes the command flags from the type of the selected item and tells the clipboard. Setting
 * SelectedItem or CopiedItem raises the derived CanCopy, CanDeleteItem and CanPaste. SaveAsXml and
 * LoadFromXml store and restore the tree's accounts as an AzureStorageXml document. The job
 * methods run work on the thread pool, and the counters are kept with atomic updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using AzureStorageManager.Models;

namespace AzureStorageManager.ViewModels
{
    class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Separate from the accounts in Folders; the constructor starts it as a new, empty
        /// StorageAccountViewModel.
        /// </summary>
        private StorageAccountViewModel storageAccount;

        public StorageAccountViewModel StorageAccount
        {
            get { return storageAccount; }
            set
            {
                if (storageAccount == value)
                    return;

                storageAccount = value;
                RaisePropertyChanged(nameof(StorageAccount));
            }
        }

        /// <summary>
        /// Top-level tree nodes. SaveAsXml writes only the StorageViewModel entries, and
        /// LoadFromXml appends to this collection.
        /// </summary>
        private ObservableCollection<FolderViewModel> collectionFolders = new ObservableCollection<FolderViewModel>();
        public ObservableCollection<FolderViewModel> Folders
        {
            get { return collectionFolders; }
        }

        private ObservableCollection<JobViewModel> collectionJobs = new ObservableCollection<JobViewModel>();
        public ObservableCollection<JobViewModel> Jobs
        {
            get { return collectionJobs; }
        }

        private JobViewModel selectedJob;
        public JobViewModel SelectedJob
        {
            get { return selectedJob; }
            set
            {
                if (selectedJob == value)
                    return;

                selectedJob = value;
                RaisePropertyChanged(nameof(SelectedJob));
            }
        }

        private bool _canNew;
        public bool CanNew
        {
            get { return _canNew; }
            set
            {
                if (_canNew == value)
                    return;

                _canNew = value;
                RaisePropertyChanged(nameof(CanNew));
            }
        }

        private bool _canDelete;
        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                if (_canDelete == value)
                    return;

                _canDelete = value;
                RaisePropertyChanged(nameof(CanDelete));
            }
        }

        private bool _canRemove;
        public bool CanRemove
        {
            get { return _canRemove; }
            set
            {
                if (_canRemove == value)
                    return;

                _canRemove = value;
                RaisePropertyChanged(nameof(CanRemove));
            }
        }

        private bool _canProperty;
        public bool CanProperty
        {
            get { return _canProperty; }
            set
            {
                if (_canProperty == value)
                    return;

                _canProperty = value;
                RaisePropertyChanged(nameof(CanProperty));
            }
        }

        /// <summary>
        /// Starts true because the tree begins empty with nothing selected, which is the same state
        /// the SelectedFolder setter tests for CanOpen.
        /// </summary>
        private bool _canOpen = true;
        public bool CanOpen
        {
            get { return _canOpen; }
            set
            {
                if (_canOpen == value)
                    return;

                _canOpen = value;
                RaisePropertyChanged(nameof(CanOpen));
            }
        }

        private bool _canBackup;
        public bool CanBackup
        {
            get { return _canBackup; }
            set
            {
                if (_canBackup == value)
                    return;

                _canBackup = value;
                RaisePropertyChanged(nameof(CanBackup));
            }
        }

        private bool _canDownload;
        public bool CanDownload
        {
            get { return _canDownload; }
            set
            {
                if (_canDownload == value)
                    return;

                _canDownload = value;
                RaisePropertyChanged(nameof(CanDownload));
            }
        }

        private TreeItemViewModel selectedFolder = null;
        public TreeItemViewModel SelectedFolder
        {
            get { return selectedFolder; }
            set
            {
                // An equal value returns early, so the flags and the clipboard are not recomputed
                // when the same item is selected again.
                if (selectedFolder == value)
                    return;

                selectedFolder = value;
                RaisePropertyChanged(nameof(SelectedFolder));

                // Each flag is true when the selection is an instance of one of the listed types,
                // subclasses included. A null selection makes all of them false, and CanOpen then
                // depends only on whether the tree is empty.
                CanNew = selectedFolder as BlobsViewModel != null || selectedFolder as TablesViewModel != null || selectedFolder as QueuesViewModel != null
                    || selectedFolder as FilesViewModel != null || selectedFolder as Files.FileDirectoryViewModel != null;

                CanDelete = selectedFolder as ContainerViewModel != null || selectedFolder as DirectoryViewModel != null || selectedFolder as QueueViewModel != null
                    || selectedFolder as Files.FileDirectoryViewModel != null || selectedFolder as TableViewModel != null;

                CanRemove = selectedFolder as StorageViewModel != null;

                CanProperty = selectedFolder as StorageViewModel != null || selectedFolder as ContainerViewModel != null
                    || selectedFolder as TableViewModel != null || selectedFolder as QueueViewModel != null
                    || selectedFolder as Files.FileDirectoryViewModel != null;

                CanBackup = selectedFolder as ContainerViewModel != null || selectedFolder as ShareViewModel != null;

                // True only when the tree holds no nodes and the selection is null. It is
                // recomputed only here, so emptying Folders leaves it unchanged until the
                // selection changes.
                CanOpen = collectionFolders.Count == 0 && selectedFolder == null;

                CanDownload = selectedFolder as Files.FileDirectoryViewModel != null || selectedFolder as ContainerViewModel != null
                    || selectedFolder as DirectoryViewModel != null;

                // CanPaste is computed from SelectedFolder, so it is raised here by hand.
                RaisePropertyChanged(() => CanPaste);

                // The clipboard is told of every actual change of tree selection, including a
                // change to null, after all flags are set.
                ViewModelLocator.Clipboard.UpdateClipboardOnTreeItemSelectionChanged(selectedFolder);
            }
        }

        private BlobItemViewModel selectedItem;
        public BlobItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                    return;

                selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                // CanCopy and CanDeleteItem read SelectedItem and have no setters, so their
                // changes are raised here.
                RaisePropertyChanged(() => CanCopy);
                RaisePropertyChanged(() => CanDeleteItem);
            }
        }

        private BlobItemViewModel copiedItem;
        public BlobItemViewModel CopiedItem
        {
            get { return copiedItem; }
            set
            {
                if (copiedItem == value)
                    return;

                copiedItem = value;
                RaisePropertyChanged(nameof(CopiedItem));
                // CanPaste depends on CopiedItem and SelectedFolder, so it is raised here and in
                // the SelectedFolder setter.
                RaisePropertyChanged(() => CanPaste);
            }
        }

        /// <summary>
        /// Written both by the setter and by the Interlocked methods below.
        /// </summary>
        private long backgroundJobs;
        public long BackgroundJobs
        {
            get { return backgroundJobs; }
            set
            {
                if (backgroundJobs == value)
                    return;

                backgroundJobs = value;
                RaisePropertyChanged(nameof(BackgroundJobs));
            }
        }

        private long runningJobs;
        public long RunningJobs
        {
            get { return runningJobs; }
            set
            {
                if (runningJobs == value)
                    return;

                runningJobs = value;
                RaisePropertyChanged(nameof(RunningJobs));
            }
        }

        public bool CanDeleteItem
        {
            get
            {
                return SelectedItem != null;
            }
        }

        public bool CanCopy
        {
            get
            {
                return SelectedItem != null;
            }
        }

        public bool CanPaste
        {
            get
            {
                // Example: with an item copied and a DirectoryViewModel selected this is true.
                // With nothing copied it is false whatever is selected.
                return CopiedItem != null
                    && (SelectedFolder as ContainerViewModel != null || SelectedFolder as DirectoryViewModel != null);
            }
        }

        public MainViewModel()
        {
            StorageAccount = new StorageAccountViewModel();
        }

        public void SaveAsXml(string xmlFile)
        {
            // Only StorageViewModel nodes are saved, each translated to a StorageAccount model;
            // other top-level nodes are skipped.
            AzureStorageXml model = new AzureStorageXml();
            model.StorageAccounts = new List<StorageAccount>();

            foreach (FolderViewModel f in collectionFolders)
            {
                if (f is StorageViewModel)
                {
                    StorageAccountViewModel vm = (f as StorageViewModel).StorageAccount;

                    model.StorageAccounts.Add(Common.ModelTranslator.GetStorageAccount(vm));
                }
            }

            // FileMode.Create overwrites an existing file. Errors from the file or the serializer
            // reach the caller, unlike in LoadFromXml.
            using (FileStream fs = new FileStream(xmlFile, FileMode.Create, FileAccess.ReadWrite))
            {
                XmlSerializer xs = new XmlSerializer(typeof(AzureStorageXml));
                xs.Serialize(fs, model);
            }
        }

        public bool LoadFromXml(string xmlFile)
        {
            try
            {
                // DTD processing is prohibited and no resolver is set, so the reader neither
                // expands DTD entities nor fetches external resources while parsing.
                using (FileStream fs = new FileStream(xmlFile, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(AzureStorageXml));
                    AzureStorageXml model = xs.Deserialize(reader) as AzureStorageXml;
                    // A null model or a null account list adds nothing and still returns true.
                    if (model != null && model.StorageAccounts != null)
                    {
                        // Accounts are appended without clearing Folders, so loading the same file
                        // twice lists each account twice. Clear empties the tree before a
                        // replacing load.
                        model.StorageAccounts.ForEach(sa =>
                        {
                            collectionFolders.Add(new StorageViewModel()
                            {
                                StorageAccount = Common.ViewModelTranslator.GetStorageAccount(sa)
                            });
                        });
                    }
                }
            }
            catch
            {
                // Any exception from opening the file, parsing, or translating an account yields
                // false. Accounts added before a translation failure stay in Folders.
                return false;
            }

            return true;
        }

        public void Clear()
        {
            Folders.Clear();
        }

        public void IncrementBackgroundJobs()
        {
            // Interlocked keeps concurrent increments from several threads from being lost. The
            // setter is bypassed, so the change is raised explicitly.
            Interlocked.Increment(ref backgroundJobs);

            RaisePropertyChanged(() => BackgroundJobs);
        }

        public void DecrementBackgroundJobs()
        {
            Interlocked.Decrement(ref backgroundJobs);

            RaisePropertyChanged(() => BackgroundJobs);
        }

        public void IncrementRunningJobs()
        {
            Interlocked.Increment(ref runningJobs);

            RaisePropertyChanged(() => RunningJobs);
        }

        public void DecrementRunningJobs()
        {
            Interlocked.Decrement(ref runningJobs);

            RaisePropertyChanged(() => RunningJobs);
        }

        public void AddJobAndRun(JobViewModel vmJob)
        {
            // Jobs is changed on the calling thread before the job starts; only Run moves to the
            // thread pool.
            Jobs.Add(vmJob);

            // The task is neither kept nor awaited, so the method returns at once and the caller
            // never sees an exception from Run.
            Task.Run(() => 
            {
                vmJob.Run();
            });
        }

        public async Task AddJobAndRunAsync(JobViewModel vmJob)
        {
            Jobs.Add(vmJob);

            // Same as AddJobAndRun, but the returned task completes when Run finishes and carries
            // any exception it throws.
            await Task.Run(() =>
            {
                vmJob.Run();
            });
        }
    }
}
