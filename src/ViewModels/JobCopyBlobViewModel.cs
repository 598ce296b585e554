/*
 * Copies one blob, page or block, into a container or virtual directory under the same name, then
 * adds a view model for the new blob to that destination on the UI thread. The kind is chosen by
 * whether PageBlob is non-null, and the destination by whether Container is non-null. Otherwise
 * BlockBlob and Directory must be set.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobCopyBlobViewModel : JobViewModel
    {
        public ContainerViewModel Container { get; set; }

        public DirectoryViewModel Directory { get; set; }

        public PageBlobViewModel PageBlob { get; set; }

        public BlockBlobViewModel BlockBlob { get; set; }

        public override string Name
        {
            // When PageBlob is null this falls through to BlockBlob, so one of the two must be set
            // or the getter throws NullReferenceException.
            get {
                if (this.PageBlob != null)
                {
                    return string.Format("Copy Page Blob '{0}'", this.PageBlob.Name);
                }
                else
                {
                    return string.Format("Copy Block Blob '{0}'", this.BlockBlob.Name);
                }
            }
        }

        protected override void RunJob()
        {
            if (this.Container != null)
            {
                FileViewModel vmFile = null;
                if (this.PageBlob != null)
                {
                    CloudPageBlob newBlob = this.Container.Container.GetPageBlobReference(this.PageBlob.Name);
                    // StartCopy only asks the service to begin a server-side copy and returns
                    // without waiting, so the new view model may show a blob whose copy is still
                    // pending.
                    newBlob.StartCopy(this.PageBlob.PageBlob);
                    vmFile = new PageBlobViewModel(newBlob);
                }
                else
                {
                    CloudBlockBlob newBlob = this.Container.Container.GetBlockBlobReference(this.BlockBlob.Name);
                    newBlob.StartCopy(this.BlockBlob.BlockBlob);
                    vmFile = new BlockBlobViewModel(newBlob);
                }

                if (vmFile != null)
                {
                    // The add is queued on the UI dispatcher and not awaited, so RunJob returns
                    // before the item appears in the destination's list.
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        this.Container.AddFile(vmFile);
                    });
                }
            }
            else
            {
                FileViewModel vmFile = null;
                if (this.PageBlob != null)
                {
                    // Same steps as the container branch, but the name is resolved under the
                    // directory's prefix.
                    CloudPageBlob newBlob = this.Directory.Directory.GetPageBlobReference(this.PageBlob.Name);
                    newBlob.StartCopy(this.PageBlob.PageBlob);
                    vmFile = new PageBlobViewModel(newBlob);
                }
                else
                {
                    CloudBlockBlob newBlob = this.Directory.Directory.GetBlockBlobReference(this.BlockBlob.Name);
                    newBlob.StartCopy(this.BlockBlob.BlockBlob);
                    vmFile = new BlockBlobViewModel(newBlob);
                }

                if (vmFile != null)
                {
                    DispatcherHelper.UIDispatcher.InvokeAsync(() =>
                    {
                        this.Directory.AddFile(vmFile);
                    });
                }
            }
        }
    }
}
