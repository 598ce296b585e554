/*
 * The key strings Name and Description, kept as constants for snapshot metadata.
 */
namespace AzureStorageManager.Constants
{
    class SnapshotMetadata
    {
        public const string Name = "Name";
        public const string Description = "Description";
    }
}
