/*
 * Presents one Azure file share directory as a folder view model holding its subdirectories and
 * files. BackgroundLoading lists a single page of the directory's entries into two plain lists.
 * UIRefresh then copies those lists into the observable Directories and Files collections. The
 * current page's continuation token decides where the listing starts, and the token the listing
 * returns is handed on for the next page. Child view models point back to this directory through
 * Parent.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.Interfaces;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels.Files
{
    class FileDirectoryViewModel : FolderViewModel
    {
        public FileDirectoryViewModel(CloudFileDirectory cloudDirectory)
        {
            Directory = cloudDirectory;
        }

        public FileDirectoryViewModel(FileDirectoryViewModel vmParent, CloudFileDirectory cloudDirectory)
            : this(cloudDirectory)
        {
            Parent = vmParent;
        }

        public override string Name
        {
            get { return Directory.Name; }
        }

        public string ETag
        {
            get { return Directory.Properties.ETag; }
        }

        public DateTimeOffset? LastModified
        {
            get { return Directory.Properties.LastModified; }
        }

        public CloudFileDirectory Directory { get; private set; }
        /// <summary>
        /// The lists hold the result of the last BackgroundLoading; only UIRefresh moves them into
        /// these observable collections.
        /// </summary>
        ObservableCollection<FileDirectoryViewModel> _directories = new ObservableCollection<FileDirectoryViewModel>();
        ObservableCollection<ShareFileViewModel> _files = new ObservableCollection<ShareFileViewModel>();
        protected List<FileDirectoryViewModel> lstDirectories = new List<FileDirectoryViewModel>();
        protected List<ShareFileViewModel> lstFiles = new List<ShareFileViewModel>();

        /// <summary>
        /// Gets a collection of directories contained below this directory.
        /// </summary>
        public ObservableCollection<FileDirectoryViewModel> Directories
        {
            get { return _directories; }
        }

        /// <summary>
        /// Gets a collection of files that are contained in this directory.
        /// </summary>
        public ObservableCollection<ShareFileViewModel> Files
        {
            get { return _files; }
        }


        /// <summary>
        /// Add a file view model to this collection of displayed files.
        /// </summary>
        /// <param name="vmFile">A view model containing the file.</param>
        public void AddFile(ShareFileViewModel vmFile)
        {
            // An existing Parent is left as it is, and only an item without one is attached here.
            // There is no duplicate check, so adding the same item twice lists it twice.
            if (vmFile.Parent == null)
            {
                vmFile.Parent = this;
            }
            Files.Add(vmFile);
        }

        /// <summary>
        /// Add a directory view model to this directory.
        /// </summary>
        /// <param name="vmDirectory">A view model containing the directory.</param>
        public void AddDirectory(FileDirectoryViewModel vmDirectory)
        {
            if (vmDirectory.Parent == null)
            {
                vmDirectory.Parent = this;
            }
            Directories.Add(vmDirectory);
        }

        public override void BackgroundLoading()
        {
            // Clearing first means the lists hold only the page fetched now, not earlier pages.
            lstDirectories.Clear();
            lstFiles.Clear();

            var desiredPage = GetCurrentPage();
            // Fetches at most FilesPerFetch entries, starting at the current page's token; a null
            // token, including one the `as` cast yields for another token type, starts at the
            // beginning of the directory.
            var resultSegment = Directory.ListFilesAndDirectoriesSegmented(
                GlobalConstants.FilesPerFetch,
                desiredPage.ContinuationToken as FileContinuationToken,
                null,
                new Microsoft.WindowsAzure.Storage.OperationContext());

            foreach (var item in resultSegment.Results)
            {
                // Each entry is either a subdirectory or a file; any other kind is dropped.
                if (item is CloudFileDirectory)
                {
                    var dir = item as CloudFileDirectory;
                    lstDirectories.Add(new FileDirectoryViewModel(this, dir));
                }
                else if (item is CloudFile)
                {
                    var file = item as CloudFile;
                    var vmFile = new ShareFileViewModel(this, file);
                    lstFiles.Add(vmFile);
                }
            }
            // PageSize records the number of files in this page, with directories not counted.
            desiredPage.PageSize = lstFiles.Count;

            // The token returned by this listing is passed on; a non-null token from the service
            // means more entries remain.
            AddNewPageIfNeeded(resultSegment.ContinuationToken);
        }

        public override void UIRefresh()
        {
            // Both collections are emptied before refilling, so they show only the page last
            // loaded; AddDirectory and AddFile keep the Parent already set in BackgroundLoading.
            Directories.Clear();
            Files.Clear();
            lstDirectories.ForEach((item) => AddDirectory(item));
            lstFiles.ForEach((item) => AddFile(item));
            RefreshPages();
        }
    }
}
