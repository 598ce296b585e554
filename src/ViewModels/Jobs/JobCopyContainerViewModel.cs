/*
 * Copies every blob in one container into another as a producer/consumer job. EnumerateItems lists
 * the source flatly in segments and queues a BlobCopyModel per blob with its full name.
 * ProcessItem starts a server-side copy of the same type and name in the destination container.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    using AzureStorageManager.ViewModels.Blobs;
    using Microsoft.WindowsAzure.Storage.Blob;
    using System;

    internal class JobCopyContainerViewModel : MultiplyThreadJobViewModel<BlobCopyModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameCopyContainer,
                                     Source.Name,
                                     Destination.Name);
            }
        }

        public ContainerViewModel Source { get; set; }

        public ContainerViewModel Destination { get; set; }

        protected override void EnumerateItems()
        {
            // When both containers report the same Parent, the plain blob URI is used as the copy
            // source; otherwise each URI gets a SAS with read permission.
            var isRootCopy = this.Source.Parent == this.Destination.Parent;

            var sourceContainer = Source.Container;
            BlobContinuationToken token = null;
            do
            {
                // Only committed base blobs are listed, so snapshots and uncommitted blobs are not
                // queued for copying.
                var resultSegment = sourceContainer.ListBlobsSegmented(null, true, BlobListingDetails.None, Constants.GlobalConstants.MaxBlobsPerFetch, token, null, null);
                // The policy is rebuilt for every segment, so each segment's URIs expire one day
                // after that segment was listed rather than one day after the job began.
                var blobSab = new SharedAccessBlobPolicy
                                  {
                                      Permissions = SharedAccessBlobPermissions.Read,
                                      SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1)
                                          };

                foreach (var b in resultSegment.Results)
                {
                    var blob = b as ICloudBlob;
                    BlobCopyModel copyModel = null;
                    if (isRootCopy)
                    {
                        // Full blob names are kept, so "x/y.txt" in the source becomes "x/y.txt"
                        // in the destination.
                        copyModel = new BlobCopyModel { BlobName = blob.Name,  SourceBlobUri = blob.Uri, Type = blob.BlobType };
                    }
                    else
                    {
                        copyModel = new BlobCopyModel { BlobName = blob.Name, SourceBlobUri = blob.GetUriWithSAS(blobSab), Type = blob.BlobType };
                    }

                    this.EnqueueItem(copyModel);
                }

                token = resultSegment.ContinuationToken;
            } 
            while (token != null);
        }

        /// <summary>
        /// The destination reference is chosen by the queued type, so the copy targets a blob of
        /// the same kind as the source.
        /// </summary>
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
                // Other blob types are skipped without starting a copy.
                default:
                    return;
            }
        }
    }
}
