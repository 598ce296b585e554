/*
 * Job that deletes one snapshot through the SDK object wrapped by the given view model. The blob
 * kind is chosen by type test, and the job's Name shows the snapshot's name.
 */
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDS = Microsoft.WindowsAzure.Storage;
using AzureStorageManager.ViewModels.Blobs;
namespace AzureStorageManager.ViewModels.Jobs.Snapshots
{
    class JobDeleteSnapshotViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameDeleteSnapshot, Snapshot.Name);
            }
        }
        public CloudFileViewModel Snapshot { get; set; }

        protected override void RunJob()
        {
            // The delete goes to whatever blob the wrapped SDK object addresses.
            // SnapshotsViewModel passes view models built from listed snapshot objects. A view
            // model of any other kind matches no branch and nothing is deleted.
            if (Snapshot is PageBlobViewModel)
            {
                PageBlobViewModel pageSnapshot = Snapshot as PageBlobViewModel;
                pageSnapshot.PageBlob.Delete();
            }
            else if (Snapshot is BlockBlobViewModel)
            {
                BlockBlobViewModel blockSnapshot = Snapshot as BlockBlobViewModel;
                blockSnapshot.BlockBlob.Delete();
            }
            else if (Snapshot is Blobs.AppendBlobViewModel)
            {
                Blobs.AppendBlobViewModel appendSnapshot = Snapshot as Blobs.AppendBlobViewModel;
                appendSnapshot.AppendBlob.Delete();
            }
        }
    }
}
