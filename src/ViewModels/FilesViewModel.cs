/*
 * Lists every file share of the storage account and shows them under the account node.
 * BackgroundLoading creates the file client from the account, keeps it in FileClient, and gathers
 * ShareViewModel entries into a private list. UIRefresh then rebuilds the bound Shares collection
 * from that list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.File;

namespace AzureStorageManager.ViewModels
{
    internal class FilesViewModel : StorageTypeViewModel
    {
        private ObservableCollection<ShareViewModel> _shares = new ObservableCollection<ShareViewModel>();

        private List<ShareViewModel> lstShares = new List<ShareViewModel>();

        public FilesViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage;
        }

        public override string Name
        {
            get { return "Files"; }
            set { base.Name = value; }
        }

        public CloudFileClient FileClient { get; set; }

        public ObservableCollection<ShareViewModel> Shares
        {
            get { return _shares; }
        }

        public override void BackgroundLoading()
        {
            // The list is cleared first so that repeated loads start from an empty list instead of
            // adding to the previous one.
            lstShares.Clear();

            var acc = GetCloudStorageAccount();
            var client = acc.CreateCloudFileClient();
            FileClient = client;
            FileContinuationToken continueToken = null;
            // With ShareListingDetails.Metadata, each share's metadata comes back in the same
            // listing call; the token is followed until every share is listed.
            do
            {
                var segmentedList = client.ListSharesSegmented(null, ShareListingDetails.Metadata,
                                                               GlobalConstants.SharesPerFetch, continueToken, null, null);
                foreach (var share in segmentedList.Results)
                {
                    lstShares.Add(new ShareViewModel(share));
                }
                continueToken = segmentedList.ContinuationToken;
            } while (continueToken != null);
        }

        public override void UIRefresh()
        {
            // Rebuilding through AddShare makes this node each share's Parent before the share
            // appears in Shares.
            Shares.Clear();
            lstShares.ForEach(s =>
                                  {
                                      AddShare(s);
                                  });
            FolderCount = Folders.Count;
        }

        public void AddShare(ShareViewModel vmShare)
        {
            vmShare.Parent = this;

            Shares.Add(vmShare);
        }
    }
}
