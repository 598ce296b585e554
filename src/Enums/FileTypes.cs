/*
 * Distinguishes the three Azure blob kinds from a file on local disk.
 */
namespace AzureStorageManager.Enums
{
    enum FileTypes
    {
        BlockBlob,
        PageBlob,
        AppendBlob,
        LocalFile
    }
}
