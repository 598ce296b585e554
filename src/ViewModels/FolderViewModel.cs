/*
 * Base class for tree nodes that hold child folders and files and page through a service listing.
 * Pages keeps one entry per discovered page, and each entry carries the continuation token that
 * starts that page. A derived class's load calls GetCurrentPage to get the token for
 * CurrentPageIndex, then passes the token the service returned to AddNewPageIfNeeded. Its UI
 * refresh calls RefreshPages to derive the item counters and button states. The navigation methods
 * only move CurrentPageIndex and reload, relying on the Can flags to keep the index inside Pages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using AzureStorageManager.Interfaces;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels
{

    internal abstract class FolderViewModel : TreeItemViewModel, AzureStorageManager.Interfaces.IPaging<IContinuationToken>
    {
        public FolderViewModel()
        {
        }

        public FolderViewModel(FolderViewModel parent)
        {
            Parent = parent;
        }

        private RelayCommand cmdRefresh;
        /// <summary>
        /// The commands are created on first access and cached, so every binding sees the same
        /// instance.
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                if (cmdRefresh == null)
                {
                    cmdRefresh = new RelayCommand(AsyncRefresh);
                }
                return cmdRefresh;
            }
        }

        private RelayCommand cmdRemove;
        public RelayCommand RemoveCommand
        {
            get
            {
                if (cmdRemove == null)
                {
                    cmdRemove = new RelayCommand(Remove);
                }
                return cmdRemove;
            }
        }

        private RelayCommand cmdDelete;
        public RelayCommand DeleteCommand
        {
            get
            {
                if (cmdDelete == null)
                {
                    cmdDelete= new RelayCommand(Delete);
                }
                return cmdDelete;
            }
        }

        /// <summary>
        /// These are empty hooks for subclasses. The Remove and Delete commands call whichever
        /// override the instance has.
        /// </summary>
        public virtual void Remove()
        {

        }

        public virtual void Delete()
        {

        }

        /// <summary>
        /// FromItemIndex and ToItemIndex are the 1-based positions of the first and last item of
        /// the current page, counted across all discovered pages. RefreshPages sets both.
        /// </summary>
        private int fromItemIndex = 0;

        public int FromItemIndex
        {
            get { return fromItemIndex; }
            set
            {
                if (fromItemIndex == value)
                {
                    return;
                }

                fromItemIndex = value;
                RaisePropertyChanged("FromItemIndex");
            }
        }

        private int toItemIndex = 0;

        public int ToItemIndex
        {
            get { return toItemIndex; }
            set
            {
                if (toItemIndex == value)
                {
                    return;
                }

                toItemIndex = value;
                RaisePropertyChanged("ToItemIndex");
            }
        }

        private int itemsTotal = 0;

        public int ItemsTotal
        {
            get { return itemsTotal; }
            set
            {
                if (itemsTotal == value)
                {
                    return;
                }

                itemsTotal = value;
                RaisePropertyChanged("ItemsTotal");
            }
        }

        #region IPaging Members

        private bool hasMoreItems = true;
        /// <summary>
        /// When retrieving items, in page size definitions, hasMoreItems shall decide if 
        /// there are more items. Initial value: true.
        /// </summary>
        public bool HasMoreItems
        {
            get { return hasMoreItems; }
            set
            {
                if (hasMoreItems == value)
                {
                    return;
                }

                hasMoreItems = value;
                RaisePropertyChanged("HasMoreItems");
            }
        }

        /// <summary>
        /// The index is 1-based, so page 1 is stored at Pages[0].
        /// </summary>
        private int currentPageIndex = 1;

        public int CurrentPageIndex
        {
            get
            {
                return currentPageIndex;
            }
            set
            {
                if (currentPageIndex == value)
                {
                    return;
                }

                currentPageIndex = value;
                RaisePropertyChanged("CurrentPageIndex");
            }
        }


        private ObservableCollection<FolderViewModel> collectionFolders= new ObservableCollection<FolderViewModel>();

        private ObservableCollection<FileViewModel> collectionFiles= new ObservableCollection<FileViewModel>();

        public ObservableCollection<FolderViewModel> Folders
        {
            get
            {
                return collectionFolders;
            }
        }

        public ObservableCollection<FileViewModel> Files
        {
            get
            {
                return collectionFiles;
            }
        }

        public void AddFile(FileViewModel vmFile)
        {
            // Contains uses FileViewModel.Equals, which compares names. A file whose name is
            // already listed is therefore skipped, and its Parent is left unchanged.
            if (!collectionFiles.Contains(vmFile))
            {
                vmFile.Parent = this;
                collectionFiles.Add(vmFile);
            }
        }

        public void RemoveFile(FileViewModel vmFile)
        {
            if (collectionFiles.Contains(vmFile))
            {
                collectionFiles.Remove(vmFile);
            }
        }

        public void AddFolder(FolderViewModel vmFolder)
        {
            // A folder already in the collection is skipped and keeps its current Parent.
            if (!collectionFolders.Contains(vmFolder))
            {
                vmFolder.Parent = this;
                collectionFolders.Add(vmFolder);
            }
        }

        public void RemoveFolder(FolderViewModel vmFolder)
        {
            if (collectionFolders.Contains(vmFolder))
            {
                collectionFolders.Remove(vmFolder);
            }
        }

        /// <summary>
        /// Pages[i] describes page i + 1. Its ContinuationToken is the token that begins that page,
        /// null for page 1. Its PageSize is the item count the derived load recorded for that page.
        /// </summary>
        private List<PageModel<IContinuationToken>> lstPages = new List<PageModel<IContinuationToken>>();

        public List<PageModel<IContinuationToken>> Pages
        {
            get
            {
                return lstPages;
            }
        }

        /// <summary>
        /// This starts false and turns true the first time RefreshPages runs.
        /// </summary>
        private bool canChangePage=false;

        public bool CanChangePage
        {
            get
            {
                return canChangePage;
            }
            set
            {
                if (canChangePage == value)
                {
                    return;
                }

                canChangePage = value;
                RaisePropertyChanged("CanChangePage");
            }
        }

        private bool canPreviousPage=false;

        public bool CanPreviousPage
        {
            get
            {
                return canPreviousPage;
            }
            set
            {
                if (canPreviousPage == value)
                {
                    return;
                }

                canPreviousPage = value;
                RaisePropertyChanged("CanPreviousPage");
            }
        }


        private bool canNextPage=false;

        public bool CanNextPage
        {
            get
            {
                return canNextPage;
            }
            set
            {
                if (canNextPage == value)
                {
                    return;
                }

                canNextPage = value;
                RaisePropertyChanged("CanNextPage");
            }
        }


        public async Task NextPageAsync()
        {
            // There is no bound check here. Past the last stored page GetCurrentPage throws, so
            // callers are expected to check CanNextPage first.
            CurrentPageIndex++;

            await RefreshAsync();
        }

        public async Task PreviousPageAsync()
        {
            // On page 1 this gives 0, and GetCurrentPage would then read Pages[-1], so callers are
            // expected to check CanPreviousPage first.
            CurrentPageIndex--;

            await RefreshAsync();
        }

        public async Task FirstPageAsync()
        {
            // Going back to page 1 reuses its stored entry and null token; Pages is not cleared.
            CurrentPageIndex = 1;

            await RefreshAsync();
        }

        public void NextPage()
        {
            CurrentPageIndex++;

            Refresh();
        }

        public void PreviousPage()
        {
            CurrentPageIndex--;

            Refresh();
        }

        public void FirstPage()
        {
            CurrentPageIndex = 1;

            Refresh();
        }

        /// <summary>
        /// Get current page. If it doesn't exist, create a new page
        /// </summary>
        protected PageModel<IContinuationToken> GetCurrentPage()
        {
            // When Pages is empty, page 1 is created with no token so the first listing starts at
            // the beginning. Otherwise the stored entry for CurrentPageIndex is returned, and an
            // index beyond Pages.Count throws NotSupportedException.
            PageModel<IContinuationToken> pageModel = null;
            if (Pages.Count != 0)
            {
                if (CurrentPageIndex <= Pages.Count)
                {
                    pageModel = Pages[CurrentPageIndex - 1];
                }
                else
                {
                    throw new System.NotSupportedException("Something is going wrong!");
                }
            }
            else
            {
                pageModel = new PageModel<IContinuationToken>
                            {
                                PageIndex = 1
                            };
                Pages.Add(pageModel);
            }
            return pageModel;
        }

        protected void AddNewPageIfNeeded(IContinuationToken token)
        {
            // The token returned for the current page is where the next page begins, so it belongs
            // at zero-based index CurrentPageIndex. When the token is null, with 3 pages and page
            // 2 current, RemoveRange(2, 1) leaves 2 pages.
            if (token != null)
            {
                // On page 2 of 3, the token overwrites the third entry's token. On page 3 of 3, a
                // fourth entry with PageIndex 4 is appended.
                if (CurrentPageIndex < Pages.Count)
                {
                    Pages[CurrentPageIndex].ContinuationToken = token;
                }
                else
                {
                    var pageModel = new PageModel<IContinuationToken>
                                    {
                                        ContinuationToken = token,
                                        PageIndex = Pages.Count + 1
                                    };
                    Pages.Add(pageModel);
                    // HasMoreItems turns true only when a page is appended. Updating an existing
                    // page's token leaves it as it was.
                    HasMoreItems = true;
                }
            }
            else
            {
                // This is the last page now, so pages stored after it are dropped.
                Pages.RemoveRange(CurrentPageIndex, Pages.Count - CurrentPageIndex);
                HasMoreItems = false;
            }
        }

        protected void RefreshPages()
        {
            // Worked example: page sizes 100, 100 and 37 with page 2 current give FromItemIndex
            // 101, ToItemIndex 200 and ItemsTotal 237. The total covers only the pages discovered
            // so far.
            int totalCount = 0;
            int fromCount = 1;
            int toCount = 0;
            for (int i = 0; i < Pages.Count; i++)
            {
                if (i + 1 < CurrentPageIndex)
                {
                    fromCount += Pages[i].PageSize;
                    toCount += Pages[i].PageSize;
                    totalCount += Pages[i].PageSize;
                }
                else if (i + 1 == CurrentPageIndex)
                {
                    toCount += Pages[i].PageSize;
                    totalCount += Pages[i].PageSize;
                }
                else
                {
                    totalCount += Pages[i].PageSize;
                }
            }

            ItemsTotal = totalCount;

            FromItemIndex = fromCount;
            ToItemIndex = toCount;
            CanChangePage = true;
            // Next stays enabled while entries exist after the current page. Once a null token
            // trims the list, the current page is the last one and Next turns off.
            CanPreviousPage = CurrentPageIndex > 1;
            CanNextPage = (CurrentPageIndex < Pages.Count);
        }

        #endregion
    }
}
