/*
 * Job that restores a blob from one of its snapshots. It starts a server-side copy from the
 * snapshot onto the original blob, using the SDK object for the snapshot's kind. Its Name shows
 * the snapshot's name.
 */
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDS = Microsoft.WindowsAzure.Storage;
using AzureStorageManager.ViewModels.Blobs;
namespace AzureStorageManager.ViewModels.Jobs.Snapshots
{
    class JobRestoreSnapshotViewModel : JobViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameRestoreSnapshot, Snapshot.Name);
            }
        }
        public CloudFileViewModel Snapshot { get; set; }
        public CloudFileViewModel OriginalBlob { get; set; }

        protected override void RunJob()
        {
            // The branch is chosen by the snapshot's type, and OriginalBlob is cast to that same
            // type. If the two kinds differ, the cast yields null and the call throws
            // NullReferenceException.
            if (Snapshot is PageBlobViewModel)
            {
                // StartCopy only starts an asynchronous copy on the service, so RunJob can return
                // before the blob's content has been replaced.
                PageBlobViewModel pageSnapshot = Snapshot as PageBlobViewModel;
                (OriginalBlob as PageBlobViewModel).PageBlob.StartCopy(pageSnapshot.PageBlob);
            }
            else if(Snapshot is BlockBlobViewModel)
            {
                BlockBlobViewModel blockSnapshot = Snapshot as BlockBlobViewModel;
                (OriginalBlob as BlockBlobViewModel).BlockBlob.StartCopy(blockSnapshot.BlockBlob);
            }
            else if (Snapshot is Blobs.AppendBlobViewModel)
            {
                Blobs.AppendBlobViewModel appendSnapshot = Snapshot as Blobs.AppendBlobViewModel;
                (OriginalBlob as Blobs.AppendBlobViewModel).AppendBlob.StartCopy(appendSnapshot.AppendBlob);
            }

        }
    }
}
