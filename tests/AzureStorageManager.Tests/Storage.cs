using System;
using AzureStorageManager.ViewModels;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.Tests
{
    /// <summary>
    /// The local storage services the tests run against: Azurite for blobs, queues and tables,
    /// the file service in stubs/ for shares.
    /// </summary>
    static class Storage
    {
        public const string AccountName = "devstoreaccount1";
        public const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

        public static string ConnectionString(string key = AccountKey)
        {
            return "DefaultEndpointsProtocol=http;AccountName=" + AccountName + ";AccountKey=" + key
                + ";BlobEndpoint=http://127.0.0.1:10000/devstoreaccount1;QueueEndpoint=http://127.0.0.1:10001/devstoreaccount1"
                + ";TableEndpoint=http://127.0.0.1:10002/devstoreaccount1;FileEndpoint=http://127.0.0.1:10004/devstoreaccount1;";
        }

        public static CloudStorageAccount Account => CloudStorageAccount.Parse(ConnectionString());

        /// <summary>
        /// An account node as the Open Storage dialog adds it to the tree.
        /// </summary>
        public static StorageViewModel AddAccount()
        {
            var storage = new StorageViewModel
            {
                StorageAccount = new StorageAccountViewModel
                {
                    StorageName = AccountName,
                    StorageKey = AccountKey,
                    StorageConnectionString = ConnectionString()
                }
            };
            ViewModelLocator.Main.Folders.Add(storage);
            return storage;
        }

        public static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }
    }
}
