/*
 * Wraps a storage SDK append blob for display and editing. The constructor copies the name,
 * snapshot time and the properties already cached on the SDK object into view model fields once.
 * The overridden members read the live SDK object on every call. After FetchAttributes, Properties
 * and Metadata therefore show server values while the copied fields keep their construction-time
 * values. Metadata updates replace the whole set and push it to the service in one call.
 */
using System;
using System.Collections.Generic;
using SDKBlob = Microsoft.WindowsAzure.Storage.Blob;
using SDS = Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels.Blobs
{
    class AppendBlobViewModel : CloudFileViewModel
    {

        public AppendBlobViewModel() : base()
        {
            // Set in the parameterless constructor so the SDK-based constructor, which chains to
            // it, inherits the blob type.
            Type = SDKBlob.BlobType.AppendBlob;
        }

        public AppendBlobViewModel(SDKBlob.CloudAppendBlob appendBlob) : this()
        {

            AppendBlob = appendBlob;
            // The display Name comes from GetActualName, while FullName below returns the SDK's
            // raw Name; listing and snapshot lookups use FullName.
            Name = appendBlob.GetActualName();
            SDKBlob.BlobProperties props = appendBlob.Properties;
            SnapshotTime = appendBlob.SnapshotTime;
            // Every value in this block is read from whatever the SDK object had cached when it
            // was created, such as from a listing. Nothing is fetched here.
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

        public SDKBlob.CloudAppendBlob AppendBlob { get; set; }

        public override string FullName
        {
            get
            {
                return AppendBlob.Name;
            }
        }
        public override SDKBlob.CloudBlobContainer Container
        {
            get
            {
                return AppendBlob.Container;
            }
        }
        public override SDKBlob.BlobProperties Properties
        {
            get
            {
                return AppendBlob.Properties;
            }
        }
        public override IDictionary<string, string> Metadata
        {
            get
            {
                return AppendBlob.Metadata;
            }
        }

        /// <summary>
        /// Builds a shareable address by appending the signature query string from the SDK to the
        /// blob's Uri. Policy, headers, stored-policy identifier, protocol and IP range are all
        /// passed through unchanged.
        /// </summary>
        public override string GetUriWithSASToken(SDKBlob.SharedAccessBlobPolicy policy, SDKBlob.SharedAccessBlobHeaders headers, string groupPolicyIdentifier, 
            SDS.SharedAccessProtocol? protocols, SDS.IPAddressOrRange ipAddressOrRange)
        {
            return AppendBlob.Uri + AppendBlob.GetSharedAccessSignature(policy, headers, groupPolicyIdentifier, protocols, ipAddressOrRange);
        }
        /// <summary>
        /// Replace, not merge: the SDK's metadata dictionary is cleared and refilled, so keys
        /// missing from the argument are removed on the service. An empty dictionary clears all
        /// metadata. If SetMetadata throws, the local dictionary has already been changed.
        /// </summary>
        public override void UpdateMetadata(Dictionary<string, string> metadata)
        {
            IDictionary<string, string> curMetadata = AppendBlob.Metadata;
            curMetadata.Clear();
            foreach (KeyValuePair<string, string> kvp in metadata)
            {
                curMetadata.Add(kvp.Key, kvp.Value);
            }
            AppendBlob.SetMetadata();
        }
        /// <summary>
        /// Refreshes the SDK object's Properties and Metadata from the service; the fields copied
        /// in the constructor are not updated.
        /// </summary>
        public override void FetchAttributes()
        {
            AppendBlob.FetchAttributes();
        }

    }
}
