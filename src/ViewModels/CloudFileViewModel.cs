/*
 * Common base for file views backed by a blob. Derived classes expose the blob's properties,
 * metadata, full name and container through abstract members. They also do the SAS, metadata and
 * attribute calls. The base adds settable copies of the blob's header and state values for
 * binding. It creates property and snapshot child views lazily, once each, handing them this
 * instance. It also provides a helper that turns a snapshot name and description into the metadata
 * for a new snapshot.
 */
namespace AzureStorageManager.ViewModels
{
    using System;
    using System.Collections.Generic;

    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Blob;

    using Constants;
    using Interfaces;
    using ViewModels.Blobs;

    abstract class CloudFileViewModel : FileViewModel
    {
        #region Common Properties
        public abstract BlobProperties Properties { get; }
        public abstract IDictionary<string, string> Metadata { get; }
        public abstract string FullName { get; }
        public abstract CloudBlobContainer Container { get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each derived class returns the blob's URI combined with a SAS built from these
        /// arguments.
        /// </summary>
        public abstract string GetUriWithSASToken(SharedAccessBlobPolicy policy,
                                                  SharedAccessBlobHeaders headers,
                                                  string groupPolicyIdentifier,
                                                  SharedAccessProtocol? protocols,
                                                  IPAddressOrRange ipAddressOrRange);

        /// <summary>
        /// Implemented by each derived class to write the given metadata to the blob.
        /// </summary>
        public abstract void UpdateMetadata(Dictionary<string, string> metadata);

        /// <summary>
        /// Snapshot time of the blob this view stands for. It is a plain settable value.
        /// </summary>
        public DateTimeOffset? SnapshotTime {get;set;}
        #region Fetch Attributes
        /// <summary>
        /// Implemented by each derived class to fetch the blob's attributes from the service.
        /// </summary>
        public abstract void FetchAttributes();


        /// <summary>
        /// Created on first read of BlobProperties and reused after that.
        /// </summary>
        private BlobPropertiesViewModel blobProperties;
        public BlobPropertiesViewModel BlobProperties
        {
            get
            {
                if (blobProperties == null)
                {
                    blobProperties = new BlobPropertiesViewModel(this);
                }

                return blobProperties;
            }
        }

        /// <summary>
        /// The content headers are public read-write, so they can be edited.
        /// </summary>
        public string CacheControl { get; set; }
        public string ContentDisposition { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string ContentMD5 { get; set; }
        public string ContentType { get; set; }
        /// <summary>
        /// The remaining values can only be set inside the assembly and describe the blob's state.
        /// </summary>
        public string ETag { get; internal set; }
        public DateTimeOffset? LastModified { get; internal set; }
        public LeaseDuration LeaseDuration { get; internal set; }
        public LeaseState LeaseState { get; internal set; }
        public LeaseStatus LeaseStatus { get; internal set; }
        public long Length { get; internal set; }
        public long? PageBlobSequenceNumber { get; internal set; }
        #endregion

        #region Snapshots
        /// <summary>
        /// Created on first read of Snapshots, then shared by every later read.
        /// </summary>
        SnapshotsViewModel vmSnapshots;
        public SnapshotsViewModel Snapshots
        {
            get
            {
                if (vmSnapshots == null)
                {
                    vmSnapshots = new SnapshotsViewModel(this);
                }
                return vmSnapshots;
            }
        }
        #endregion
        #region Snapshot Metadata
        /// <summary>
        /// Returns null when both inputs are null, empty or whitespace. Otherwise it returns a
        /// dictionary holding only the non-blank values, under the SnapshotMetadata keys. Example:
        /// a name of "v1" with a description of "  " gives one entry, Name → "v1".
        /// </summary>
        protected Dictionary<string, string> GetSnapshotMetadata(string name, string description)
        {
            Dictionary<string, string> snapShotMetadata = null;
            if (!string.IsNullOrWhiteSpace(name) || !string.IsNullOrWhiteSpace(description))
            {
                snapShotMetadata = new Dictionary<string, string>();

                if (!string.IsNullOrWhiteSpace(name))
                {
                    snapShotMetadata.Add(SnapshotMetadata.Name, name);
                }

                if (!string.IsNullOrWhiteSpace(description))
                {
                    snapShotMetadata.Add(SnapshotMetadata.Description, description);
                }
            }
            return snapShotMetadata;
        }
        #endregion

        #endregion
    }
}
