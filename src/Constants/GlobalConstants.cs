/*
 * Page sizes, in items, asked for per listing call for each storage object kind: 1000 for blobs
 * and files, 500 for the others.
 */
namespace AzureStorageManager.Constants
{
    static class GlobalConstants
    {
        public static int ContainersPerFetch = 500;

        public static int TablesPerFetch = 500;

        public static int QueuesPerFetch = 500;

        public static int SharesPerFetch = 500;

        public static int BlobsPerFetch = 1000;

        public static int FilesPerFetch = 1000;

        public static int MaxBlobsPerFetch = 5000;
    }
}
