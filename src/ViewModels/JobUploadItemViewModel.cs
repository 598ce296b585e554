/*
 * Upload job that sends a local file to a block blob named after the source item, in the parent
 * container or virtual directory. It then swaps the local entry in the view for an entry backed by
 * the new blob.
 */
using Microsoft.WindowsAzure.Storage.Blob;
using GalaSoft.MvvmLight.Threading;

namespace AzureStorageManager.ViewModels
{
    class JobUploadItemViewModel : JobViewModel
    {
        #region Properties
        public override string Name { get { return $@"Upload item '{SourceItem.Name}'"; } }
        #endregion

        /// <summary>
        /// SourceItem must be a LocalFileViewModel, since the file path is read from it. The upload
        /// blocks until done. The view change is queued on the UI dispatcher afterwards, so it only
        /// happens once the upload has returned without throwing.
        /// </summary>
        protected override void RunJob()
        {
            if(ParentFolder is ContainerViewModel)
            {
                var vmContainer = ParentFolder as ContainerViewModel;
                var vmLocalFile = SourceItem as LocalFileViewModel;

                var blockBlob = vmContainer.Container.GetBlockBlobReference(SourceItem.Name);
                // FileMode.Open requires the local file to exist already.
                blockBlob.UploadFromFile(vmLocalFile.FilePath, System.IO.FileMode.Open);

                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    ParentFolder.RemoveFile(vmLocalFile);
                    ParentFolder.AddFile(new BlockBlobViewModel()
                    {
                        Name = vmLocalFile.Name,
                        BlockBlob = blockBlob
                    });
                });
            }
            else if(ParentFolder is SubFolderViewModel)
            {
                var vmSubFolder = ParentFolder as SubFolderViewModel;
                var vmLocalFile = SourceItem as LocalFileViewModel;

                var blockBlob = vmSubFolder.Directory.GetBlockBlobReference(SourceItem.Name);
                blockBlob.UploadFromFile(vmLocalFile.FilePath, System.IO.FileMode.Open);

                DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                {
                    ParentFolder.RemoveFile(vmLocalFile);
                    ParentFolder.AddFile(new BlockBlobViewModel()
                    {
                        Name = vmLocalFile.Name,
                        BlockBlob = blockBlob
                    });
                });
            }
        }
    }
}
