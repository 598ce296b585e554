/*
 * Copy job that starts a service-side copy of a page or block blob into a blob of the same name in
 * the parent container or virtual directory. The destination reference type follows the source
 * type, so page blobs stay page blobs.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobCopyItemViewModel : JobViewModel
    {
        public override string Name { get { return $@"Copy Item '{SourceItem.Name}'"; } }

        /// <summary>
        /// StartCopyFromBlob only begins the copy on the service and returns, so the job ends
        /// without waiting for it to finish. A parent that is neither a container nor a sub-folder,
        /// or a source of another type, does nothing.
        /// </summary>
        protected override void RunJob()
        {
            if(ParentFolder is ContainerViewModel)
            {
                var vmContainer = ParentFolder as ContainerViewModel;

                if (SourceItem is PageBlobViewModel)
                {
                    var pageblob = SourceItem as PageBlobViewModel;
                    var blobFile = vmContainer.Container.GetPageBlobReference(SourceItem.Name);
                    blobFile.StartCopyFromBlob(pageblob.PageBlob);
                }
                else if(SourceItem is BlockBlobViewModel)
                {
                    var blockblob = SourceItem as BlockBlobViewModel;
                    var blobFile = vmContainer.Container.GetBlockBlobReference(blockblob.Name);
                    blobFile.StartCopyFromBlob(blockblob.BlockBlob);
                }
            }
            else if(ParentFolder is SubFolderViewModel)
            {
                var vmSubFolder = ParentFolder as SubFolderViewModel;

                if (SourceItem is PageBlobViewModel)
                {
                    var pageblob = SourceItem as PageBlobViewModel;
                    var blobFile = vmSubFolder.Directory.GetPageBlobReference(SourceItem.Name);
                    blobFile.StartCopyFromBlob(pageblob.PageBlob);
                }
                else if (SourceItem is BlockBlobViewModel)
                {
                    var blockblob = SourceItem as BlockBlobViewModel;
                    var blobFile = vmSubFolder.Directory.GetBlockBlobReference(blockblob.Name);
                    blobFile.StartCopyFromBlob(blockblob.BlockBlob);
                }
            }
        }
    }
}
