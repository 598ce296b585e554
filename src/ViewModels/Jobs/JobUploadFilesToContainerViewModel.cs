/*
 * Uploads each listed local file as a block blob at the container root. Each blob is named after
 * its file and given a content type looked up from the extension. A view model for each blob is
 * added to Container as that upload finishes.
 */
using AzureStorageManager.Helpers;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUploadFilesToContainerViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public List<string> Files { get; set; }

        public override string Name
        {
            get
            {
                // Exactly one file puts its path in the name; any other count, including zero,
                // shows the number of files.
                if (this.Files.Count == 1)
                    return string.Format("Upload file '{0}' to container '{1}'", Files[0], this.Container.Name);
                else
                    return string.Format("Upload {0} files to container '{1}'", Files.Count, this.Container.Name);
            }
        }

        protected override void RunJob()
        {
            var cloudContainer = this.Container.Container;
            foreach (var strFile in this.Files)
            {
                var fileInfo = new FileInfo(strFile);
                var blockBlob = cloudContainer.GetBlockBlobReference(fileInfo.Name);

                string contentType = OptionsHelper.GetContentType(fileInfo.Extension);
                // When no content type is found for the extension, ContentType is left unset.
                if (!string.IsNullOrWhiteSpace(contentType))
                {
                    blockBlob.Properties.ContentType = contentType;
                }

                blockBlob.UploadFromFile(strFile);

                // blockBlob is declared inside the loop, so each posted lambda adds its own blob
                // and not the last one.
                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    Container.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
        }
    }
}
