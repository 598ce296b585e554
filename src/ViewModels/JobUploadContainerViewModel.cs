/*
 * Uploads every file under a local folder, including all subfolders, into a blob container as
 * block blobs. RunJob walks the folder tree breadth first with a queue. Each blob is named by the
 * file's path relative to the folder, with backslashes turned into forward slashes. FilesUpload
 * counts finished uploads and raises change notification after each one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobUploadContainerViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public string LocalFolderPath { get; set; }
        
        public override string Name
        {
            get { return string.Format("Upload Folder '{0}' to Container '{1}'", this.LocalFolderPath, this.Container.Name); }
        }

        Queue<string> queueFiles = new Queue<string>();

        private int filesUpload;

        public int FilesUpload
        {
            get { return filesUpload; }
            set
            {
                if (filesUpload == value)
                    return;
                filesUpload = value;
                RaisePropertyChanged(@"FilesUpload");
            }
        }

        protected override void RunJob()
        {
            // A missing folder ends the job without uploading anything or reporting an error.
            if (!Directory.Exists(LocalFolderPath)) return;

            // This is the length of the folder path without trailing backslashes, plus one for the
            // separator. For C:\data\ it is 7 + 1 = 8, so C:\data\sub\a.txt yields the relative
            // path sub\a.txt.
            int startIndex = this.LocalFolderPath.Trim(' ').TrimEnd('\\').Length + 1;
            Queue<string> queueDirs = new Queue<string>();
            queueDirs.Enqueue(this.LocalFolderPath);

            while (queueDirs.Count > 0)
            {
                var dir = queueDirs.Dequeue();
              var  arrFiles = Directory.GetFiles(dir);
                if(!(arrFiles == null || arrFiles.Length == 0))
                {
                    foreach(var f in arrFiles)
                    {
                        // The files in each folder are uploaded one at a time before that folder's
                        // subfolders are queued.
                        UploadFile(this.Container.Container, f, f.Substring(startIndex));
                    }
                }

                var arrDirs = Directory.GetDirectories(dir);
                if (!(arrDirs == null || arrDirs.Length == 0))
                {
                    foreach (var d in arrDirs)
                    {
                        queueDirs.Enqueue(d);
                    }
                }
            }
        }

        private void UploadFile(CloudBlobContainer container, string file, string relativePath)
        {
            // With forward slashes, the local folders become virtual directories in the blob name,
            // for example sub/a.txt.
            var blobName = relativePath.Replace('\\', '/');
            var blob = container.GetBlockBlobReference(blobName);
            blob.UploadFromFile(file);
            this.FilesUpload++;
        }
    }
}
