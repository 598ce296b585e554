/*
 * Computes a container's blob count, total size and, optionally, billable size. It pages through a
 * flat listing of every blob in the container and adds each page's totals to the shared
 * ContainerProperties object. RunJob zeroes the counters first, so each run replaces the earlier
 * figures instead of adding to them. StartJob clears ContainerProperties.CanCalc and EndJob sets
 * it again.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using System;
using System.Linq;

namespace AzureStorageManager.ViewModels.BackgroundJobs
{
    class JobCalcContainerSizeViewModel : BackgroundJobViewModel
    {
        public ContainerPropertiesViewModel ContainerProperties { get; set; }
        public Boolean CalcBillableSize { get; set; }

        protected override void RunJob()
        {
            ContainerProperties.BlobsCount = 0;
            ContainerProperties.TotalSize = 0;
            // BillableSize is left untouched when billable sizing is off, so it keeps whatever
            // value it already had.
            if (CalcBillableSize)
            {
                ContainerProperties.BillableSize = 0;
            }
            BlobContinuationToken continuationToken = null;
            var cloudBlobContainer = ContainerProperties.Container.Container;
            BlobResultSegment resultSegment = null;
            OperationContext opContext = new OperationContext();
            do
            {
                // An empty prefix with a flat listing returns every blob in the container and no
                // directory entries, and the null page size leaves the page length to the service.
                resultSegment = cloudBlobContainer.ListBlobsSegmented(string.Empty, true, BlobListingDetails.All, null, continuationToken, new BlobRequestOptions() { }, opContext);
                long currentSegmentSize = 0;
                long currentSegmentBillableSize = 0;
                foreach (var blob in resultSegment.Results)
                {
                    if (blob is CloudAppendBlob)
                    {
                        CloudAppendBlob appendBlob = blob as CloudAppendBlob;
                        currentSegmentSize += appendBlob.Properties.Length;

                        if (CalcBillableSize)
                        {
                            currentSegmentBillableSize += appendBlob.Properties.Length;
                        }

                    } else if (blob is CloudBlockBlob)
                    {
                        CloudBlockBlob blockBlob = blob as CloudBlockBlob;
                        currentSegmentSize += blockBlob.Properties.Length;

                        if (CalcBillableSize)
                        {
                            currentSegmentBillableSize += blockBlob.Properties.Length;
                        }
                    } else if (blob is CloudPageBlob)
                    {
                        CloudPageBlob pageBlob = blob as CloudPageBlob;
                        currentSegmentSize += pageBlob.Properties.Length;

                        if (CalcBillableSize)
                        {
                            // Page blobs use GetBillableSize rather than Length. For example, a
                            // 100-byte block blob plus a page blob of length 1024 whose billable
                            // size is 300 add 1124 to TotalSize and 400 to BillableSize.
                            currentSegmentBillableSize += pageBlob.GetBillableSize();
                        }
                    }                    
                }

                // Every listed item is counted here, including any that match none of the three
                // blob types above and so add no size.
                ContainerProperties.BlobsCount += resultSegment.Results.Count();
                ContainerProperties.TotalSize += currentSegmentSize;

                if (CalcBillableSize)
                {
                    ContainerProperties.BillableSize += currentSegmentBillableSize;
                }

                continuationToken = resultSegment.ContinuationToken;
            } while (continuationToken != null);
        }

        protected override void StartJob()
        {
            ContainerProperties.CanCalc = false;
        }

        protected override void EndJob()
        {
            ContainerProperties.CanCalc = true;
        }
    }
}
