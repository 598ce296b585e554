/*
 * Row data for one entity property: its name, the property object and its EDM type, held in plain
 * auto-properties that raise no change notification.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels
{
    internal class TableEntityPropertyViewModel : ViewModelBase
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public EdmType Type { get; set; }
    }
}
