/*
 * Uploads one local file as a block blob named after the file. The blob goes into Container when
 * it is set and into Directory otherwise. A BlockBlobViewModel for it is then posted to that same
 * target on the UI dispatcher.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUploadFileEncryptionViewModel : JobUploadFileViewModel
    {
        protected override void RunJob()
        {
            if (Container != null)
            {
                var cloudContainer = this.Container.Container;
                var fileInfo = new FileInfo(File);
                // FileInfo.Name drops the folder part, so "C:\data\a.txt" becomes the blob "a.txt"
                // at the container root.
                var blockBlob = cloudContainer.GetBlockBlobReference(fileInfo.Name);

                blockBlob.UploadFromFile(File);

                DispatcherHelper.UIDispatcher.InvokeAsync(() => 
                {
                    Container.AddFile(new BlockBlobViewModel(blockBlob));
                });

            }
            else
            {
                var cloudDirectory = this.Directory.Directory;
                var fileInfo = new FileInfo(File);
                var blockBlob = cloudDirectory.GetBlockBlobReference(fileInfo.Name);

                blockBlob.UploadFromFile(File);

                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    Directory.AddFile(new BlockBlobViewModel(blockBlob));
                });
            }
        }
    }
}
