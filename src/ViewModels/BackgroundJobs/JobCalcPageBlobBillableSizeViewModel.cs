/*
 * Fills in the billable size of a single page blob and does nothing when the selected blob is not
 * a page blob. StartJob clears BlobProperties.CanCalcBillableSize before calling the base class,
 * and EndJob sets it again.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels.BackgroundJobs
{
    class JobCalcPageBlobBillableSizeViewModel : BackgroundJobViewModel
    {
        public BlobPropertiesViewModel BlobProperties { get; set; }

        protected override void RunJob()
        {

            PageBlobViewModel pageBlobViewModel = BlobProperties.Blob as PageBlobViewModel;
            if (pageBlobViewModel == null)
            {
                return;
            }

            BlobProperties.BillableSize = pageBlobViewModel.PageBlob.GetBillableSize();
        }

        protected override void StartJob()
        {
            BlobProperties.CanCalcBillableSize = false;
            base.StartJob();
        }

        protected override void EndJob()
        {
            BlobProperties.CanCalcBillableSize = true;
            base.EndJob();
        }
    }
}
