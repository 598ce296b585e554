/*
 * Azure table system property names, and 100, the most operations one table batch allows.
 */
namespace AzureStorageManager.Constants
{
    class TableConstants
    {
        public const string PartitionKey = "PartitionKey";
        public const string RowKey = "RowKey";
        public const string Timestamp = "Timestamp";

        public const int BatchOperationCount = 100;
    }
}
