/*
 * Job that replaces a share file's metadata with the base class's Metadata dictionary by handing
 * it to the file view model. Its Name puts the file's name into a resource string.
 */
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDKFile = Microsoft.WindowsAzure.Storage.File;
using SDS = Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels.Jobs.Metadata
{
    class JobUpdateFileMetadataViewModel : JobUpdateMetadataViewModel
    {
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameUpdateFileMetadata, File.Name);
            }
        }
        /// <summary>
        /// Must be set before Name or RunJob is used; both dereference it.
        /// </summary>
        public Files.ShareFileViewModel File { get; set; }

        protected override void RunJob()
        {

            File.UpdateMetadata(Metadata);
        }
    }
}
