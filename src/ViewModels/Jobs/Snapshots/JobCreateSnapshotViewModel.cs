/*
 * Job that asks the service to take a snapshot of a blob, calling CreateSnapshot on the SDK object
 * for the blob's kind. Its Name shows the blob's name.
 */
using SDK = Microsoft.WindowsAzure.Storage;
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels.Jobs.Snapshots
{
    class JobCreateSnapshotViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameCreateSnapshot, Blob.Name);
            }
        }
        public CloudFileViewModel Blob { get; set; }
        public string SnapshotName { get; set; }
        public string SnapshotDescription { get; set; }

        protected override void RunJob()
        {
            // Dispatch on the view model's type picks page, block or append blob. Any other
            // CloudFileViewModel matches no branch, so nothing is created and RunJob returns
            // normally.
            if(Blob is PageBlobViewModel)
            {

                (Blob as PageBlobViewModel).PageBlob.CreateSnapshot();
            }
            else if (Blob is BlockBlobViewModel)
            {
                (Blob as BlockBlobViewModel).BlockBlob.CreateSnapshot();
            }
            else if (Blob is Blobs.AppendBlobViewModel)
            {
                (Blob as Blobs.AppendBlobViewModel).AppendBlob.CreateSnapshot();
            }
        }
    }
}
