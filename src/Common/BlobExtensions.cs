/*
 * Extension helpers for blobs, blob directories and files: names relative to a parent prefix, a
 * guard that keeps a local path inside a chosen folder, URIs with an appended shared access
 * signature, and estimated billable sizes. Every size method starts from 124 bytes plus two per
 * name character and adds each metadata pair. It then adds per-range or per-block charges, reading
 * page ranges either in one listing or in 5 GiB windows, synchronously or awaited.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AzureStorageManager
{
    public static class BlobExtensions
    {
        /// <summary>
        /// The blob's name below its virtual directory: "a/b/x.txt" gives "x.txt".
        /// </summary>
        public static string GetActualName(this ICloudBlob blob)
        {
            return blob.Name.Substring(blob.Parent.Prefix.Length);
        }

        /// <summary>
        /// The directory's own name: prefix "a/b/" under parent "a/" gives "b".
        /// </summary>
        public static string GetBlobDirectoryName(this CloudBlobDirectory directory)
        {
            return directory.Prefix.Substring(directory.Parent.Prefix.Length).TrimEnd('/');
        }

        /// <summary>
        /// The full form of a local path made from a blob name under folder. A name with ".." or
        /// "\" segments that would lead out of the folder is refused.
        /// </summary>
        public static string GetPathInFolder(string folder, string path)
        {
            // Trimming the separator makes "C:\data\" and "C:\data" compare alike, and adding it
            // back in the prefix test below stops "C:\data2\x" from passing as inside "C:\data".
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            var fullPath = Path.GetFullPath(path);
            if (fullPath != fullFolder && !fullPath.StartsWith(fullFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new InvalidOperationException(string.Format("'{0}' lies outside the folder '{1}'.", path, folder));
            return fullPath;
        }

        /// <summary>
        /// The blob's escaped URI with an ad hoc shared access signature appended.
        /// </summary>
        public static Uri GetUriWithSAS(this ICloudBlob blob, SharedAccessBlobPolicy policy)
        {
            return new Uri(blob.Uri.AbsoluteUri + blob.GetSharedAccessSignature(policy));
        }

        /// <summary>
        /// The file's escaped URI with an ad hoc shared access signature appended.
        /// </summary>
        public static Uri GetUriWithSAS(this CloudFile file, SharedAccessFilePolicy policy)
        {
            return new Uri(file.Uri.AbsoluteUri + file.GetSharedAccessSignature(policy));
        }

        public static long GetBillableSize(this CloudPageBlob pageBlob)
        {
            // Base charge plus two bytes per name character: a name "disk.vhd" of 8 characters
            // starts at 124 + 16 = 140.
            long bSize = 124 + pageBlob.Name.Length * 2;

            foreach (var md in pageBlob.Metadata)
            {
                // Each metadata pair costs 3 bytes plus the key and value lengths: key "owner"
                // with value "me" adds 3 + 5 + 2 = 10.
                bSize += 3 + md.Key.Length + md.Value.Length;
            }

            foreach (var pr in pageBlob.GetPageRanges())
            {
                // Each stored page range adds 12 bytes plus its offset span; this overload lists
                // the whole blob in one request.
                bSize += 12 + pr.EndOffset - pr.StartOffset;
            }

            return bSize;
        }

        /// <summary>
        /// 5 GiB, which is 5,368,709,120 bytes; the trailing L makes the last multiplication long,
        /// so the product does not overflow int.
        /// </summary>
        public const long RangeSize = 5 * 1024 * 1024 * 1024L;

        public static long GetBillableSize(this CloudPageBlob pageBlob, long blobSize)
        {
            long bSize = 124 + pageBlob.Name.Length * 2;

            foreach (var md in pageBlob.Metadata)
            {
                bSize += 3 + md.Key.Length + md.Value.Length;
            }

            // Queries page ranges in RangeSize windows: a 12 GiB blobSize asks at offsets 0, 5 and
            // 10 GiB, three calls; a blobSize of zero asks none and counts only the name and
            // metadata.
            for (long bytesRead = 0; bytesRead < blobSize; bytesRead += RangeSize)
            {
                var pageRanges = pageBlob.GetPageRanges(bytesRead, RangeSize);
                foreach (var pr in pageRanges)
                {
                    bSize += 12 + pr.EndOffset - pr.StartOffset;
                }
            }

            return bSize;
        }

        public static async Task<long> GetBillableSizeAsync(this CloudPageBlob pageBlob, long blobSize)
        {
            long bSize = 124 + pageBlob.Name.Length * 2;

            foreach (var md in pageBlob.Metadata)
            {
                bSize += 3 + md.Key.Length + md.Value.Length;
            }

            for (long bytesRead = 0; bytesRead < blobSize; bytesRead += RangeSize)
            {
                // Same windowing as the synchronous overload, awaiting each request in turn with a
                // default access condition, options and context.
                var pageRanges = await pageBlob.GetPageRangesAsync(bytesRead, RangeSize, new AccessCondition(), new BlobRequestOptions(), new OperationContext());
                foreach (var pr in pageRanges)
                {
                    bSize += 12 + pr.EndOffset - pr.StartOffset;
                }
            }

            return bSize;
        }

        public static long GetBillableSize(this CloudBlockBlob blockBlob)
        {
            long bSize = 124 + blockBlob.Name.Length * 2;

            foreach (var md in blockBlob.Metadata)
            {
                bSize += 3 + md.Key.Length + md.Value.Length;
            }

            bSize += 8;  //BlockSequence, 64-bits

            // Only committed blocks count; each adds 12 bytes plus its length and block-ID length.
            var blkItems = blockBlob.DownloadBlockList(BlockListingFilter.Committed);
            foreach (var blk in blkItems)
            {
                bSize += 12 + blk.Length + blk.Name.Length;
            }

            return bSize;
        }
    }
}
