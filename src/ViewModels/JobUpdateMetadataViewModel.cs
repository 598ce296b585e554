/*
 * Base for jobs that carry a set of metadata key/value pairs to apply.
 */
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    abstract class JobUpdateMetadataViewModel : JobViewModel
    {
        public Dictionary<string, string> Metadata { get; set; }
    }
}
