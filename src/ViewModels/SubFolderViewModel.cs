/*
 * Virtual-directory node that lists its blobs and child directories in two steps:
 * BackgroundLoading fills private lists, then UIRefresh copies them into the bound Files and
 * Folders collections on the UI thread. The private lists are the only state passed between the
 * two calls, so UIRefresh shows whatever the last load left there. StartSync uploads pending local
 * files into the directory.
 */
using AzureStorageManager.Common;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    class SubFolderViewModel : FolderViewModel
    {
        #region Properties
        private List<FileViewModel> lstFiles = new List<FileViewModel>();
        private List<FolderViewModel> lstSubFolders = new List<FolderViewModel>();

        private CloudBlobDirectory cbDirectory;
        public CloudBlobDirectory Directory
        {
            get { return cbDirectory; }
            set { cbDirectory = value; }
        }        
        #endregion

        public override void BackgroundLoading()
        {
            // With no Directory the lists are not cleared, so a following UIRefresh shows the
            // previous load.
            if (Directory == null) return;

            lstFiles.Clear();
            lstSubFolders.Clear();
            // ListBlobs with default arguments lists only the directory's direct children, giving
            // nested prefixes as CloudBlobDirectory items.
            var lstItems = Directory.ListBlobs();
            
            foreach(var item in lstItems)
            {
                if(item is CloudBlockBlob)
                {
                    var blobFile = item as CloudBlockBlob;
                    // Billable size is computed per blob while listing, which costs one extra
                    // block-list or page-range request for each blob.
                    lstFiles.Add(new BlockBlobViewModel()
                    {
                        Name = blobFile.Name,
                        BlockBlob = blobFile,
                        BillableSize = blobFile.GetBillableSize()
                    });                    
                }
                else if(item is CloudPageBlob)
                {
                    var blobFile = item as CloudPageBlob;
                    lstFiles.Add(new PageBlobViewModel()
                    {
                        Name = blobFile.Name,
                        PageBlob = blobFile,
                        BillableSize = blobFile.GetBillableSize()
                    });
                }
                else if(item is CloudBlobDirectory)
                {
                    var subDir = item as CloudBlobDirectory;
                    // Child folders are created empty; their items load when their own
                    // BackgroundLoading runs.
                    lstSubFolders.Add(new SubFolderViewModel()
                    {
                        Name = subDir.GetBlobDirectoryName(),
                        Directory = subDir
                    }); 
                }
            }            
        }

        /// <summary>
        /// Must run on the UI thread after BackgroundLoading. The shown items are replaced by the
        /// loaded ones.
        /// </summary>
        public override void UIRefresh()
        {
            Files.Clear();
            Folders.Clear();
            lstFiles.ForEach(f => AddFile(f));
            lstSubFolders.ForEach(f => AddFolder(f));
        }

        public override void StartSync()
        {
            // Every LocalFileViewModel in Files is uploaded in turn, blocking, and the entries
            // stay in Files afterwards.
            foreach(var toUpload in Files)
            {
                if(toUpload is LocalFileViewModel)
                {
                    var localFile = toUpload as LocalFileViewModel;
                    var file = Directory.GetBlockBlobReference(localFile.Name);
                    file.UploadFromFile(localFile.FilePath);
                }
            }
        }
    }
}
