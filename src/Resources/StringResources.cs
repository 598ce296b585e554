/*
 * Texts with a {0} placeholder need a name filled in, as the two-argument
 * MessageBoxHelper.DeleteConfirmed does with string.Format. The others contain no placeholder and
 * can be shown as they stand.
 */
namespace AzureStorageManager.Resources
{
    /// <summary>
    /// Texts of the confirmation and error messages the windows show.
    /// </summary>
    static class StringResources
    {
        public const string MessageConfirmDeleteFile = "Are you sure you want to delete the selected files?";
        public const string MessageConfirmDeleteEntities = "Are you sure you want to delete the selected entities?";
        public const string MessageConfirmDeleteAllEntities = "Are you sure you want to delete all entities that match the query?";
        public const string MessageInvalidManagerXml = "The file is not a valid storage account list.";
        public const string MessageConfirmDeleteContainer = "Are you sure you want to delete container '{0}'?";
        public const string MessageConfirmDeleteShare = "Are you sure you want to delete file share '{0}'?";
        public const string MessageConfirmDeleteQueue = "Are you sure you want to delete queue '{0}'?";
        public const string MessageConfirmDeleteTable = "Are you sure you want to delete table '{0}'?";
        /// <summary>
        /// Speaks only of blobs, while the next text covers a directory's whole content.
        /// </summary>
        public const string MessageConfirmDeleteSubDirectory = "Are you sure you want to delete directory '{0}' and all blobs in it?";
        public const string MessageConfirmDeleteDirectory = "Are you sure you want to delete directory '{0}' and all its content?";
        /// <summary>
        /// Unlike the delete texts, this one says only the list entry goes away.
        /// </summary>
        public const string MessageConfirmRemoveStorage = "Are you sure you want to remove storage account '{0}' from the list? Nothing is deleted in the storage.";
    }
}
