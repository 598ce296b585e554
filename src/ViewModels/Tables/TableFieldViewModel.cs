/*
 * Holds one entity property as a name and its value as text.
 */
namespace AzureStorageManager.ViewModels.Tables
{
    class TableFieldViewModel : ViewModelBase
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
