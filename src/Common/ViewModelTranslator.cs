/*
 * Builds a StorageAccountViewModel from a StorageAccount model by copying Https, IsAzureChina,
 * StorageKey and StorageName, the inverse of ModelTranslator.GetStorageAccount.
 */
using AzureStorageManager.ViewModels;
using AzureStorageManager.Models;

namespace AzureStorageManager.Common
{
    class ViewModelTranslator
    {
        /// <summary>
        /// A null sa throws NullReferenceException.
        /// </summary>
        public static StorageAccountViewModel GetStorageAccount(StorageAccount sa)
        {
            return new StorageAccountViewModel()
            {
                Https = sa.Https,
                IsAzureChina = sa.IsAzureChina,
                StorageKey = sa.StorageKey,
                StorageName = sa.StorageName
            };
        }
    }
}
