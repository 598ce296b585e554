/*
 * Uploads one local file into an Azure file share directory under its own file name, then posts
 * the new ShareFileViewModel to Directory on the UI dispatcher.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.File;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUploadFileToShareViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format("Upload File '{0}' to Azure File Directory", this.File); }
        }

        public ViewModels.Files.FileDirectoryViewModel Directory { get; set; }

        public string File { get; set; }

        protected override void RunJob()
        {
            string fileName = Path.GetFileName(this.File);
            var cloudFile = this.Directory.Directory.GetFileReference(fileName);
            cloudFile.UploadFromFile(this.File);

            // The view model is built on the job's thread; only the collection change is posted to
            // the dispatcher.
            ViewModels.Files.ShareFileViewModel vmFile = new Files.ShareFileViewModel(this.Directory, cloudFile);

            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                this.Directory.AddFile(vmFile);
            });
        }
    }
}
