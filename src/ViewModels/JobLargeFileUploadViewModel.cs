/*
 * Uploads a local file as a block blob, named after the file alone, into a container or directory,
 * then adds its view model on the UI thread. Unlike the plain upload job it sets no content type.
 * It does tune the client's parallel block upload options.
 */
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;

namespace AzureStorageManager.ViewModels
{
    class JobLargeFileUploadViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public DirectoryViewModel Directory { get; set; }

        public string File { get; set; }

        public override string Name
        {
            get {
                if (this.Container != null)
                {
                    return string.Format("Upload File '{0}' to Container '{1}'", this.File, this.Container.Name);
                }
                else
                {
                    return string.Format("Upload File '{0}' to Directory '{1}'", this.File, this.Directory.Name);
                }
            }
        }

        protected override void RunJob()
        {
            if (this.Container != null)
            {
                CloudBlobContainer blobContainer = this.Container.Container;
                // FileInfo.Name drops the folder part, so "C:\data\big.iso" becomes blob "big.iso"
                // and replaces any blob of that name in the destination.
                FileInfo fileInfo = new FileInfo(this.File);
                CloudBlockBlob blockBlob = blobContainer.GetBlockBlobReference(fileInfo.Name);
                // These options are written to the DefaultRequestOptions of the container's
                // service client, so they remain in force for later requests made through that
                // client, not just this upload.
                blobContainer.ServiceClient.DefaultRequestOptions.ParallelOperationThreadCount = 4;
                // Files above 4 * 1024 * 1024 = 4,194,304 bytes are sent as separate blocks, up to
                // four at a time; smaller files go in a single request.
                blobContainer.ServiceClient.DefaultRequestOptions.SingleBlobUploadThresholdInBytes = 4 * 1024L * 1024L; // 4MB
                blockBlob.UploadFromFile(this.File);
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    this.Container.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
            else
            {
                CloudBlobDirectory blobDirectory = this.Directory.Directory;
                FileInfo fileInfo = new FileInfo(this.File);
                CloudBlockBlob blockBlob = blobDirectory.GetBlockBlobReference(fileInfo.Name);
                blobDirectory.ServiceClient.DefaultRequestOptions.ParallelOperationThreadCount = 4;
                blobDirectory.ServiceClient.DefaultRequestOptions.SingleBlobUploadThresholdInBytes = 4 * 1024L * 1024L; // 4MB
                blockBlob.UploadFromFile(this.File);
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    this.Directory.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
        }
    }
}
