/*
 * Builds a new StorageAccountViewModel that carries only the Https, IsAzureChina, StorageKey and
 * StorageName values of the source.
 */
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.Common
{
    public static class CloneExtension
    {
        /// <summary>
        /// Called on a null vmSA, this throws NullReferenceException at the first property read.
        /// </summary>
        public static StorageAccountViewModel Clone(this StorageAccountViewModel vmSA)
        {
            return new StorageAccountViewModel()
            {
                Https = vmSA.Https,
                IsAzureChina = vmSA.IsAzureChina,
                StorageKey = vmSA.StorageKey,
                StorageName = vmSA.StorageName
            };
        }
    }
}
