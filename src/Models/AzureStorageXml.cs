/*
 * Holds a version string and a list of storage accounts, each with a name, a key, and flags for
 * HTTPS and the China cloud.
 */
using System;
using System.Collections.Generic;

namespace AzureStorageManager.Models
{
    public class AzureStorageXml
    {
        public string Version { get; set; }
        public List<StorageAccount> StorageAccounts { get; set; }
    }

    public class StorageAccount
    {
        public string StorageName { get; set; }
        public string StorageKey { get; set; }
        public bool Https { get; set; }
        public bool IsAzureChina { get; set; }
    }
}
