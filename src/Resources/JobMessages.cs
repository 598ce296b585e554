/*
 * These are composite format strings that the jobs' Name properties pass to string.Format. The
 * queue metadata job, for example, fills {0} with Queue.Name. Where a text has two placeholders,
 * {0} is the source or item and {1} is the target.
 */
namespace AzureStorageManager.Resources
{
    /// <summary>
    /// Name formats of the jobs shown in the job list.
    /// </summary>
    static class JobMessages
    {
        public const string JobNameCopyContainer = "Copy Container '{0}' to '{1}'";
        /// <summary>
        /// Gives the same text as the directory-to-container name below, so a blob directory copy
        /// and a share directory copy to a container look alike in the job list.
        /// </summary>
        public const string JobNameCopyBlobDirectoryToContainer = "Copy Directory '{0}' to Container '{1}'";
        public const string JobNameCopyBlobDirectoryToShare = "Copy Directory '{0}' to Share '{1}'";
        /// <summary>
        /// Names neither the source kind nor the target kind, so the text reads the same whatever
        /// two items fill it.
        /// </summary>
        public const string JobNameCopyContainerToShare = "Copy '{0}' to '{1}'";
        public const string JobNameCopyFileDirectoryToFileDirectory = "Copy Directory '{0}' to Directory '{1}'";
        public const string JobNameCopyFileDirectoryToContainer = "Copy Directory '{0}' to Container '{1}'";
        /// <summary>
        /// Here {0} is the new directory and {1} is where it is created.
        /// </summary>
        public const string JobNameCreateDirectory = "Create Directory '{0}' in '{1}'";
        public const string JobNameDeleteBlobDirectory = "Delete Directory '{0}'";
        public const string JobNameDownloadBlobDirectory = "Download Directory '{0}'";
        /// <summary>
        /// The count is argument {1} but appears before the table name {0}, so callers pass the
        /// table first. A table T and 3 give "Delete 3 Entities From Table 'T'".
        /// </summary>
        public const string JobNameDeleteTableEntities = "Delete {1} Entities From Table '{0}'";
        public const string JobNameUpdateBlobMetadata = "Update Metadata of Blob '{0}'";
        public const string JobNameUpdateContainerMetadata = "Update Metadata of Container '{0}'";
        public const string JobNameUpdateFileMetadata = "Update Metadata of File '{0}'";
        public const string JobNameUpdateShareMetadata = "Update Metadata of Share '{0}'";
        public const string JobNameUpdateQueueMetadata = "Update Metadata of Queue '{0}'";
        public const string JobNameUpdateContainerPermissions = "Update Permissions of Container '{0}'";
        public const string JobNameUpdateQueuePermissions = "Update Permissions of Queue '{0}'";
        public const string JobNameUpdateSharePermissions = "Update Permissions of Share '{0}'";
        public const string JobNameUpdateTablePermissions = "Update Permissions of Table '{0}'";
        public const string JobNameCreateSnapshot = "Create Snapshot of Blob '{0}'";
        public const string JobNameDeleteSnapshot = "Delete Snapshot '{0}'";
        public const string JobNameRestoreSnapshot = "Restore Snapshot '{0}'";
    }
}
