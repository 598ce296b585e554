/*
 * A job that holds a container view model, a requested Count and a BlobsCreated tally. Its name is
 * the base job name, and RunJob returns at once when Count is zero or negative.
 */
namespace AzureStorageManager.ViewModels.Jobs
{
    class JobCreateBlobsViewModel : JobViewModel
    {
        //
        // Summary:
        //     Gets the job name.
        public override string Name
        {
            get
            {
                return base.Name;
            }
        }

        public ContainerViewModel Container { get; set; }

        public int Count { get; set; }

        public int BlobsCreated { get; set; }

        protected override void RunJob()
        {
            if(Count <= 0) { return; }

            var container = Container.Container;
        }
    }
}
