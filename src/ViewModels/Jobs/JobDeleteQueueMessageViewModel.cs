using AzureStorageManager.Resources;
using System;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Deletes one queue message and removes it from the UI list.
    /// </summary>
    class JobDeleteQueueMessageViewModel : JobViewModel
    {
        public override string Name
        {
            get { return "Delete Queue Message"; }
        }

        public ViewModels.Queues.QueueMessageViewModel QueueMessage { get; set; }

        public QueueViewModel Queue { get; set; }

        protected override void RunJob()
        {
            // The shown messages are peeked and carry no pop receipt, so the visible messages are
            // received: the selected one is deleted with its receipt, the others are made
            // visible again at once.
            foreach (var message in Queue.Queue.GetMessages(Microsoft.WindowsAzure.Storage.Queue.CloudQueueMessage.MaxNumberOfMessagesToPeek, TimeSpan.FromMinutes(1)))
            {
                if (message.Id == QueueMessage.Id)
                    Queue.Queue.DeleteMessage(message);
                else
                    Queue.Queue.UpdateMessage(message, TimeSpan.Zero, Microsoft.WindowsAzure.Storage.Queue.MessageUpdateFields.Visibility);
            }

            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                // The message list is changed on the UI thread. The result of the removal is
                // ignored.
                Queue.Messages.Remove(QueueMessage);
            });
        }
    }
}
