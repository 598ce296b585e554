/*
 * Copies the blobs directly under a blob virtual directory into an Azure file share.
 * EnumerateItems creates the matching share directory, pages through the blob listing and queues
 * one entry per blob, with a read SAS URI and a target name. ProcessItem, called for each queued
 * entry, asks the file service to start a server-side copy from that URI.
 */
using AzureStorageManager.ViewModels.Blobs;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using System;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobCopyBlobDirectoryToShareViewModel : MultiplyThreadJobViewModel<BlobCopyToShareModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameCopyBlobDirectoryToShare, Source.Name, Destination.Name);
            }
        }

        public DirectoryViewModel Source { get; set; }
        public ShareViewModel Destination { get; set; }

        protected override void EnumerateItems()
        {
            CloudBlobDirectory cloudDirectory = Source.Directory;
            // Cutting the parent's prefix keeps the folder's own name in the target path: with
            // parent "a/" and blob "a/b/c.txt", the file is named "b/c.txt", in the share
            // directory "b" made here.
            int prefixLength = cloudDirectory.Parent.Prefix.Length;
            // The target directory is created before any file is queued, since a name like
            // "b/c.txt" needs directory "b" to exist in the share.
            Destination.Directory.GetDirectoryReference(cloudDirectory.GetBlobDirectoryName()).CreateIfNotExists();

            // Every source URI is read-only and valid for seven days, which bounds how long the
            // service has to read it.
            SharedAccessBlobPolicy policy = new SharedAccessBlobPolicy()
            {
                Permissions = SharedAccessBlobPermissions.Read,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddDays(7)
            };

            BlobContinuationToken nextSegment = null;
            do
            {
                // The listing is hierarchical, not flat, so nested prefixes come back as
                // CloudBlobDirectory items and are skipped below; only blobs at this level are
                // queued.
                var segment = cloudDirectory.ListBlobsSegmented(false, BlobListingDetails.None, Constants.GlobalConstants.MaxBlobsPerFetch, nextSegment, null, null);
                foreach (var item in segment.Results)
                {
                    if (!(item is CloudBlobDirectory))
                    {
                        var blob = item as ICloudBlob;
                        var sourceBlobUri = blob.GetUriWithSAS(policy);
                        var entry = new BlobCopyToShareModel
                        {
                            SourceBlobUri = sourceBlobUri,
                            BlobName = blob.Name.Substring(prefixLength),
                            FileDirectory = Destination.Directory
                        };
                        EnqueueItem(entry);
                    }
                }
                // The loop ends when the service returns no continuation token.
                nextSegment = segment.ContinuationToken;
            } while (nextSegment != null);
        }

        protected override void ProcessItem(BlobCopyToShareModel item)
        {
            // StartCopy only begins the copy, and the file service completes it on its own after
            // this returns.
            item.FileDirectory.GetFileReference(item.BlobName).StartCopy(item.SourceBlobUri);
        }
    }

    class BlobCopyToShareModel
    {
        public Uri SourceBlobUri { get; set; }
        public string BlobName { get; set; }
        public CloudFileDirectory FileDirectory { get; set; }
    }
}
