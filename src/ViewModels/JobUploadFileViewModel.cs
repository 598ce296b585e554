/*
 * Uploads a local file as a block blob named after the file alone, into a container or directory,
 * then adds its view model on the UI thread. Before uploading, it sets a content type derived from
 * the file's extension.
 */
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;

namespace AzureStorageManager.ViewModels
{
    class JobUploadFileViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public DirectoryViewModel Directory { get; set; }

        public string File { get; set; }

        public override string Name
        {
            get {
                if (this.Container != null)
                {
                    return string.Format("Upload File '{0}' to Container '{1}'", this.File, this.Container.Name);
                }
                else
                {
                    return string.Format("Upload File '{0}' to Directory '{1}'", this.File, this.Directory.Name);
                }
            }
        }

        protected override void RunJob()
        {
            if (this.Container != null)
            {
                CloudBlobContainer blobContainer = this.Container.Container;
                FileInfo fileInfo = new FileInfo(this.File);
                CloudBlockBlob blockBlob = blobContainer.GetBlockBlobReference(fileInfo.Name);
                // The lookup uses the extension including its dot, such as ".png"; a null or
                // whitespace result leaves ContentType unset, so the service's default applies.
                string contentType = Helpers.OptionsHelper.GetContentType(fileInfo.Extension);
                if (string.IsNullOrWhiteSpace(contentType) == false)
                {
                    blockBlob.Properties.ContentType = contentType;
                }
                // Uses whatever default request options the client currently holds, which the
                // large-file upload job may have changed on the same client.
                blockBlob.UploadFromFile(this.File);
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    this.Container.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
            else
            {
                CloudBlobDirectory blobDirectory = this.Directory.Directory;
                FileInfo fileInfo = new FileInfo(this.File);
                CloudBlockBlob blockBlob = blobDirectory.GetBlockBlobReference(fileInfo.Name);
                string contentType = Helpers.OptionsHelper.GetContentType(fileInfo.Extension);
                if (string.IsNullOrWhiteSpace(contentType) == false)
                {
                    blockBlob.Properties.ContentType = contentType;
                }
                // Directory branch: same content-type and upload steps, with the blob name
                // resolved under the directory prefix.
                blockBlob.UploadFromFile(this.File);
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    this.Directory.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
        }
    }
}
