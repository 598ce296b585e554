
/*
 * Holds a blob's size and billable size, with change notification for bindings.
 */
namespace AzureStorageManager.ViewModels
{
    internal abstract class BlobItemViewModel : ItemViewModel
    {
        /// <summary>
        /// Both sizes start at long.MinValue, so a size that was never set can be told apart from a
        /// real zero-byte blob.
        /// </summary>
        private long size = long.MinValue;
        private long billableSize = long.MinValue;

        public virtual long Size
        {
            get { return this.size; }
            set
            {
                if (this.size == value) return;
                this.size = value;
                this.RaisePropertyChanged("Size");
            }
        }

        public virtual long BillableSize
        {
            get { return this.billableSize; }
            set
            {
                if (this.billableSize == value) return;
                this.billableSize = value;
                this.RaisePropertyChanged("BillableSize");
            }
        }
    }
}
