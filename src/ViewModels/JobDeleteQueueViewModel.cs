/*
 * Deletes a queue on the service as a background job, then removes its view model from the parent
 * Queues list on the UI thread.
 */
using Microsoft.WindowsAzure.Storage;
using System;

namespace AzureStorageManager.ViewModels {
    internal class JobDeleteQueueViewModel : JobViewModel {
        public override string Name {
            get {
                return String.Format("Delete Queue '{0}'", Queue.Name);
            }
        }
        public QueuesViewModel Queues { get; set; }
        public QueueViewModel Queue { get; set; }

        protected override void RunJob() {
            Queue.Queue.DeleteIfExists();

            // The removal is queued to the UI dispatcher without waiting, after the delete call
            // has returned.
            DispatcherHelper.UIDispatcher.InvokeAsync(() => {
                Queues.RemoveFolder(Queue);
            });
        }
    }
}
