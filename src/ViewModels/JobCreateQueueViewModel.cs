/*
 * A background job that creates a storage queue and adds it to the Queues folder. RunJob gets a
 * queue reference from the folder's queue client and creates the queue if it is missing. It then
 * hands a new queue view to the UI dispatcher to be added.
 */
namespace AzureStorageManager.ViewModels
{
    class JobCreateQueueViewModel : JobViewModel
    {
        #region Overrides
        // Summary:
        //     Friendly name of the job
        public override string Name => string.Format("Create Queue '{0}'", QueueName);
        #endregion
        #region Fields
        public string QueueName { get; set; }
        public QueuesViewModel Queues { get; set; }
        #endregion
        #region Overrides
        // Summary:
        //     Runs a job
        protected override void RunJob()
        {
            // Queues.QueueClient must be set before the job runs.
            var q = Queues.QueueClient.GetQueueReference(QueueName);
            // If the queue already exists, nothing is created, but a folder is still added below.
            q.CreateIfNotExists();
            var vmQueue = new QueueViewModel
            {
                Queue = q,
                Name = QueueName,
                Parent = Queues
            };
            // InvokeAsync queues the add on the UI dispatcher and does not wait for it, so RunJob
            // can return before the folder appears.
            DispatcherHelper.UIDispatcher.InvokeAsync(() => Queues.AddFolder(vmQueue));
        }
        #endregion
    }
}
