/*
 * Describes a queryable table property by name, and gives the type used to read its value.
 */
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels.QueryBuilder
{
    class PropertyViewModel
    {
        public EdmType PropertyType { get; set; }

        #region PropertyViewModel
        public string Name { get; set; }
        #endregion
    }
}
