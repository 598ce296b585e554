/*
 * Lists the snapshots of one blob and runs create, delete and restore as jobs. Loading has two
 * steps: BackgroundLoading queries storage into a private staging list, and UIRefresh copies that
 * list into the observable collection the view binds to. Each command awaits its job through the
 * main view model and then calls RefreshAsync, so the list shows the result. The listed items are
 * page, block or append blob view models wrapping snapshot objects, not SnapshotViewModel
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Microsoft.WindowsAzure.Storage.Blob;
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels.Blobs
{
    class SnapshotsViewModel : AsyncLoadViewModel
    {
        public SnapshotsViewModel(CloudFileViewModel vmCloudFile) : base()
        {
            CloudFile = vmCloudFile;
        }
        /// <summary>
        /// The staging list below is filled by the load; this observable collection is changed only
        /// in UIRefresh.
        /// </summary>
        private ObservableCollection<CloudFileViewModel> collectionSnapshots = new ObservableCollection<CloudFileViewModel>();
        private List<CloudFileViewModel> lstSnapshots = new List<CloudFileViewModel>();

        public CloudFileViewModel CloudFile { get; set; }
        public ObservableCollection<CloudFileViewModel> Snapshots
        {
            get { return collectionSnapshots; }
        }
        private CloudFileViewModel selectedSnapshot;
        public CloudFileViewModel SelectedSnapshot
        {
            get { return selectedSnapshot; }
            set
            {
                if (selectedSnapshot == value)
                {
                    return;
                }
                selectedSnapshot = value;
                RaisePropertyChanged("SelectedSnapshot");
                // CanDelete depends on the selection, so bindings that use it must be told to
                // re-read it.
                RaisePropertyChanged(() => CanDelete);
            }
        }
        private bool isDeleting;
        /// <summary>
        /// True only when a snapshot is selected and isDeleting is false.
        /// </summary>
        public bool CanDelete
        {
            get { return (selectedSnapshot != null && (!isDeleting)); }
        }

        /// <summary>
        /// Only the blob is passed to the job; the new snapshot appears in the list after the
        /// refresh that follows.
        /// </summary>
        public async Task CreateSnapshot()
        {
            Jobs.Snapshots.JobCreateSnapshotViewModel job = new Jobs.Snapshots.JobCreateSnapshotViewModel() { Blob = CloudFile };
            await ViewModelLocator.Main.AddJobAndRunAsync(job);
            await RefreshAsync();
        }
        /// <summary>
        /// No-op without a selection; otherwise the selected snapshot is deleted and the list
        /// reloaded.
        /// </summary>
        public async Task DeleteSnapshot()
        {
            if (SelectedSnapshot == null)
            {
                return;
            }
            Jobs.Snapshots.JobDeleteSnapshotViewModel job = new Jobs.Snapshots.JobDeleteSnapshotViewModel() { Snapshot = SelectedSnapshot };
            await ViewModelLocator.Main.AddJobAndRunAsync(job);
            await RefreshAsync();
        }
        /// <summary>
        /// Copies the selected snapshot over the current blob (CloudFile), then reloads the list.
        /// </summary>
        public async Task RestoreSnapshot()
        {
            if (SelectedSnapshot == null)
            {
                return;
            }
            Jobs.Snapshots.JobRestoreSnapshotViewModel job = new Jobs.Snapshots.JobRestoreSnapshotViewModel()
            { Snapshot = SelectedSnapshot, OriginalBlob = CloudFile };
            await ViewModelLocator.Main.AddJobAndRunAsync(job);
            await RefreshAsync();
        }

        public override void BackgroundLoading()
        {
            // Cleared first so repeated loads do not add the same snapshots again.
            lstSnapshots.Clear();

            // Prefix listing by the full name also returns other blobs whose names start with it,
            // so only snapshots of this very name are kept. The cast needs every listed item to be
            // a blob, which the flat listing (true) ensures.
            IEnumerable<SDKBlob.IListBlobItem> snapshots = CloudFile.Container
                    .ListBlobs(CloudFile.FullName, true, SDKBlob.BlobListingDetails.Snapshots).Where(x => ((SDKBlob.ICloudBlob)x).IsSnapshot && ((SDKBlob.ICloudBlob)x).Name == CloudFile.FullName)
                    .ToList();

            // Each listed snapshot is wrapped in the view model for its blob kind; items of any
            // other kind are skipped.
            foreach (SDKBlob.IListBlobItem entity in snapshots)
            {
                if (entity is SDKBlob.CloudPageBlob)
                {
                    lstSnapshots.Add(new PageBlobViewModel(entity as SDKBlob.CloudPageBlob));
                }
                else if (entity is SDKBlob.CloudBlockBlob)
                {
                    lstSnapshots.Add(new BlockBlobViewModel(entity as SDKBlob.CloudBlockBlob));
                }
                else if (entity is SDKBlob.CloudAppendBlob)
                {
                    lstSnapshots.Add(new Blobs.AppendBlobViewModel(entity as SDKBlob.CloudAppendBlob));
                }
            }

        }

        public override void UIRefresh()
        {

            // Clear then re-add replaces the whole contents, so the previously selected object is
            // no longer in the collection after a reload.
            Snapshots.Clear();
            lstSnapshots.ForEach(snapshot =>
            {
                Snapshots.Add(snapshot);
            });

        }

    }
}
