/*
 * Declares a one-member internal enum whose only value is BackupTable.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.Utilities;

namespace AzureStorageManager.ViewModels
{
    internal enum IETypes
    {
        BackupTable
    }
}
