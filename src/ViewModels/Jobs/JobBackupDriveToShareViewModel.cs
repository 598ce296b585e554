using AzureStorageManager.ViewModels.Blobs;
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Recursively uploads a local folder tree into a share, one file at a time.
    /// </summary>
    class JobBackupDriveToShareViewModel : JobViewModel
    {
        public JobBackupDriveToShareViewModel()
        {
            // Both flags default to true and ThreadCount to 5; the upload below reads the two
            // flags, not ThreadCount.
            IgnoreAccessDenied = IgnoreHidden = true;
            ThreadCount = 5;
        }

        public bool IgnoreHidden { get; set; }
        public bool IgnoreAccessDenied { get; set; }
        public string Drive { get; set; }
        public int ThreadCount { get; set; }

        public override string Name
        {
            get
            {
                return String.Format("Backup Drive '{0}' to Azure File Share", this.Drive);
            }
        }

        public ShareViewModel Share { get; set; }

        protected override void RunJob()
        {
            var dir = Share.Directory;
            UploadFolder(this.Drive, dir, Share);
        }

        private void UploadFolder(string localFolder, CloudFileDirectory cloudDirectory, FileDirectoryViewModel vmDirectory)
        {
            // A drive root such as "C:\" has no file name of its own, so the trailing separators
            // and the colon are cut first: "C:\" gives the directory "C".
            var name = Path.GetFileName(localFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar));
            var newCloudDirectory = cloudDirectory.GetDirectoryReference(name);
            // Creating the directory first lets files and subfolders be placed in it; an existing
            // directory is reused.
            newCloudDirectory.CreateIfNotExists();

            var newVMDirectory = new FileDirectoryViewModel(vmDirectory, newCloudDirectory);

            var localFiles = Directory.GetFiles(localFolder);
            if (localFiles != null && localFiles.Length > 0)
            {
                foreach (var localFile in localFiles)
                {
                    if (IgnoreHidden && (File.GetAttributes(localFile) & FileAttributes.Hidden) != 0)
                        continue;
                    var fileName = Path.GetFileName(localFile);

                    var newCloudFile = newCloudDirectory.GetFileReference(fileName);
                    // Uploads overwrite any file of the same name in the share. A file that may
                    // not be read is passed over when IgnoreAccessDenied is set.
                    try
                    {
                        newCloudFile.UploadFromFile(localFile);
                    }
                    catch (UnauthorizedAccessException) when (IgnoreAccessDenied)
                    {
                        continue;
                    }
                }
            }

            // Recursion goes depth first after the files of this folder; a subfolder that may not
            // be read is passed over when IgnoreAccessDenied is set, and otherwise stops the job.
            var localFolders = Directory.GetDirectories(localFolder);
            foreach (var localSubFolder in localFolders)
            {
                if (IgnoreHidden && (File.GetAttributes(localSubFolder) & FileAttributes.Hidden) != 0)
                    continue;
                try
                {
                    UploadFolder(localSubFolder, newCloudDirectory, newVMDirectory);
                }
                catch (UnauthorizedAccessException) when (IgnoreAccessDenied)
                {
                }
            }
        }
    }
}
