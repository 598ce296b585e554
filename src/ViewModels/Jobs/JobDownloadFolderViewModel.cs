/*
 * Copies a file share directory tree into LocalFolder. DownloadDirectory lists one directory
 * level, downloads its files there, and creates the matching local folder before recursing into
 * each subdirectory.
 */
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.File;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDownloadFolderViewModel : JobViewModel
    {
        public FileDirectoryViewModel Directory { get; set; }

        public override string Name
        {
            get { return string.Format("Download Directory '{0}'", Directory.Name); }
        }

        public string LocalFolder
        {
            get;
            set;
        }

        protected override void RunJob()
        {
            // LocalFolder itself is not created here, so it must already exist for the top-level
            // files.
            DownloadDirectory(Directory.Directory, LocalFolder);
        }

        void DownloadDirectory(CloudFileDirectory cloudDirectory, string localFolder)
        {
            foreach (var item in cloudDirectory.ListFilesAndDirectories())
            {
                if (item is CloudFile)
                {
                    var file = (item as CloudFile);
                    var fileName = Path.Combine(localFolder, file.Name);
                    // CreateNew throws if the local file already exists, and the exception ends
                    // the rest of the walk.
                    file.DownloadToFile(fileName, FileMode.CreateNew);
                }
                else if (item is CloudFileDirectory)
                {
                    var subDirectory = (item as CloudFileDirectory);

                    var localSubFolder = Path.Combine(localFolder, subDirectory.Name);

                    // Fully qualified because the Directory property hides the System.IO type
                    // inside this class.
                    if (!System.IO.Directory.Exists(localSubFolder))
                        System.IO.Directory.CreateDirectory(localSubFolder);

                    DownloadDirectory(subDirectory, localSubFolder);
                }
            }
        }
    }
}
