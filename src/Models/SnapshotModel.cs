/*
 * Plain data holder that pairs a name with a description.
 */
namespace AzureStorageManager.Models
{
    class SnapshotModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
