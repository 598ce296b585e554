/*
 * Describes one blob snapshot: its parent file view model, its snapshot timestamp, and an optional
 * user-given name and description. The constructor picks the blob kind with type tests and reads
 * the name, time and metadata from whichever kind matches. The two user fields are filled only
 * when the metadata holds the keys defined in SnapshotMetadata.
 */
using AzureStorageManager.Constants;
using System;
using System.Collections.Generic;
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels.Blobs
{
    class SnapshotViewModel : ItemViewModel<CloudFileViewModel>
    {
        public SnapshotViewModel(CloudFileViewModel vmBlob) : base()
        {
            // Parent links the snapshot back to the file it was taken from; the other constructors
            // chain here or leave it unset.
            Parent = vmBlob;
        }

        public SnapshotViewModel() : base()
        {
        }

        public SnapshotViewModel(CloudFileViewModel vmBlob, SDKBlob.IListBlobItem snapshot) : this(vmBlob)
        {
            IDictionary<string, string> metadata = null;

            // Each branch casts the nullable SnapshotTime, so the item must be an actual snapshot;
            // a null SnapshotTime makes the cast throw InvalidOperationException.
            if (snapshot is SDKBlob.CloudPageBlob)
            {
                SDKBlob.CloudPageBlob pageBlob = snapshot as SDKBlob.CloudPageBlob;
                SnapshotTime = (DateTimeOffset)pageBlob.SnapshotTime;
                Name = pageBlob.Name;
                metadata = pageBlob.Metadata;
            }
            else if (snapshot is SDKBlob.CloudBlockBlob)
            {
                SDKBlob.CloudBlockBlob blockBlob = snapshot as SDKBlob.CloudBlockBlob;
                SnapshotTime = (DateTimeOffset)blockBlob.SnapshotTime;
                Name = blockBlob.Name;
                metadata = blockBlob.Metadata;
            }
            else if (snapshot is SDKBlob.CloudAppendBlob)
            {
                SDKBlob.CloudAppendBlob appendBlob = snapshot as SDKBlob.CloudAppendBlob;
                SnapshotTime = (DateTimeOffset)appendBlob.SnapshotTime;
                Name = appendBlob.Name;
                metadata = appendBlob.Metadata;
            }


            // Metadata stays null when the item is none of the three blob kinds; then only Parent
            // is set.
            if (metadata != null)
            {
                if (metadata.ContainsKey(SnapshotMetadata.Name))
                {
                    SnapshotName = metadata[SnapshotMetadata.Name];
                }
                if (metadata.ContainsKey(SnapshotMetadata.Description))
                {
                    SnapshotDescription = metadata[SnapshotMetadata.Description];
                }
            }
        }




        /// <summary>
        /// Both stay null when the corresponding metadata key is absent.
        /// </summary>
        public string SnapshotName { get; set; }
        public string SnapshotDescription { get; set; }

        public DateTimeOffset SnapshotTime { get; set; }
    }
}
