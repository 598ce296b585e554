/*
 * Holds a display label for a value choice in the query builder.
 */
namespace AzureStorageManager.ViewModels.QueryBuilder
{
    class ValueViewModel
    {
        public string DisplayName { get; set; }
    }
}
