/*
 * Wraps a storage-library block blob for display. The constructor copies the blob's name, snapshot
 * time and cached properties into the base view model's fields. FullName, Container, Properties
 * and Metadata instead read straight through to the wrapped CloudBlockBlob. The metadata, SAS and
 * attribute methods forward to that blob, so BlockBlob must be set before any of them are used.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.ViewModels
{
    internal class BlockBlobViewModel : CloudFileViewModel
    {
        public BlockBlobViewModel()
        {
            Type = BlobType.BlockBlob;
        }

        /// <summary>
        /// The values are copied once from whatever the blob object already holds. Nothing is
        /// fetched from the service here, and later changes to the blob object do not reach these
        /// copied fields.
        /// </summary>
        public BlockBlobViewModel(CloudBlockBlob blockBlob)
            : this()
        {
            BlockBlob = blockBlob;
            Name = blockBlob.GetActualName();
            var props = blockBlob.Properties;

            SnapshotTime = blockBlob.SnapshotTime;
            Size = props.Length;
            CacheControl = props.CacheControl;
            ContentDisposition = props.ContentDisposition;
            ContentEncoding = props.ContentEncoding;
            ContentLanguage = props.ContentLanguage;
            ContentMD5 = props.ContentMD5;
            ContentType = props.ContentType;
            ETag = props.ETag;
            LastModified = props.LastModified;
            LeaseDuration = props.LeaseDuration;
            LeaseState = props.LeaseState;
            LeaseStatus = props.LeaseStatus;
            PageBlobSequenceNumber = props.PageBlobSequenceNumber;
        }

        public CloudBlockBlob BlockBlob { get; set; }

        public override string FullName
        {
            get { return BlockBlob.Name; }
        }

        public override long Size
        {
            get
            {
                // Int64.MinValue marks a size that was never set. Only in that case is the length
                // read from the blob's cached properties, stored in the base, and returned from
                // then on.
                if (base.Size == Int64.MinValue)
                {
                    base.Size = BlockBlob.Properties.Length;
                }
                return base.Size;
            }
            set { base.Size = value; }
        }

        public override long BillableSize
        {
            get { return base.BillableSize; }
            set { base.BillableSize = value; }
        }

        public override CloudBlobContainer Container
        {
            get { return BlockBlob.Container; }
        }

        public override BlobProperties Properties
        {
            get { return BlockBlob.Properties; }
        }

        public override IDictionary<string, string> Metadata
        {
            get { return BlockBlob.Metadata; }
        }

        public override string GetUriWithSASToken(SharedAccessBlobPolicy policy,
                                                   SharedAccessBlobHeaders headers, string groupPolicyIdentifier,
                                                   SharedAccessProtocol? protocols, IPAddressOrRange ipAddressOrRange)
        {
            // The signature string is concatenated directly onto the blob URI, so the result is
            // the blob address with the SAS query attached.
            return BlockBlob.Uri + BlockBlob.GetSharedAccessSignature(policy, headers, groupPolicyIdentifier, protocols, ipAddressOrRange);
        }

        public override void UpdateMetadata(Dictionary<string, string> metadata)
        {
            var metadataCollection = BlockBlob.Metadata;
            // Clearing before copying makes the call a full replacement. Keys missing from the
            // argument are dropped, and an empty dictionary removes all metadata once SetMetadata
            // writes it.
            metadataCollection.Clear();
            foreach (KeyValuePair<string, string> item in metadata)
            {
                metadataCollection.Add(item.Key, item.Value);
            }
            BlockBlob.SetMetadata();
        }

        public override void FetchAttributes()
        {
            // This refreshes the blob's Properties and Metadata, which the overrides above read
            // live. The fields copied in the constructor keep their earlier values.
            BlockBlob.FetchAttributes();
        }
    }
}
