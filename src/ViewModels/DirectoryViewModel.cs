/*
 * Shows one virtual directory of a blob container as a tree folder, one page of its listing at a
 * time. BackgroundLoading lists the segment for the current page and sorts each item into a
 * private file list or subfolder list. UIRefresh then copies those lists into the bound Files and
 * Folders collections and refreshes the page list. StartSync works the other way and uploads the
 * local files in Files as block blobs under this directory.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;
using System.IO;
using System.Windows.Documents;
using AzureStorageManager.Interfaces;

namespace AzureStorageManager.ViewModels
{
    class DirectoryViewModel : FolderViewModel
    {
        /// <summary>
        /// Staging lists that BackgroundLoading fills and UIRefresh reads, so Files and Folders
        /// change only in UIRefresh.
        /// </summary>
        List<FileViewModel> lstFiles = new List<FileViewModel>();
        List<FolderViewModel> lstSubFolders = new List<FolderViewModel>();
        public CloudBlobDirectory Directory { get; set; }

        public DirectoryViewModel()
        {

        }

        public DirectoryViewModel(CloudBlobDirectory blobDir)
        {
            Directory = blobDir;
            Name = Directory.GetBlobDirectoryName();
        }

        private string _startWith;
        public string StartWith
        {
            get { return _startWith; }
            set { _startWith = value; }
        }

        public override void BackgroundLoading()
        {
            // Returns before the lists are cleared, so a node with no directory keeps whatever
            // they held.
            if (Directory == null)
                return;

            lstFiles.Clear();
            lstSubFolders.Clear();

            PageModel<IContinuationToken> currentPage = GetCurrentPage();

            // The current page's continuation token picks the segment. Listed items of a type not
            // tested below are dropped.
            BlobResultSegment blobResultSegment = Directory.ListBlobsSegmented(currentPage.ContinuationToken as BlobContinuationToken);
            foreach (var listBlobItem in blobResultSegment.Results)
            {
                if (listBlobItem is CloudBlockBlob)
                {
                    CloudBlockBlob blob = listBlobItem as CloudBlockBlob;
                    lstFiles.Add(new BlockBlobViewModel(blob));
                }
                else if (listBlobItem is CloudPageBlob)
                {
                    CloudPageBlob blob = listBlobItem as CloudPageBlob;
                    lstFiles.Add(new PageBlobViewModel(blob));
                }
                else if (listBlobItem is CloudAppendBlob)
                {
                    CloudAppendBlob blob = listBlobItem as CloudAppendBlob;
                    lstFiles.Add(new Blobs.AppendBlobViewModel(blob));
                }
                else if (listBlobItem is CloudBlobDirectory)
                {
                    CloudBlobDirectory blob = listBlobItem as CloudBlobDirectory;
                    lstSubFolders.Add(new DirectoryViewModel(blob));
                }
            }

            // Only files count toward the page size: a segment of 3 block blobs and 2
            // subdirectories gives 3.
            currentPage.PageSize = lstFiles.Count;
            AddNewPageIfNeeded(blobResultSegment.ContinuationToken);
        }

        public override void UIRefresh()
        {
            Files.Clear();
            Folders.Clear();

            lstFiles.ForEach(f =>
            {
                AddFile(f);
            });

            lstSubFolders.ForEach(f =>
            {
                AddFolder(f);
            });

            RefreshPages();
        }

        public override void StartSync()
        {
            foreach (FileViewModel vmFile in Files)
            {
                if (vmFile is LocalFileViewModel)
                {
                    LocalFileViewModel lvmFile = vmFile as LocalFileViewModel;

                    // Each LocalFileViewModel becomes a block blob in this directory, named after
                    // the file; other entries in Files are left alone.
                    Directory.GetBlockBlobReference(lvmFile.Name).UploadFromFile(lvmFile.FilePath);
                }
            }
        }
    }
}
