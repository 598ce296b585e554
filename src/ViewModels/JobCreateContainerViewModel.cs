/*
 * Creates a blob container if it is absent, applies the requested public access level, then adds a
 * container view model to the Blobs list on the UI thread.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    class JobCreateContainerViewModel : JobViewModel
    {
        public BlobsViewModel Blobs { get; set; }

        public override string Name
        {
            get { return string.Format("Create Blob Container '{0}'.", this.ContainerName); }
        }

        public string ContainerName { get; set; }

        public BlobContainerPublicAccessType AccessType { get; set; }

        protected override void RunJob()
        {
            CloudBlobContainer container = this.Blobs.BlobClient.GetContainerReference(this.ContainerName);
            container.CreateIfNotExists();
            // Permissions are set whether the container was just created or already existed, so
            // rerunning the job overwrites an existing container's access level with AccessType.
            container.SetPermissions(new BlobContainerPermissions { PublicAccess = this.AccessType });
            var vmContainer = new ContainerViewModel() { Container = container, Name = this.ContainerName, Parent = this.Blobs };

            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                this.Blobs.AddFolder(vmContainer);
            });
        }
    }
}
