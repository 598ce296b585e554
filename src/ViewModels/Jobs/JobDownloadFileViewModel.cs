/*
 * Downloads one file from a file share into LocalFolder under the file's own name, and does
 * nothing if LocalFolder does not exist.
 */
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.File;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDownloadFileViewModel : JobViewModel
    {
        public ShareFileViewModel File { get; set; }

        public override string Name
        {
            get { return string.Format("Download File '{0}'", File.Name); }
        }

        public string LocalFolder
        {
            get;
            set;
        }

        protected override void RunJob()
        {
            var remoteName = File.Name;
            
            if (Directory.Exists(LocalFolder))
            {
                string localFileName = Path.Combine(LocalFolder, remoteName);
                // With FileMode.CreateNew, the download throws instead of overwriting when a local
                // file of that name already exists.
                File.File.DownloadToFile(localFileName, FileMode.CreateNew);
            }
        }
    }
}
