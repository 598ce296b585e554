/*
 * Builds one row view model for each property of a table entity, in the constructor only;
 * assigning Entity afterwards does not rebuild Properties.
 */
using System.Collections.ObjectModel;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels
{
    internal class TableEntityPropertiesViewModel : AsyncLoadViewModel
    {
        private ObservableCollection<TableEntityPropertyViewModel> collectionProperties
            = new ObservableCollection<TableEntityPropertyViewModel>();

        public TableEntityPropertiesViewModel(DynamicTableEntity tEntity)
        {
            Entity = tEntity;
            ListEntityProperty();
        }

        public DynamicTableEntity Entity { get; set; }

        public ObservableCollection<TableEntityPropertyViewModel> Properties
        {
            get { return collectionProperties; }
        }

        private void ListEntityProperty()
        {
            foreach (var element in Entity.Properties)
            {
                // Value keeps the EntityProperty object itself, not its unwrapped value. Rows
                // follow the order in which the Properties dictionary enumerates, and a null
                // EntityProperty would throw when its PropertyType is read.
                collectionProperties.Add(new TableEntityPropertyViewModel
                {
                    Key = element.Key,
                    Value = element.Value,
                    Type = element.Value.PropertyType
                });
            }
        }
    }
}
