/*
 * Row of a table shown in the view: four auto-properties for an entity's ETag, partition key, row
 * key and timestamp, raising no change notification.
 */
using GalaSoft.MvvmLight;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Windows;

namespace AzureStorageManager.ViewModels.Tables
{
    class TableItemViewModel : ViewModelBase
    {
        #region Properties
        public new string ETag { get; set; }
        public new string PartitionKey { get; set; }
        public new string RowKey { get; set; }
        public new DateTimeOffset Timestamp { get; set; }
        #endregion
    }
}
