/*
 * Turns a StorageAccountViewModel into a StorageAccount model by copying its four settings;
 * ViewModelTranslator does the reverse, so those fields round-trip.
 */
using AzureStorageManager.ViewModels;
using AzureStorageManager.Models;

namespace AzureStorageManager.Common
{
    class ModelTranslator
    {
        public static StorageAccount GetStorageAccount(StorageAccountViewModel vmSA)
        {
            return new StorageAccount()
            {
                Https = vmSA.Https,
                IsAzureChina = vmSA.IsAzureChina,
                StorageKey = vmSA.StorageKey,
                StorageName = vmSA.StorageName
            };
        }
    }
}
