
/*
 * Adds item-count progress to a job. Both counts raise change notification only when the value
 * actually differs, so bindings update once per real change. MultiplyThreadJobViewModel raises
 * TotalItemCount for each queued item and CompletedItemCount for each processed one.
 */
namespace AzureStorageManager.ViewModels
{
    abstract class BatchJobViewModel : JobViewModel
    {
        private long totalItemCount;
        private long completedItemCount;

        public long TotalItemCount
        {
            get { return this.totalItemCount; }
            set
            {
                if (this.totalItemCount == value) return;
                this.totalItemCount = value;
                this.RaisePropertyChanged("TotalItemCount");
            }
        }

        public long CompletedItemCount
        {
            get { return this.completedItemCount; }
            set
            {
                if (this.completedItemCount == value) return;
                this.completedItemCount = value;
                this.RaisePropertyChanged("CompletedItemCount");
            }
        }
    }
}
