/*
 * Adds one message to a queue as a job, then appends a view model that wraps the same message
 * object to the queue's Messages list on the UI thread.
 */
using System;
using AzureStorageManager.ViewModels.Queues;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;

namespace AzureStorageManager.ViewModels {
    internal class JobNewQueueMessageViewModel : JobViewModel {
        public override string Name {
            get {
                return String.Format("New Queue Message '{0}'", Message);
            }
        }
        public string Message { get; set; }
        public byte[] Bytes { get; set; } // we may accept bytes[] or string as message
        public QueueViewModel Queue { get; set; }

        protected override void RunJob() {
            CloudQueueMessage newMessage = null;

            // Bytes wins when set: Message then only feeds the job's Name and not the content.
            // With both null, the string constructor gets null.
            if (Bytes != null) {
                newMessage = new CloudQueueMessage(Bytes);
            } else {
                newMessage = new CloudQueueMessage(Message);
            }

            Queue.Queue.AddMessage(newMessage);

            QueueMessageViewModel newViewModel
                = new QueueMessageViewModel {
                    QueueMessage = newMessage
                };

            // The append is queued to the UI dispatcher without waiting, and only after AddMessage
            // has returned.
            DispatcherHelper.UIDispatcher.InvokeAsync(() => {
                Queue.Messages.Add(newViewModel);
            });
        }
    }
}
