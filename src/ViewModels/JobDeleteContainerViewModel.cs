/*
 * A job that deletes a blob container on the service and then removes it from the blobs node's
 * folder list.
 */
using AzureStorageManager.Constants;

namespace AzureStorageManager.ViewModels
{
    internal class JobDeleteContainerViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format("Delete container '{0}'.", Container.Name); }
        }

        public ContainerViewModel Container { get; set; }

        public BlobsViewModel Storage { get; set; }

        protected override void RunJob()
        {
            Container.Delete();
            // This is reached only if Delete returns without throwing, and the removal is queued
            // onto the UI dispatcher.
            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                Storage.RemoveFolder(Container);
            });
        }
    }
}
