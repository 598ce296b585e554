/*
 * Represents one blob container in the tree and loads its contents a page at a time.
 * BackgroundLoading lists one segment of blobs under the StartWith prefix, starting from the
 * current page's continuation token, and sorts the results into private file and folder lists.
 * UIRefresh then moves those lists into the bound Files and Folders collections and recomputes the
 * paging counters, so it has to follow a load. The remaining methods write back to the service:
 * they upload local entries, delete the container, and replace its metadata and stored access
 * policies.
 */
using System.Collections.Generic;
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using AzureStorageManager.ViewModels.Blobs;

namespace AzureStorageManager.ViewModels
{
    internal class ContainerViewModel : FolderViewModel
    {
        /// <summary>
        /// This is created on the first read of Properties and reused afterwards.
        /// </summary>
        private ContainerPropertiesViewModel _properties;

        /// <summary>
        /// This is the blob-name prefix passed to the listing; null lists the whole container.
        /// Setting it only raises change notification and does not start a reload.
        /// </summary>
        private string startWith;

        /// <summary>
        /// These staging lists are filled by BackgroundLoading and read by UIRefresh. Each load
        /// clears them before listing.
        /// </summary>
        private List<FileViewModel> lstFiles= new List<FileViewModel>();

        private List<FolderViewModel> lstSubFolders= new List<FolderViewModel>();

        public CloudBlobContainer Container { get; set; }

        public ContainerPropertiesViewModel Properties
        {
            get
            {
                if(_properties==null)
                {
                    _properties = new ContainerPropertiesViewModel(this);
                }
                return _properties;
            }
        }

        public string StartWith
        {
            get { return startWith; }
            set
            {
                if (startWith == value)
                {
                    return;
                }

                startWith = value;
                RaisePropertyChanged("StartWith");
            }
        }

        public override void BackgroundLoading()
        {
            if (Container == null)
            {
                return;
            }

            lstFiles.Clear();
            lstSubFolders.Clear();

            var pageModel = GetCurrentPage();

            // Passing false requests a hierarchical listing, so names containing "/" come back
            // grouped as CloudBlobDirectory items instead of as individual blobs. At most
            // BlobsPerFetch items are returned, starting from the current page's token, which is
            // null for page 1.
            var blobList = Container.ListBlobsSegmented(StartWith, false, BlobListingDetails.None, GlobalConstants.BlobsPerFetch,
                pageModel.ContinuationToken as BlobContinuationToken,
                new BlobRequestOptions(), new OperationContext());

            lstBlobs = blobList.Results;

            foreach (var item in lstBlobs)
            {
                // Each listed item becomes the view model for its blob kind, and directories
                // become folders. Any other IListBlobItem type is ignored.
                if (item is CloudBlockBlob)
                {
                    var blockBlob = item as CloudBlockBlob;
                    lstFiles.Add(new BlockBlobViewModel(blockBlob));
                }
                else if (item is CloudPageBlob)
                {
                    var pageBlob = item as CloudPageBlob;
                    lstFiles.Add(new PageBlobViewModel(pageBlob));
                }
                else if (item is CloudAppendBlob)
                {
                    var appendBlob = item as CloudAppendBlob;
                    lstFiles.Add(new AppendBlobViewModel(appendBlob));
                }
                else if (item is CloudBlobDirectory)
                {
                    var blobDirectory = item as CloudBlobDirectory;
                    lstSubFolders.Add(new DirectoryViewModel(blobDirectory));
                }
            }

            // Only files are counted in the page size, so the totals from RefreshPages count blobs
            // but not subfolders. The returned token then marks the start of the next page, or
            // ends paging when it is null.
            pageModel.PageSize = lstFiles.Count;
            AddNewPageIfNeeded(blobList.ContinuationToken);
        }
        
        private IEnumerable<IListBlobItem> lstBlobs;

        public override void UIRefresh()
        {
            // Clearing first and then adding through AddFile and AddFolder sets each entry's
            // Parent to this container.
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
            // Only entries that are LocalFileViewModel instances are uploaded, each to a block
            // blob named after the entry's Name in the container root. Entries already backed by
            // blobs are skipped.
            foreach (var vmFile in Files)
            {
                if (vmFile is LocalFileViewModel)
                {
                    var vmLocalFile=vmFile as LocalFileViewModel;
                    Container.GetBlockBlobReference(vmLocalFile.Name).UploadFromFile(vmLocalFile.FilePath);
                }
            }

            foreach (var vmFolder in Folders)
            {
                if (vmFolder is LocalFolderViewModel)
                {
                    var vmLocalFolder = vmFolder as LocalFolderViewModel;

                    // Blob directories exist only as name prefixes, so each file under the folder
                    // is uploaded under the folder's name with its relative path.
                    var blobDirectory = Container.GetDirectoryReference(vmLocalFolder.Name);
                    // For a FolderPath of C:\data and a file C:\data\sub\a.txt, the relative part
                    // "\sub\a.txt" is trimmed and slash-converted to "sub/a.txt", then stored
                    // beneath the folder's Name.
                    foreach (var filePath in System.IO.Directory.GetFiles(vmLocalFolder.FolderPath, "*", System.IO.SearchOption.AllDirectories))
                        blobDirectory.GetBlockBlobReference(filePath.Substring(vmLocalFolder.FolderPath.Length).TrimStart('\\', '/').Replace('\\', '/')).UploadFromFile(filePath);
                }
            }
        }

        public override void Delete()
        {
            Container.Delete();
        }

        public void UpdateMetadata(Dictionary<string, string> dicMetadata)
        {
            var metadata = Container.Metadata;
            // Clearing first makes this a full replacement of the container's metadata once
            // SetMetadata runs.
            metadata.Clear();
            foreach (KeyValuePair<string, string> item in dicMetadata)
            {
                metadata.Add(item.Key, item.Value);
            }
            Container.SetMetadata();
        }

        public void UpdateSharedAccessPolicies(List<SharedAccessPolicyForContainerViewModel> lstPolicies)
        {
            // Reading the current permissions first keeps settings other than the stored policies,
            // such as the public access level, when the permissions are written back.
            var containerPermission = Container.GetPermissions();
            containerPermission.SharedAccessPolicies.Clear();
            // The stored policies are replaced by the given list, keyed by each entry's Key. Two
            // entries with the same Key make Add throw before SetPermissions runs, so the service
            // is left unchanged.
            lstPolicies.ForEach(p =>
            {
                containerPermission.SharedAccessPolicies.Add(p.Key, new SharedAccessBlobPolicy
                                                                                     {
                    Permissions = p.Permissions,
                    SharedAccessExpiryTime = p.SharedAccessExpiryTime,
                    SharedAccessStartTime = p.SharedAccessStartTime
                });
            });
            Container.SetPermissions(containerPermission);
        }
    }
}
