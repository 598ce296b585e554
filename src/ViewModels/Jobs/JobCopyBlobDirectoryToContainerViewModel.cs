/*
 * Copies every item under a blob directory into a container by walking the source hierarchically
 * and starting one server-side copy per blob. StartCopy builds a single read policy lasting seven
 * days. The two CopyBlobDirectory overloads then recurse through the listing: the container
 * overload places top-level items at the container root, and the directory overload places nested
 * items under the matching destination directory. Each started copy and each created subfolder is
 * also handed to InvokeAsync, so the destination view models gain matching entries. TotalItemCount
 * grows by one per listed item.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    using AzureStorageManager.ViewModels.Blobs;
    using Microsoft.WindowsAzure.Storage.Blob;
    using System.Collections.Generic;

    internal class JobCopyBlobDirectoryToContainerViewModel : BatchCopyJobViewModel<DirectoryViewModel, ContainerViewModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(
                       Resources.JobMessages.JobNameCopyBlobDirectoryToContainer,
                       Source.Name,
                       Destination.Name);
            }
        }

        /// <summary>
        /// Lists the source directory without a flat listing, so the results are the immediate
        /// blobs plus CloudBlobDirectory entries for subfolders, which the overloads recurse into.
        /// The policy is created once here, so every source URI in the job carries the same expiry.
        /// </summary>
        protected override void StartCopy()
        {
            var cloudDir = Source.Directory;

            var blobs = cloudDir.ListBlobs();
            var sabp = new SharedAccessBlobPolicy
                {
                    Permissions = SharedAccessBlobPermissions.Read,
                    SharedAccessExpiryTime = System.DateTimeOffset.UtcNow.AddDays(7)
                };

            this.CopyBlobDirectory(blobs, Destination, sabp);
        }

        /// <summary>
        /// Copies one level of the listing into the container root and recurses for subfolders;
        /// destination names come from GetActualName of each source blob.
        /// </summary>
        private void CopyBlobDirectory(IEnumerable<IListBlobItem> blobItems, ContainerViewModel vmContainer, SharedAccessBlobPolicy sabp)
        {
            CloudBlobContainer cloudContainer = vmContainer.Container;

            foreach (var item in blobItems)
            {
                if (item is CloudBlockBlob)
                {
                    var sourceBlob = item as CloudBlockBlob;
                    var destBlob = cloudContainer.GetBlockBlobReference(sourceBlob.GetActualName());
                    // StartCopy only begins a server-side copy, and the service itself reads the
                    // source, so the source is given as the URI built from the read policy rather
                    // than the plain blob URI.
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmContainer.AddFile(new BlockBlobViewModel(destBlob)));
                }
                else if (item is CloudPageBlob)
                {
                    var sourceBlob = item as CloudPageBlob;
                    var destBlob = cloudContainer.GetPageBlobReference(sourceBlob.GetActualName());
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmContainer.AddFile(new PageBlobViewModel(destBlob)));
                }
                else if (item is CloudAppendBlob)
                {
                    var sourceBlob = item as CloudAppendBlob;
                    var destBlob = cloudContainer.GetAppendBlobReference(sourceBlob.GetActualName());
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmContainer.AddFile(new AppendBlobViewModel(destBlob)));
                }
                else
                {
                    // Anything that is not one of the three blob types is treated as a virtual
                    // directory, the only other kind of entry a hierarchical listing yields.
                    var sourceBlobDir = item as CloudBlobDirectory;
                    var actualBlobDir = sourceBlobDir.GetBlobDirectoryName();
                    // A directory with an empty name gets no destination folder; its children are
                    // copied straight into the current destination instead.
                    if (!string.IsNullOrEmpty(actualBlobDir))
                    {
                        var destBlobDir = cloudContainer.GetDirectoryReference(actualBlobDir);
                        var vmSubFileDir = new DirectoryViewModel(destBlobDir);
                        // The folder view model is created before recursing so the nested copies
                        // can add their entries to it.
                        this.InvokeAsync(() => vmContainer.AddFolder(vmSubFileDir));

                        var subBlobItems = sourceBlobDir.ListBlobs();
                        this.CopyBlobDirectory(subBlobItems, vmSubFileDir, sabp);
                    }
                    else
                    {
                        var subBlobItems = sourceBlobDir.ListBlobs();
                        this.CopyBlobDirectory(subBlobItems, vmContainer, sabp);
                    }
                }

                // Counted after the item is handled, so a subfolder counts once for itself, after
                // all the items under it have been counted.
                this.TotalItemCount++;
            }
        }

        /// <summary>
        /// Same walk as the container overload, but references come from the destination
        /// CloudBlobDirectory, whose prefix the storage library prepends to each name, so nested
        /// blobs land under that directory's path.
        /// </summary>
        private void CopyBlobDirectory(IEnumerable<IListBlobItem> blobItems, DirectoryViewModel vmDir, SharedAccessBlobPolicy sabp)
        {
            CloudBlobDirectory cloudDir = vmDir.Directory;

            foreach (var item in blobItems)
            {
                if (item is CloudBlockBlob)
                {
                    var sourceBlob = item as CloudBlockBlob;
                    var destBlob = cloudDir.GetBlockBlobReference(sourceBlob.GetActualName());
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmDir.AddFile(new BlockBlobViewModel(destBlob)));
                }
                else if (item is CloudPageBlob)
                {
                    var sourceBlob = item as CloudPageBlob;
                    var destBlob = cloudDir.GetPageBlobReference(sourceBlob.GetActualName());
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmDir.AddFile(new PageBlobViewModel(destBlob)));
                }
                else if (item is CloudAppendBlob)
                {
                    var sourceBlob = item as CloudAppendBlob;
                    var destBlob = cloudDir.GetAppendBlobReference(sourceBlob.GetActualName());
                    destBlob.StartCopy(sourceBlob.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => vmDir.AddFile(new AppendBlobViewModel(destBlob)));
                }
                else
                {
                    var sourceBlobDir = item as CloudBlobDirectory;
                    var actualBlobDir = sourceBlobDir.GetBlobDirectoryName();
                    if (!string.IsNullOrEmpty(actualBlobDir))
                    {
                        var destBlobDir = cloudDir.GetDirectoryReference(actualBlobDir);
                        var vmSubFileDir = new DirectoryViewModel(destBlobDir);
                        this.InvokeAsync(() => vmDir.AddFolder(vmSubFileDir));

                        var subBlobItems = sourceBlobDir.ListBlobs();
                        this.CopyBlobDirectory(subBlobItems, vmSubFileDir, sabp);
                    }
                    else
                    {
                        var subBlobItems = sourceBlobDir.ListBlobs();
                        this.CopyBlobDirectory(subBlobItems, vmDir, sabp);
                    }
                }

                this.TotalItemCount++;
            }
        }
    }
}
