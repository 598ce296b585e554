/*
 * Copies a blob directory into a container as a producer/consumer job. EnumerateItems lists every
 * blob under the source in flat segments and queues a BlobCopyModel for each. ProcessItem then
 * starts the matching server-side copy. The queued model carries everything that step needs (the
 * source URI with its SAS, the blob type and the destination name), so ProcessItem only touches
 * the destination container.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    using AzureStorageManager.Constants;
    using AzureStorageManager.ViewModels.Blobs;
    using AzureStorageManager.ViewModels.Files;
    using Microsoft.WindowsAzure.Storage.Blob;

    internal class JobCopyBlobDirectoryToContainerViewModelV2 : MultiplyThreadJobViewModel<BlobCopyModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameCopyBlobDirectoryToContainer, Source.Name, Destination.Name);
            }
        }

        public DirectoryViewModel Source { get; set; }

        public ContainerViewModel Destination { get; set; }

        protected override void EnumerateItems()
        {
            var blobDir = this.Source.Directory;

            // Names are cut at the parent's prefix length, so the source directory's own name
            // stays in the destination path. For example, with source "a/b/" and parent prefix
            // "a/" (length 2), blob "a/b/c.txt" becomes "b/c.txt".
            var dirPrefixLength = blobDir.Parent.Prefix.Length;
            var sabp = new SharedAccessBlobPolicy
            {
                Permissions = SharedAccessBlobPermissions.Read,
                SharedAccessExpiryTime = System.DateTimeOffset.UtcNow.AddDays(7)
            };

            BlobContinuationToken token = null;
            do
            {
                // A flat listing returns only blobs and no directory entries, which is why each
                // result is cast straight to ICloudBlob below; at most MaxBlobsPerFetch items come
                // back per call.
                var resultSegment = blobDir.ListBlobsSegmented(
                                                true,
                                                BlobListingDetails.None, 
                                                GlobalConstants.MaxBlobsPerFetch, 
                                                token, 
                                                null, 
                                                null);
                
                foreach (var b in resultSegment.Results)
                {
                    var blob = b as ICloudBlob;
                    var uriWithSAS = blob.GetUriWithSAS(sabp);
                    var copyModel = new BlobCopyModel { SourceBlobUri = uriWithSAS, Type = blob.BlobType, BlobName = blob.Name.Substring(dirPrefixLength) };
                    this.EnqueueItem(copyModel);
                }

                // A null token means the last segment has been read.
                token = resultSegment.ContinuationToken;
            } 
            while (token != null);
        }

        protected override void ProcessItem(BlobCopyModel item)
        {
            var destContainer = this.Destination.Container;

            switch (item.Type)
            {
                case BlobType.BlockBlob:
                    var destBlockBlob = destContainer.GetBlockBlobReference(item.BlobName);
                    destBlockBlob.StartCopy(item.SourceBlobUri);
                    break;
                case BlobType.PageBlob:
                    var destPageBlob = destContainer.GetPageBlobReference(item.BlobName);
                    destPageBlob.StartCopy(item.SourceBlobUri);
                    break;
                case BlobType.AppendBlob:
                    var destAppendBlob = destContainer.GetAppendBlobReference(item.BlobName);
                    destAppendBlob.StartCopy(item.SourceBlobUri);
                    break;
                // Types other than block, page and append blobs are skipped without starting a
                // copy.
                default:
                    return;
            }
        }
    }

    internal class BlobCopyModel
    {
        public System.Uri SourceBlobUri { get; set; }

        public string BlobName { get; set; }

        public BlobType Type { get; set; }
    }
}
