/*
 * Deletes a file-share directory and then removes its view model from the parent directory's
 * Directories through the UI dispatcher. A plain delete asks the service to delete only the
 * directory itself. With Force set, ForceDeleteDirectory first deletes every file and subdirectory
 * below it, depth-first, page by page.
 */
using AzureStorageManager.Models;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using System.Windows;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Job to delete directory
    /// </summary>
    internal class JobDeleteDirectoryViewModel : JobViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AzureStorageManager.ViewModels.Jobs.JobDeleteDirectoryViewModel"/> class.
        /// </summary>
        public JobDeleteDirectoryViewModel()
        {
            // The default is the plain delete, which the service refuses for a directory that
            // still holds files or subdirectories.
            this.Force = false;
        }

        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete Directory '{0}'", this.Directory.Name);

        public FileDirectoryViewModel Directory { get; set; }
        public bool Force { get; set; }

        protected override void RunJob()
        {
            if (this.Force)
            {
                // The contents go first and the directory last, because the share refuses to
                // delete a directory that is not empty.
                ForceDeleteDirectory(Directory);
                var dir = Directory.Parent as FileDirectoryViewModel;
                // This is reached only after the whole tree is deleted. If any delete throws, the
                // view still lists the directory.
                DispatcherHelper.UIDispatcher.InvokeAsync(() => { dir.Directories.Remove(Directory); });
            }
            else
                DeleteDirectory();
        }

        private void DeleteDirectory()
        {
            // A directory that is already gone is not an error here.
            this.Directory.Directory.DeleteIfExists();
            var dir = Directory.Parent as FileDirectoryViewModel;
            DispatcherHelper.UIDispatcher.InvokeAsync(() => { dir.Directories.Remove(Directory); });
        }

        private void ForceDeleteDirectory(FileDirectoryViewModel vmDir)
        {
            var cloudDir = vmDir.Directory;
            ForceDeleteDirectory(cloudDir);
        }

        /// <summary>
        /// Each subdirectory is emptied and deleted in full before the next item of the current
        /// page is handled.
        /// </summary>
        private void ForceDeleteDirectory(CloudFileDirectory cloudDir)
        {
            FileContinuationToken token = null;
            do
            {
                var ret = cloudDir.ListFilesAndDirectoriesSegmented(token);
                foreach(var r in ret.Results)
                {
                    if(r is CloudFileDirectory)
                    {
                        ForceDeleteDirectory(r as CloudFileDirectory);
                    }
                    else if(r is CloudFile)
                    {
                        (r as CloudFile).DeleteIfExists();
                    }
                }

                token = ret.ContinuationToken;
            } while (token != null);
            // Unlike DeleteIfExists, Delete raises an error if the directory is already gone.
            cloudDir.Delete();
        }
    }
}
