/*
 * Creates one subdirectory named DirectoryName inside a file-share directory. It then adds a view
 * model for the new directory, parented to the containing directory's view model, to that
 * directory's children.
 */
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.File;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobCreateDirectoryViewModel : JobViewModel
    {
        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format(JobMessages.JobNameCreateDirectory, DirectoryName, Directory.Name);
        public FileDirectoryViewModel Directory { get; set; }
        public string DirectoryName { get; set; }

        protected override void RunJob()
        {
            var newCloudDir = this.Directory.Directory.GetDirectoryReference(this.DirectoryName);
            // If a directory of that name already exists, it is left as it is and no error is
            // raised.
            newCloudDir.CreateIfNotExists();
            var newDirVM = new FileDirectoryViewModel(Directory, newCloudDir);
            DispatcherHelper.UIDispatcher.InvokeAsync(() => Directory.AddDirectory(newDirVM));
        }
    }
}
