/*
 * Applies the Metadata dictionary to the blob by handing it to the view model's UpdateMetadata.
 * The job name comes from a JobMessages format string filled with the blob's name.
 */
using AzureStorageManager.Resources;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUpdateBlobMetadataViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format(JobMessages.JobNameUpdateBlobMetadata, Blob.Name); }
        }

        public CloudFileViewModel Blob
        {
            get;
            set;
        }

        public Dictionary<string, string> Metadata
        {
            get;
            set;
        }

        protected override void RunJob()
        {
            Blob.UpdateMetadata(this.Metadata);
        }
    }
}
