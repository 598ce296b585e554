/*
 * Copies the files directly inside a file share directory into a blob directory as block blobs,
 * starting one server-side copy per file and adding a view-model entry for each through
 * InvokeAsync.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    using AzureStorageManager.ViewModels.Blobs;
    using AzureStorageManager.ViewModels.Files;
    using Microsoft.WindowsAzure.Storage.Blob;
    using Microsoft.WindowsAzure.Storage.File;

    internal class JobCopyFileDirectoryToBlobDirectoryViewModel : BatchCopyJobViewModel<FileDirectoryViewModel, DirectoryViewModel>
    {
        public override string Name
        {
            get
            {
                return string.Format(
                       Resources.JobMessages.JobNameCopyContainerToShare, 
                       Source.Name, 
                       Destination.Name);
            }
        }

        protected override void StartCopy()
        {
            CloudFileDirectory cloudDir = Source.Directory;
            CloudBlobDirectory blobDir = Destination.Directory;

            // Only the top level is listed, and subdirectories are never descended into, yet they
            // are still counted by TotalItemCount.
            var fileSeries = cloudDir.ListFilesAndDirectories();
            var sabp = new SharedAccessFilePolicy
            {
                Permissions = SharedAccessFilePermissions.Read,
                SharedAccessExpiryTime = System.DateTimeOffset.UtcNow.AddDays(7)
            };

            foreach (var item in fileSeries)
            {
                if (item is CloudFile)
                {
                    var cloudFile = item as CloudFile;
                    // The reference is taken from the blob directory, so the blob name is the file
                    // name under that directory's prefix, and every file becomes a block blob.
                    var blockBlob = blobDir.GetBlockBlobReference(cloudFile.Name);
                    blockBlob.StartCopy(cloudFile.GetUriWithSAS(sabp));
                    this.InvokeAsync(() => Destination.AddFile(new BlockBlobViewModel(blockBlob)));
                }

                this.TotalItemCount++;
            }
        }
    }
}
