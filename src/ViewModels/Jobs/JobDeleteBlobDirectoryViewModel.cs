using AzureStorageManager.Constants;
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Deletes every blob under a blob directory on several threads, then removes the folder from
    /// its parent.
    /// </summary>
    internal class JobDeleteBlobDirectoryViewModel : MultiplyThreadJobViewModel<IListBlobItem>
    {
        //
        // Summary:
        //     Gets the job name.
        public override string Name
        {
            get
            {
                return string.Format(JobMessages.JobNameDeleteBlobDirectory, Directory.Name);
            }
        }

        public DirectoryViewModel Directory { get; set; }

        protected override void RunJob()
        {
            // The base run enumerates and processes the blobs; the folder is removed from the list
            // only after that call returns.
            base.RunJob();
            //
            // delete the folder
            var vmFolder = Directory.Parent as FolderViewModel;
            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                vmFolder.RemoveFolder(Directory);
            });
        }

        protected override void EnumerateItems()
        {
            var dir = Directory.Directory;

            BlobContinuationToken token = null;
            do
            {
                // The listing is flat (true), so blobs in nested virtual folders are returned
                // directly and no directory items need handling.
                var resultSeg = dir.ListBlobsSegmented(true, BlobListingDetails.None, GlobalConstants.MaxBlobsPerFetch, token, null, null);
                foreach (var b in resultSeg.Results)
                    EnqueueItem(b);
                token = resultSeg.ContinuationToken;
            } while (token != null);
        }

        protected override void ProcessItem(IListBlobItem blob)
        {
            // Anything that is neither a block nor a page blob is treated as an append blob.
            if (blob is CloudBlockBlob)
                (blob as CloudBlockBlob).DeleteIfExists();
            else if (blob is CloudPageBlob)
                (blob as CloudPageBlob).DeleteIfExists();
            else
                (blob as CloudAppendBlob).DeleteIfExists();
        }
    }
}
