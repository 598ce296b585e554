/*
 * Delete job for a page or block blob, tracking NotStarted and Completed status around the work.
 */
using AzureStorageManager.Enums;
using GalaSoft.MvvmLight.Threading;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobDeleteItemViewModel : JobViewModel
    {
        public override string Name
        {
            get { return $@"Delete blob '{SourceItem.Name}'"; }
        }

        /// <summary>
        /// Deletes the blob on the service first, then drops its entry from the view of the
        /// container or virtual directory that holds it.
        /// </summary>
        protected override void RunJob()
        {
            // Status reaches Completed only after Delete returns; if Delete throws, the last
            // assignment is skipped and Status stays NotStarted.
            Status = JobStatuses.NotStarted;
            // A parent that is not a FolderViewModel deletes nothing yet still ends as Completed.
            if(ParentFolder is FolderViewModel)
            {
                var vmContainer = ParentFolder as FolderViewModel;
                
                if(SourceItem is PageBlobViewModel)
                {
                    var pageBlob = SourceItem as PageBlobViewModel;
                    pageBlob.PageBlob.Delete();
                    // Removal from the view is queued on the UI dispatcher and not awaited, so
                    // Completed may be set before the entry disappears.
                    DispatcherHelper.UIDispatcher.InvokeAsync(() => vmContainer.RemoveFile(pageBlob));
                }
                else if(SourceItem is BlockBlobViewModel)
                {
                    var blockBlob = SourceItem as BlockBlobViewModel;
                    blockBlob.BlockBlob.Delete();
                    DispatcherHelper.UIDispatcher.InvokeAsync(() => vmContainer.RemoveFile(blockBlob));
                }                
            }            
            Status = JobStatuses.Completed;
        }       
    }
}
