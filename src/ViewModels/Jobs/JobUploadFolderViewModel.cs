/*
 * Uploads a local folder tree into an Azure file share directory, starting UploadFolder at Folder.
 * Each call creates a share directory named after the local folder and posts its view model to the
 * parent. It then uploads the folder's files into that directory and recurses into each local
 * subfolder, passing the new directory and view model as parents.
 */
using Microsoft.WindowsAzure.Storage.File;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Holds the local folder path that the folder upload jobs share.
    /// </summary>
    abstract class JobUploadFolderViewModelBase : JobViewModel
    {
        public string Folder { get; set; }
    }

    class JobUploadFolderToShareViewModel : JobUploadFolderViewModelBase
    {
        public override string Name
        {
            get { return string.Format("Upload Folder '{0}' to Azure File Directory", this.Folder); }
        }

        public ViewModels.Files.FileDirectoryViewModel Directory { get; set; }

        protected override void RunJob()
        {
            var parentDirectory = Directory.Directory;

            UploadFolder(Folder, parentDirectory, Directory);
        }

        void UploadFolder(string localFolder, CloudFileDirectory cloudDirectory, 
            ViewModels.Files.FileDirectoryViewModel vmDirectory)
        {
            // "C:\data\pics" gives "pics" as the name of the share directory.
            string folderName = Path.GetFileName(localFolder);
            var newCloudDirectory = cloudDirectory.GetDirectoryReference(folderName);
            // An existing directory of that name is reused instead of causing a failure.
            newCloudDirectory.CreateIfNotExists();

            var newVMDirectory = new ViewModels.Files.FileDirectoryViewModel(vmDirectory, newCloudDirectory);
            
            // Posted before any of its files, so the directory node is added before the files that
            // are added to it.
            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                vmDirectory.AddDirectory(newVMDirectory);
            });

            string[] arrFiles = System.IO.Directory.GetFiles(localFolder);

            if(arrFiles != null && arrFiles.Length > 0)
            {
                foreach(var file in arrFiles)
                {
                    string localFileName = Path.GetFileName(file);
                    
                    var cloudFile = newCloudDirectory.GetFileReference(localFileName);
                    cloudFile.UploadFromFile(file);

                    var vmFile = new ViewModels.Files.ShareFileViewModel(newVMDirectory, cloudFile);
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        newVMDirectory.AddFile(vmFile);
                    });
                }
            }

            string[] arrDirs = System.IO.Directory.GetDirectories(localFolder);

            foreach(var directory in arrDirs)
            {
                UploadFolder(directory, newCloudDirectory, newVMDirectory);
            }
        }
    }
}
