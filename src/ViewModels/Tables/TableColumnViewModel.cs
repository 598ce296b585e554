/*
 * Holds the name of one table column for display.
 */
namespace AzureStorageManager.ViewModels.Tables
{
    class TableColumnViewModel : ViewModelBase
    {
        public string Name { get; set; }
    }
}
