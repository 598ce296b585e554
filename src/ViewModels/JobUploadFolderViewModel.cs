/*
 * Uploads a local folder tree as block blobs. EnumerateItems walks the folder recursively and
 * queues one UploadFileModel per file. Each blob name is the file's path relative to the folder's
 * parent, written with forward slashes. ProcessItem then uploads each queued item into the target
 * container's root or, when no container is set, under the target blob directory.
 */
using System.IO;
using AzureStorageManager.Helpers;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    internal class JobUploadFolderViewModel : MultiplyThreadJobViewModel<UploadFileModel>
    {
        public ContainerViewModel Container { get; set; }

        public DirectoryViewModel Directory { get; set; }


        public string Folder { get; set; }

        public override string Name
        {
            get { return string.Format("Upload folder '{0}'", Folder); }
        }

        protected override void EnumerateItems()
        {
            var dicFolder = new DirectoryInfo(Folder);
            // The folder's own name seeds the prefix. A folder C:\pics holding a.jpg and sub\b.png
            // therefore yields the blob names pics/a.jpg and pics/sub/b.png.
            EnumerateDirectory(dicFolder.FullName, dicFolder.Name);
        }

        private void EnumerateDirectory(string dir, string prefix = null)
        {
            // The files of each directory are queued before the method recurses into its
            // subdirectories, so items are enqueued in depth-first order.
            var files = System.IO.Directory.GetFiles(dir);
            if (files != null && files.Length != 0)
            {
                foreach (var file in files)
                {
                    var fileInfo = new FileInfo(file);
                    var uploadFileModel = new UploadFileModel()
                            {
                                FullPath = file,
                                BlobName = (prefix == null) ? fileInfo.Name : prefix + "/" + fileInfo.Name,
                                Extension = fileInfo.Extension
                            };
                    EnqueueItem(uploadFileModel);
                }
            }

            var directories = System.IO.Directory.GetDirectories(dir);
            if (directories != null && directories.Length != 0)
            {
                foreach (var directory in directories)
                {
                    var dicInfo = new DirectoryInfo(directory);
                    // Each level appends its directory name to the prefix. The null branch applies
                    // only when the method is called without a prefix.
                    var newPrefix = (prefix == null) ? dicInfo.Name : prefix + "/" + dicInfo.Name;
                    EnumerateDirectory(directory, newPrefix);
                }
            }
        }

        protected override void ProcessItem(UploadFileModel item)
        {
            // Container takes precedence, and Directory is used only when Container is null, so
            // one of the two must be set.
            if (Container != null)
            {
                var blobRef = Container.Container.GetBlockBlobReference(item.BlobName);
                // The content type is chosen from the file extension and set before the upload, so
                // it is stored with the blob.
                blobRef.Properties.ContentType = OptionsHelper.GetContentType(item.Extension);
                blobRef.UploadFromFile(item.FullPath);
            }
            else
            {
                var blobRef = Directory.Directory.GetBlockBlobReference(item.BlobName);
                blobRef.Properties.ContentType = OptionsHelper.GetContentType(item.Extension);
                blobRef.UploadFromFile(item.FullPath);
            }
        }

        protected void RunJob_()
        {
            if (Container != null)
            {
                var container = Container.Container;
                var files = System.IO.Directory.GetFiles(Folder);
                if (files != null && files.Length != 0)
                {
                    foreach (var file in files)
                    {
                        var filename = Path.GetFileName(file);
                        var blobRef = container.GetBlockBlobReference(filename);
                        blobRef.UploadFromFile(file);
                        var vmBlockBlob = new BlockBlobViewModel(blobRef);

                        DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                            {
                                Container.AddFile(vmBlockBlob);
                            });
                    }
                }
            }
            else
            {
                var dir = Directory.Directory;
                var files = System.IO.Directory.GetFiles(Folder);
                if (files != null && files.Length != 0)
                {
                    foreach (var file in files)
                    {
                        var filename = Path.GetFileName(file);
                        var blobRef = dir.GetBlockBlobReference(filename);
                        blobRef.UploadFromFile(file);
                        var vmBlockBlob = new BlockBlobViewModel(blobRef);
                        DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                            {
                                Directory.AddFile(vmBlockBlob);
                            });
                    }
                }
            }
        }
    }

    /// <summary>
    /// One queued file: its local path, the blob name to write, and the extension used to pick the
    /// content type.
    /// </summary>
    internal class UploadFileModel
    {
        public string FullPath { get; set; }

        public string BlobName { get; set; }

        public string Extension { get; set; }
    }
}
