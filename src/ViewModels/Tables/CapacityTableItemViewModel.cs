/*
 * Holds one capacity sample: bytes used, container and object counts, and its time.
 */
using System;

namespace AzureStorageManager.ViewModels.Tables
{
    class CapacityTableItemViewModel : ViewModelBase
    {
        public long Capacity { get; set; }
        public long ContainerCount { get; set; }
        public long ObjectCount { get; set; }
        public DateTimeOffset Time { get; set; }
    }
}
