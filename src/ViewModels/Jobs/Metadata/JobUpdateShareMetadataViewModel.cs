/*
 * Job that replaces a file share's metadata with the base class's Metadata dictionary by handing
 * it to the share view model. Its Name shows the share name.
 */
using SDK = Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels.Jobs.Metadata
{
    class JobUpdateShareMetadataViewModel : JobUpdateMetadataViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateShareMetadata, Share.Name);
            }
        }
        /// <summary>
        /// Must be set before Name or RunJob is used.
        /// </summary>
        public ShareViewModel Share { get; set; }

        protected override void RunJob()
        {
            Share.UpdateMetadata(Metadata);
        }
    }
}
