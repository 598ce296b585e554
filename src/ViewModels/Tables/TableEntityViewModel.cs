/*
 * Wraps one DynamicTableEntity for display. The key, ETag and timestamp getters read straight from
 * Entity, so Entity must not be null when they are bound. Fields starts empty; nothing here fills
 * it from the entity's properties.
 */
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels.Tables
{
    class TableEntityViewModel : ViewModelBase
    {
        ObservableCollection<TableFieldViewModel> collectionFields = new ObservableCollection<TableFieldViewModel>();

        public string ETag { get { return Entity.ETag; } }
        public string PartitionKey { get { return Entity.PartitionKey; } }
        public string RowKey { get { return Entity.RowKey; } }
        public DateTimeOffset Timestamp { get { return Entity.Timestamp; } }
        public DynamicTableEntity Entity { get; set; }

        public ObservableCollection<TableFieldViewModel> Fields
        {
            get { return collectionFields; }
        }
        public TableEntityViewModel(DynamicTableEntity entity)
        {
            Entity = entity;
        }
    }
}
