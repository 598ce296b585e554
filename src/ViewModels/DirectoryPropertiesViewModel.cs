/*
 * Fetches a share directory's attributes from the service and loads its properties and metadata
 * for display. Metadata editing is not offered for directories: UpdateMetadata always throws
 * NotSupportedException.
 */
using AzureStorageManager.ViewModels.Files;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.Threading.Tasks;

namespace AzureStorageManager.ViewModels
{
    class DirectoryPropertiesViewModel : PropertiesViewModel
    {
        public FileDirectoryViewModel Directory { get; set; }

        public DirectoryPropertiesViewModel(FileDirectoryViewModel vmDirectory)
        {
            this.Directory = vmDirectory;
        }

        public override void BackgroundLoading()
        {
            var cloudDirectory = this.Directory.Directory;
            // Properties and Metadata are read only after this fetch refreshes them.
            cloudDirectory.FetchAttributes();

            this.ListProperties(cloudDirectory.Properties);
            this.ListMetadata(cloudDirectory.Metadata);
        }

        public override Task UpdateMetadata()
        {
            throw new NotSupportedException();
        }
    }
}
