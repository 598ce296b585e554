using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDS = Microsoft.WindowsAzure.Storage;
using AzureStorageManager.ViewModels.Blobs;
namespace AzureStorageManager.ViewModels.Jobs.Snapshots
{
    /// <summary>
    /// Job that deletes one snapshot.
    /// </summary>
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

        /// <summary>
        /// Snapshot must wrap the snapshot blob itself, so Delete removes only that snapshot and
        /// not the base blob.
        /// </summary>
        protected override void RunJob()
        {
            if (Snapshot is PageBlobViewModel)
            {
                PageBlobViewModel foo = Snapshot as PageBlobViewModel;
                foo.PageBlob.Delete();
            }
            else if (Snapshot is BlockBlobViewModel)
            {
                BlockBlobViewModel foo = Snapshot as BlockBlobViewModel;
                foo.BlockBlob.Delete();
            }
            else if (Snapshot is Blobs.AppendBlobViewModel)
            {
                Blobs.AppendBlobViewModel foo = Snapshot as Blobs.AppendBlobViewModel;
                foo.AppendBlob.Delete();
            }
        }
    }
}
