/*
 * Exposes a queue message's fields for binding by reading each one straight from the wrapped
 * CloudQueueMessage. Nothing is copied, so the values follow the message object. QueueMessage must
 * be set before any of these getters is read, or they throw NullReferenceException.
 */
using Microsoft.WindowsAzure.Storage.Queue;
using System;

namespace AzureStorageManager.ViewModels.Queues
{
    class QueueMessageViewModel : ViewModelBase
    {
        public CloudQueueMessage QueueMessage { get; set; }

        public byte[] AsBytes { get { return QueueMessage.AsBytes; } }
        public string AsString { get { return QueueMessage.AsString; } }
        public int DequeueCount { get { return QueueMessage.DequeueCount; } }
        public DateTimeOffset? ExpirationTime { get { return QueueMessage.ExpirationTime; } }
        public string Id { get { return QueueMessage.Id; } }
        public DateTimeOffset? InsertionTime { get { return QueueMessage.InsertionTime; } }
        public DateTimeOffset? NextVisibleTime { get { return QueueMessage.NextVisibleTime; } }
        public string PopReceipt { get { return QueueMessage.PopReceipt; } }
    }
}
