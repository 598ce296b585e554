namespace AzureStorageManager.ViewModels
{
    using System.Collections.Generic;

    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Blob;

    using Constants;

    /// <summary>
    /// Lists the account's blob containers under the Blobs node.
    /// </summary>
    class BlobsViewModel : StorageTypeViewModel
    {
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
        public override void BackgroundLoading()
        {
            lstContainers.Clear();

            // A fresh blob client is made on each load and kept so child views use the same one.
            var storageAccount = GetCloudStorageAccount();
            var blobClient = storageAccount.CreateCloudBlobClient();
            BlobClient = blobClient;
            BlobContinuationToken containerContinuationToken = null;
            // The token is always null, so only the first segment of up to ContainersPerFetch
            // containers is listed; metadata comes with each container.
            foreach (var container in blobClient.ListContainersSegmented(null, ContainerListingDetails.Metadata, GlobalConstants.ContainersPerFetch, containerContinuationToken, null, null).Results)
            {
                lstContainers.Add(new ContainerViewModel
                {
                    Name = container.Name,
                    Container = container,
                    Parent = this
                });
            }
        }

        public override void UIRefresh()
        {
            // Runs on the UI thread; the folder list is rebuilt from the loaded containers, and
            // FolderCount shows how many were loaded in that batch.
            Folders.Clear();
            lstContainers.ForEach(c => AddFolder(c));
            FolderCount = Folders.Count;
        }
        #endregion
    }
}
