/*
 * Deletes one blob from storage, then removes its view model from the containing container or
 * directory on the UI thread. Blob kind and destination are chosen as in the copy job: PageBlob
 * non-null means a page blob, and Container non-null means the container branch.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobDeleteBlobViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public DirectoryViewModel Directory { get; set; }

        public PageBlobViewModel PageBlob { get; set; }

        public BlockBlobViewModel BlockBlob { get; set; }

        public override string Name
        {
            get {
                if (this.PageBlob != null)
                {
                    return string.Format("Delete Page Blob '{0}'", this.PageBlob.Name);
                }
                else
                {
                    return string.Format("Delete Block Blob '{0}'", this.BlockBlob.Name);
                }
            }
        }

        protected override void RunJob()
        {
            if (this.Container != null)
            {
                if (this.PageBlob != null)
                {
                    // The delete runs first and synchronously; if it throws, the removal below is
                    // never queued and the list keeps showing the blob.
                    this.PageBlob.PageBlob.Delete();
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        // The lambda reads this.PageBlob when the dispatcher runs it, not when it
                        // is queued.
                        this.Container.RemoveFile(this.PageBlob);
                    });
                }
                else
                {
                    this.BlockBlob.BlockBlob.Delete();
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        this.Container.RemoveFile(this.BlockBlob);
                    });
                }
            }
            else
            {
                if (this.PageBlob != null)
                {
                    this.PageBlob.PageBlob.Delete();
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        // Directory branch: the same order of delete first, then a queued UI
                        // removal, applied to the directory's file list.
                        this.Directory.RemoveFile(this.PageBlob);
                    });
                }
                else
                {
                    this.BlockBlob.BlockBlob.Delete();
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        this.Directory.RemoveFile(this.BlockBlob);
                    });
                }
            }
        }
    }
}
