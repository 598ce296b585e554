/*
 * Holds the built-in table that maps a file extension to a MIME type and an Azure blob type. The
 * static constructor fills one shared list with 31 entries the first time any member of the class
 * is touched, and DefaultFileTypes returns that same list to every caller. Each extension is
 * written in lower case with a leading dot and appears once. Most entries are block blobs; .log is
 * the only append blob and .vhd the only page blob.
 */
using System.Collections.Generic;
using AzureStorageManager.ViewModels.Options;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.Constants
{
    static class DefaultMappings
    {
        /// <summary>
        /// Runs once, before the first access to DefaultFileTypes; entries go in the order written
        /// below, which is the order callers see when they enumerate the list.
        /// </summary>
        static DefaultMappings()
        {
            DefaultFileTypes = new List<FileTypeViewModel>();
            // Plain text and source-code extensions all share text/plain and are stored as block
            // blobs.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".txt",
                MIMEType = "text/plain",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".c",
                MIMEType = "text/plain",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".cpp",
                MIMEType = "text/plain",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".h",
                MIMEType = "text/plain",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".cs",
                MIMEType = "text/plain",
                BlobType = BlobType.BlockBlob
            });

            // Append blobs only accept data added to their end, which fits log files that keep
            // growing.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".log",
                MIMEType = "text/plain",
                BlobType = BlobType.AppendBlob
            });

            // .htm and .html map to the same text/html type, so either spelling gets the same
            // content type.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".htm",
                MIMEType = "text/html",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".html",
                MIMEType = "text/html",
                BlobType = BlobType.BlockBlob
            });

            // Stylesheet and script types for web content.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".css",
                MIMEType = "text/css",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".js",
                MIMEType = "application/x-javascript",
                BlobType = BlobType.BlockBlob
            });

            // Video formats; like every media entry here, these are block blobs.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".wmv",
                MIMEType = "video/x-ms-wmv",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".wmp",
                MIMEType = "video/x-ms-wmp",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".mov",
                MIMEType = "video/quicktime",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".mp4",
                MIMEType = "video/mpeg",
                BlobType = BlobType.BlockBlob
            });

            // Audio formats; .mid and .midi share one MIME type.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".wma",
                MIMEType = "audio/x-ms-wma",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".mp3",
                MIMEType = "audio/mpeg",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".mid",
                MIMEType = "audio/mid",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".midi",
                MIMEType = "audio/mid",
                BlobType = BlobType.BlockBlob
            });

            // All four XML-family extensions map to text/xml.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".xsl",
                MIMEType = "text/xml",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".xslt",
                MIMEType = "text/xml",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".xml",
                MIMEType = "text/xml",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".xsd",
                MIMEType = "text/xml",
                BlobType = BlobType.BlockBlob
            });

            // Image formats, each with its own MIME type.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".bmp",
                MIMEType = "image/bmp",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".png",
                MIMEType = "image/png",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".jpg",
                MIMEType = "image/jpeg",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".gif",
                MIMEType = "image/gif",
                BlobType = BlobType.BlockBlob
            });

            // Archive and document types.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".zip",
                MIMEType = "application/x-zip-compressed",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".pdf",
                MIMEType = "application/pdf",
                BlobType = BlobType.BlockBlob
            });

            // .exe and .dll get application/octet-stream, the generic type for arbitrary binary
            // data.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".exe",
                MIMEType = "application/octet-stream",
                BlobType = BlobType.BlockBlob
            });

            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".dll",
                MIMEType = "application/octet-stream",
                BlobType = BlobType.BlockBlob
            });

            // Page blobs are made of 512-byte pages that allow random reads and writes, the layout
            // Azure uses for virtual hard disks.
            DefaultFileTypes.Add(new FileTypeViewModel()
            {
                Extension = ".vhd",
                MIMEType = "application/octet-stream",
                BlobType = BlobType.PageBlob
            });
        }

        /// <summary>
        /// The getter returns the same mutable List on every call, so items added or edited by one
        /// caller change the defaults for all callers; the private setter leaves assignment to the
        /// static constructor alone.
        /// </summary>
        public static List<FileTypeViewModel> DefaultFileTypes
        {
            get;
            private set;
        }
    }
}
