/*
 * Lists every blob container in the account as a folder under "Blobs". Loading runs in two steps.
 * BackgroundLoading pages through the containers into a private list and keeps the blob client it
 * created. UIRefresh then rebuilds Folders from that list and updates FolderCount. Call UIRefresh
 * after a load, because only it changes what is shown.
 */
namespace AzureStorageManager.ViewModels
{
    using System.Collections.Generic;

    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Blob;

    using Constants;

    class BlobsViewModel : StorageTypeViewModel
    {
        /// <summary>
        /// Staging list filled by BackgroundLoading and copied into Folders by UIRefresh.
        /// </summary>
        private List<ContainerViewModel> lstContainers = new List<ContainerViewModel>();
        #region Ctor
        public BlobsViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage;
        }
        #endregion
        #region Name {get;set;}
        public override string Name { get => "Blobs"; set => base.Name = value; }
        #endregion
        #region Com Properties
        public CloudBlobClient BlobClient { get; set; }
        #endregion

        #region Overrides
        /// <summary>
        /// Builds a new blob client from the account on each load.
        /// </summary>
        public override void BackgroundLoading()
        {
            // Cleared first so a reload replaces the containers instead of appending duplicates.
            lstContainers.Clear();

            var storageAccount = GetCloudStorageAccount();
            var blobClient = storageAccount.CreateCloudBlobClient();
            // Stored so that other code can reuse the client from this load.
            BlobClient = blobClient;
            BlobContinuationToken containerContinuationToken = null;
            // Segments of up to ContainersPerFetch containers are listed until the token runs
            // out; metadata comes with each container.
            do
            {
                // A null prefix lists all containers.
                var segment = blobClient.ListContainersSegmented(null, ContainerListingDetails.Metadata, GlobalConstants.ContainersPerFetch, containerContinuationToken, null, null);
                foreach (var container in segment.Results)
                {
                    // Each container view points back to this view as its Parent.
                    lstContainers.Add(new ContainerViewModel
                    {
                        Name = container.Name,
                        Container = container,
                        Parent = this
                    });
                }
                containerContinuationToken = segment.ContinuationToken;
            } while (containerContinuationToken != null);
        }

        public override void UIRefresh()
        {
            // Folders is emptied before the copy, so it matches the last load exactly.
            Folders.Clear();
            lstContainers.ForEach(c => AddFolder(c));
            // Set from Folders after the copy. Example: three segments of containers totalling 7
            // give a FolderCount of 7.
            FolderCount = Folders.Count;
        }
        #endregion
    }
}
