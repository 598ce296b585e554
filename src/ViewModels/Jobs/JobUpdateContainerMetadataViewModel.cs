/*
 * Hands the Metadata dictionary to the container view model's UpdateMetadata. Container must be
 * set before either RunJob or Name is used, because both read it.
 */
using AzureStorageManager.Resources;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobUpdateContainerMetadataViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format(JobMessages.JobNameUpdateContainerMetadata, Container.Name); }
        }

        public ContainerViewModel Container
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
            Container.UpdateMetadata(this.Metadata);
        }
    }
}
