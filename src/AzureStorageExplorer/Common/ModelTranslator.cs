/*
 * Copies a storage account's name, key, HTTPS flag and China-cloud flag between the model and its
 * view model, one direction per class. Each call builds a new object and shares nothing with the
 * source; a null argument throws NullReferenceException on the first property read.
 */
using AzureStorageManager.Models;

namespace AzureStorageExplorer.Common
{
    class ModelTranslator
    {
        public static StorageAccount GetStorageAccount(AzureStorageManager.ViewModels.StorageAccountViewModel vmSA)
        {
            return new StorageAccount()
            {
                StorageName = vmSA.StorageName,
                StorageKey = vmSA.StorageKey,
                Https = vmSA.Https,
                IsAzureChina = vmSA.IsAzureChina
            };
        }
    }

    class ViewModelTranslator
    {
        public static AzureStorageManager.ViewModels.StorageAccountViewModel GetStorageAccount(StorageAccount sa)
        {
            return new AzureStorageManager.ViewModels.StorageAccountViewModel()
            {
                StorageName = sa.StorageName,
                StorageKey = sa.StorageKey,
                Https = sa.Https,
                IsAzureChina = sa.IsAzureChina
            };
        }
    }
}
