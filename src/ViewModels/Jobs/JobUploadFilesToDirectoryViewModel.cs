/*
 * Uploads each listed local file as a block blob inside a blob virtual directory. Each blob is
 * named after its file and given a content type looked up from the extension, and each finished
 * blob is posted to Directory.
 */
using AzureStorageManager.Helpers;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUploadFilesToDirectoryViewModel : JobViewModel
    {
        public DirectoryViewModel Directory { get; set; }

        public List<string> Files { get; set; }

        public override string Name
        {
            get
            {
                // Zero or several files give the count form; exactly one file gives the path.
                if (this.Files.Count == 1)
                    return string.Format("Upload file '{0}' to container '{1}'", Files[0], this.Directory.Name);
                else
                    return string.Format("Upload {0} files to container '{1}'", Files.Count, this.Directory.Name);
            }
        }

        protected override void RunJob()
        {
            var cloudDirectory = this.Directory.Directory;
            foreach (var strFile in this.Files)
            {
                var fileInfo = new FileInfo(strFile);
                var blockBlob = cloudDirectory.GetBlockBlobReference(fileInfo.Name);
                string contentType = OptionsHelper.GetContentType(fileInfo.Extension);
                if (!string.IsNullOrWhiteSpace(contentType))
                {
                    // Set before the upload so that the type is sent with the blob.
                    blockBlob.Properties.ContentType = contentType;
                }

                blockBlob.UploadFromFile(strFile);

                // Posted once per file, so the list grows while later files are still uploading.
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    this.Directory.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
        }
    }
}
