/*
 * Copies a file-share directory into another file-share directory using server-side file copies.
 * CopyDirectory recurses depth-first: it creates each subdirectory in the destination share before
 * copying into it. Every copied file and created directory also gets a view model, which is queued
 * through InvokeAsync under the matching destination view model.
 */
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using System;

namespace AzureStorageManager.ViewModels.Jobs
{
    internal class JobCopyFileDirectoryToFileDirectoryViewModel : BatchCopyJobViewModel<FileDirectoryViewModel, FileDirectoryViewModel>
    {
        //
        // Summary:
        //     Gets the job name.
        public override string Name
        {
            get
            {
                return string.Format(JobMessages.JobNameCopyFileDirectoryToFileDirectory, Source.Name, Destination.Name);
            }
        }

        protected override void StartCopy()
        {
            // When Source and Destination compare equal, nothing is copied or counted.
            if(Source == Destination) { return; }

            var dirCloud = Source.Directory;
            CopyDirectory(dirCloud, this.Destination);
        }

        private void CopyDirectory(CloudFileDirectory dirSource, FileDirectoryViewModel vmFileDir)
        {
            var destDirCloud = vmFileDir.Directory;
            var lstFilesAndDirs = dirSource.ListFilesAndDirectories();
            // A new policy is built on each call, so every directory level gets its own seven-day
            // expiry, measured from when that level is listed.
            var sasPolicy = new SharedAccessFilePolicy
            {
                Permissions = SharedAccessFilePermissions.Read,
                SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddDays(7)
            };

            foreach (var f in lstFilesAndDirs)
            {
                if (f is CloudFile)
                {
                    var file = f as CloudFile;
                    var destFile = destDirCloud.GetFileReference(file.Name);
                    destFile.StartCopy(file.GetUriWithSAS(sasPolicy));
                    InvokeAsync(() => vmFileDir.AddFile(new ShareFileViewModel(destFile)));
                }
                else
                {
                    var dir = f as CloudFileDirectory;
                    var destBlobDir = destDirCloud.GetDirectoryReference(dir.Name);
                    // Unlike blob prefixes, a share directory must exist before files can be
                    // copied into it. CreateIfNotExists leaves an existing directory in place, so
                    // copying into the same destination again does not fail here.
                    destBlobDir.CreateIfNotExists();
                    // This view model is handed to the recursion, so files copied into the new
                    // directory are added under it rather than under vmFileDir.
                    var destVMDir = new FileDirectoryViewModel(destBlobDir);
                    InvokeAsync(() => vmFileDir.AddDirectory(destVMDir));
                    CopyDirectory(dir, destVMDir);
                }

                ++TotalItemCount;
            }
        }
    }
}
