
/*
 * Base for batch jobs that copy a Source of one type to a Destination of another; running the job
 * simply calls the subclass's StartCopy.
 */
namespace AzureStorageManager.ViewModels
{
    abstract class BatchCopyJobViewModel<TSource, TDestination> : BatchJobViewModel
    {
        public BatchCopyJobViewModel()
        {
            this.IsSub = false;
        }

        public TSource Source { get; set; }

        public TDestination Destination { get; set; }

        public bool IsSub { get; set; }

        protected override void RunJob()
        {
            this.StartCopy();
        }

        protected abstract void StartCopy();
    }
}
