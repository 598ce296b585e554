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
            get { return string.Format("Delete Queue Message"); }
        }

        public ViewModels.Queues.QueueMessageViewModel QueueMessage { get; set; }

        public QueueViewModel Queue { get; set; }

        protected override void RunJob()
        {
            // The visibility is updated first, which also refreshes the pop receipt that the
            // delete below uses.
            Queue.Queue.UpdateMessage(QueueMessage.QueueMessage,
                    TimeSpan.FromMinutes(7),
                    Microsoft.WindowsAzure.Storage.Queue.MessageUpdateFields.Visibility);

            Queue.Queue.DeleteMessage(QueueMessage.Id, QueueMessage.PopReceipt);

            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                // The message list is changed on the UI thread. The result of the removal is
                // ignored.
                Queue.Messages.Remove(QueueMessage);
            });
        }
    }
}
