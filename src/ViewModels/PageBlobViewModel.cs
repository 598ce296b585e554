/*
 * Wraps a CloudPageBlob as a file item. When built from a blob, it copies the blob's name,
 * snapshot time and service properties into the base view model. Size and BillableSize are
 * computed on first read while the base holds long.MinValue, and computing Size fetches attributes
 * from the service. The other members pass straight through to the wrapped blob.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    class PageBlobViewModel : CloudFileViewModel
    {
        public PageBlobViewModel()
        {
            this.Type = BlobType.PageBlob;
        }

        public PageBlobViewModel(CloudPageBlob pageBlob)
            : this()
        {
            this.PageBlob = pageBlob;

            Name = pageBlob.GetActualName();

            this.SnapshotTime = this.PageBlob.SnapshotTime;

            BlobProperties properties = this.PageBlob.Properties;

            // Goes through the Size override, so base.Size holds the listed length and later reads
            // make no fetch.
            this.Size = this.PageBlob.Properties.Length;
            this.CacheControl = properties.CacheControl;
            this.ContentDisposition = properties.ContentDisposition;
            this.ContentEncoding = properties.ContentEncoding;
            this.ContentLanguage = properties.ContentLanguage;
            this.ContentMD5 = properties.ContentMD5;
            this.ContentType = properties.ContentType;
            this.ETag = properties.ETag;
            this.LastModified = properties.LastModified;
            this.LeaseDuration = properties.LeaseDuration;
            this.LeaseState = properties.LeaseState;
            this.LeaseStatus = properties.LeaseStatus;
            this.PageBlobSequenceNumber = properties.PageBlobSequenceNumber;
        }

        public CloudPageBlob PageBlob { get; set; }

        public override string FullName
        {
            get { return this.PageBlob.Name; }
        }

        public override long Size
        {
            get
            {
                // long.MinValue marks an unknown size. The first read calls FetchAttributes, which
                // is a request to the service, and caches the length.
                if (base.Size == long.MinValue)
                {
                    PageBlob.FetchAttributes();
                    base.Size = PageBlob.Properties.Length;
                }

                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        public override long BillableSize
        {
            get
            {
                // Reading Size here may itself fetch attributes before the billable size is
                // computed.
                if (base.BillableSize == long.MinValue)
                {
                    // Blobs of one page-range window (5 GiB) or more pass the known size to
                    // GetBillableSize.
                    if (Size < BlobExtensions.RangeSize)
                        base.BillableSize = PageBlob.GetBillableSize();
                    else
                        base.BillableSize = PageBlob.GetBillableSize(Size);
                }

                return base.BillableSize;
            }
            set
            {
                base.BillableSize = value;
            }
        }

        public override CloudBlobContainer Container
        {
            get { return PageBlob.Container; }
        }

        public override BlobProperties Properties
        {
            get { return PageBlob.Properties; }
        }

        public override IDictionary<string, string> Metadata
        {
            get { return PageBlob.Metadata; }
        }

        public override string GetUriWithSASToken(SharedAccessBlobPolicy policy, SharedAccessBlobHeaders headers, string groupPolicyIdentifier,
            SharedAccessProtocol? protocols, IPAddressOrRange ipAddressOrRange)
        {
            // The signature string from the library is appended to the blob URI as is. The policy
            // identifier, protocols and address range are passed through unchanged.
            return string.Concat(PageBlob.Uri, PageBlob.GetSharedAccessSignature(policy, headers, groupPolicyIdentifier, protocols, ipAddressOrRange));
        }

        public override void UpdateMetadata(Dictionary<string, string> metadata)
        {
            IDictionary<string, string> IDictMetadata = this.PageBlob.Metadata;
            // Clearing first makes the blob's metadata an exact copy of the argument, so keys
            // missing from it are removed on the service too.
            IDictMetadata.Clear();
            foreach (var m in metadata)
            {
                IDictMetadata.Add(m.Key, m.Value);
            }

            // The local metadata is already replaced when SetMetadata runs, so if the call fails
            // the object and the service differ.
            this.PageBlob.SetMetadata();
        }

        public override void FetchAttributes()
        {
            // Refreshes only the blob's Properties and Metadata; the cached Size and BillableSize
            // keep their values.
            this.PageBlob.FetchAttributes();
        }
    }
}
