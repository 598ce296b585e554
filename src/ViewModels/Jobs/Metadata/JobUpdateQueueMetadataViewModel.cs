namespace AzureStorageManager.ViewModels.Jobs.Metadata
{
    /// <summary>
    /// Job that writes the inherited Metadata dictionary to one queue.
    /// </summary>
    class JobUpdateQueueMetadataViewModel : JobUpdateMetadataViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateQueueMetadata, Queue.Name);
            }
        }
        public QueueViewModel Queue { get; set; }

        protected override void RunJob()
        {
            Queue.UpdateMetadata(Metadata);
        }
    }
}
