/*
 * Loads the account's queues for the tree. BackgroundLoading creates the queue client and reads
 * one listing segment, with metadata, into a private list. UIRefresh then replaces Folders with
 * those entries and updates FolderCount.
 */
using System.Collections.Generic;
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.Queue.Protocol;

namespace AzureStorageManager.ViewModels
{
    internal class QueuesViewModel : StorageTypeViewModel
    {
        private List<QueueViewModel> lstQueues = new List<QueueViewModel>();

        public QueuesViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage;
        }

        public override string Name
        {
            get { return "Queues"; }
            set { base.Name = value; }
        }

        public CloudQueueClient QueueClient { get; set; }

        public override void BackgroundLoading()
        {
            lstQueues.Clear();

            var acc = GetCloudStorageAccount();
            var client = acc.CreateCloudQueueClient();
            QueueClient = client;
            QueueContinuationToken continueToken = null;
            // A single request starting from a null token is made, so at most QueuesPerFetch
            // queues are loaded.
            var segmentedList = client.ListQueuesSegmented(null, QueueListingDetails.Metadata,
                                                           GlobalConstants.QueuesPerFetch, continueToken, null, null);
            foreach (var queue in segmentedList.Results)
            {
                lstQueues.Add(new QueueViewModel { Name = queue.Name, Queue = queue, Parent = this });
            }
        }

        public override void UIRefresh()
        {
            Folders.Clear();
            // AddFolder sets each queue's Parent to this node and skips any entry already in
            // Folders.
            lstQueues.ForEach(q =>
            {
                AddFolder(q);
            });
            FolderCount = Folders.Count;
        }
    }
}
