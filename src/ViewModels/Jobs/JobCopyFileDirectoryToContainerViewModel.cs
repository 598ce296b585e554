/*
 * Copies the contents of a file-share directory into a blob container using server-side copies.
 * StartCopy walks the directory's immediate children, and CopyDirectory recurses into each
 * subdirectory, so the tree is mirrored as blob name prefixes. Every file, at any depth, is read
 * through one read-only access policy that expires seven days after the job starts. Each copy that
 * is started adds a block blob view model through InvokeAsync.
 */
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using System;

namespace AzureStorageManager.ViewModels.Jobs
{
	class JobCopyFileDirectoryToContainerViewModel : BatchCopyJobViewModel<FileDirectoryViewModel, ContainerViewModel>
	{
        //
        // Summary:
        //     Gets the job name.
        public override string Name
        {
            get
            {
                return string.Format(JobMessages.JobNameCopyFileDirectoryToContainer, Source.Name, Destination.Name);
            }
        }

        protected override void StartCopy()
        {
            var dirSource = Source.Directory;
            var container = Destination.Container;
            var lstFilesAndDirs = dirSource.ListFilesAndDirectories();
            // Built once and passed down the recursion, so nested files get the same read
            // permission and expiry as top-level ones.
            var sasPolicy = new SharedAccessFilePolicy
            {
                Permissions = SharedAccessFilePermissions.Read,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddDays(7)
            };
            // Subdirectories go through CopyDirectory into blob directories of the same name;
            // every listed item adds one to the total.
            foreach (var f in lstFilesAndDirs)
            {
                if (f is CloudFile)
                {
                    var file = f as CloudFile;
                    var destBlob = container.GetBlockBlobReference(file.Name);
                    // This only starts the copy in the storage service, which reads the source
                    // through the address built from sasPolicy. The call does not wait for the
                    // copy to finish.
                    destBlob.StartCopy(file.GetUriWithSAS(sasPolicy));
                    // destBlob is declared inside the loop, so each queued lambda captures its own
                    // blob rather than the last one.
                    InvokeAsync(() => Destination.AddFile(new BlockBlobViewModel(destBlob)));
                }
                else
                {
                    var dir = f as CloudFileDirectory;
                    // The source directory's own name is not used, only the names of its children.
                    // A file x.txt and a subdirectory sub holding y.txt become blobs x.txt and
                    // sub/y.txt. Nothing is created here, since a blob directory exists only as a
                    // name prefix.
                    CopyDirectory(dir, new DirectoryViewModel(container.GetDirectoryReference(dir.Name)), sasPolicy);
                }

                ++TotalItemCount;
            }
        }

        /// <summary>
        /// Copies the files of one directory into a blob directory, and its subdirectories into
        /// blob directories below it.
        /// </summary>
        private void CopyDirectory(CloudFileDirectory dirSource, DirectoryViewModel vmDirectory, SharedAccessFilePolicy sabp)
        {
            var lstFilesAndDirs = dirSource.ListFilesAndDirectories();
            var directory = vmDirectory.Directory;

            foreach(var f in lstFilesAndDirs)
            {
                if (f is CloudFile)
                {
                    var file = f as CloudFile;
                    // A reference taken from the blob directory carries its prefix, so the blob
                    // name is the directory path followed by the file name.
                    var destBlob = directory.GetBlockBlobReference(file.Name);
                    destBlob.StartCopy(file.GetUriWithSAS(sabp));
                    InvokeAsync(() => vmDirectory.AddFile(new BlockBlobViewModel(destBlob)));
                }
                else
                {
                    var dir = f as CloudFileDirectory;
                    CopyDirectory(dir, new DirectoryViewModel(directory.GetDirectoryReference(dir.Name)), sabp);
                }

                ++TotalItemCount;
            }
        }
    }
}
