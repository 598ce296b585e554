/*
 * Shows a storage queue's messages, message count, properties and metadata. BackgroundLoading
 * peeks a batch of messages into a private list and fetches the queue's attributes. Those
 * attributes supply both the approximate count and the metadata. UIRefresh then copies the
 * messages into the bound collection and refreshes the metadata view, so it belongs after a load.
 * The properties view is created lazily, and the metadata and SAS methods act on the CloudQueue
 * directly.
 */
namespace AzureStorageManager.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Queue;

    using ViewModels.Queues;

    class QueueViewModel : FolderWithMetadataViewModel
    {
        #region Fields
        /// <summary>
        /// Staging list filled by BackgroundLoading and copied into Messages by UIRefresh.
        /// </summary>
        List<QueueMessageViewModel> lstMessages = new List<QueueMessageViewModel>();
        #endregion
        #region Properties
        public CloudQueue Queue { get; set; }
        /// <summary>
        /// Read-only reference for binding; its contents are replaced on each UIRefresh.
        /// </summary>
        ObservableCollection<QueueMessageViewModel> collectionMessages = new ObservableCollection<QueueMessageViewModel>();
        public ObservableCollection<QueueMessageViewModel> Messages { get { return collectionMessages; } }
        #region Properties
        /// <summary>
        /// Created on the first read of Properties and reused after that.
        /// </summary>
        QueuePropertiesViewModel _properties;
        public QueuePropertiesViewModel Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new QueuePropertiesViewModel(this);
                }
                return _properties;
            }
        }
        #region MessageCount
        private int? messageCount;
        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public int? MessageCount
        {
            get { return messageCount; }
            set
            {
                if (messageCount == value) { return; }
                messageCount = value;
                RaisePropertyChanged(nameof(MessageCount));
            }
        }
        /// <summary>
        /// Like MessageCount, setting the same message again raises no notification.
        /// </summary>
        public QueueMessageViewModel SelectedMessage
        {
            get { return selectedMessage; }
            set
            {
                if (selectedMessage == value) { return; }
                selectedMessage = value;
                RaisePropertyChanged(nameof(SelectedMessage));
            }
        }
        QueueMessageViewModel selectedMessage;
        #endregion
        #endregion
        #endregion
        #region Overrides
        #region BackgroundLoading
        public override void BackgroundLoading()
        {
            // Cleared first so a reload replaces messages instead of adding to them.
            lstMessages.Clear();
            // Peeking reads messages without dequeuing them and returns at most
            // MaxNumberOfMessagesToPeek.
            var msgs = Queue.PeekMessages(CloudQueueMessage.MaxNumberOfMessagesToPeek);
            foreach (var cqm in msgs)
            {
                var qmvm = new QueueMessageViewModel
                {
                    QueueMessage = cqm
                };
                lstMessages.Add(qmvm);
            }
            // Attributes must be fetched before ApproximateMessageCount is read. The fetch also
            // refreshes Queue.Metadata, which AzureMetadata exposes. Example: a queue with 100
            // messages shows only the peeked batch but a MessageCount near 100.
            Queue.FetchAttributes();
            MessageCount = Queue.ApproximateMessageCount;
        }
        #endregion
        #region UIRefresh
        public override void UIRefresh()
        {
            Messages.Clear();
            lstMessages.ForEach(m => Messages.Add(m));
            // Reads the metadata fetched during the last load.
            RefreshMetadata();
        }
        #endregion
        #region AzureMetadata
        protected override IDictionary<string, string> AzureMetadata => Queue.Metadata;
        #endregion
        #endregion
        /// <summary>
        /// Replaces all queue metadata with dicMetadata and writes it in one SetMetadata call.
        /// </summary>
        public void UpdateMetadata(Dictionary<string, string> dicMetadata)
        {
            // Clearing first drops any key that is not in dicMetadata. An empty dictionary
            // therefore removes all metadata when the change is saved.
            Queue.Metadata.Clear();
            foreach (var item in dicMetadata)
            {
                Queue.Metadata.Add(item.Key, item.Value);
            }
            Queue.SetMetadata();
        }

        /// <summary>
        /// The SAS is appended to the primary URI only, so the link never points at a secondary
        /// endpoint.
        /// </summary>
        public string GetUriWithSASToken(SharedAccessQueuePolicy saqp, string groupPolicy, SharedAccessProtocol? protocol, IPAddressOrRange ip)
        {
            var sasToken = Queue.GetSharedAccessSignature(saqp, groupPolicy, protocol, ip);
            return Queue.StorageUri.PrimaryUri + sasToken;
        }
    }
}
