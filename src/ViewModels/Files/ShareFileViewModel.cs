/*
 * Wraps one Azure share file for display, reading its name, size, MD5 and modification time
 * straight from the CloudFile's properties. BackgroundLoading fetches the attributes from the
 * service, and UIRefresh afterwards announces the three values that fetch can change. It also
 * builds SAS URIs for the file and replaces its metadata.
 */
using AzureStorageManager.Interfaces;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace AzureStorageManager.ViewModels.Files
{
    class ShareFileViewModel : AsyncLoadViewModel, IMetadata
    {
        FilePropertiesViewModel _properties = null;

        public ShareFileViewModel(CloudFile cloudFile)
        {
            File = cloudFile;
        }

        public ShareFileViewModel(FileDirectoryViewModel vmDirectory, CloudFile cloudFile)
            : this(cloudFile)
        {
            Parent = vmDirectory;
        }

        public FileDirectoryViewModel Parent { get; set; }

        public override string Name
        {
            get { return File.Name; }
        }

        public long Length
        {
            get { return File.Properties.Length; }
        }

        public string ContentMD5
        {
            get { return File.Properties.ContentMD5; }
        }

        public DateTimeOffset? LastModified
        {
            get { return File.Properties.LastModified; }
        }

        public CloudFile File { get; private set; }

        public FilePropertiesViewModel Properties
        {
            get
            {
                // Created on first use and then reused for the life of this view model.
                if (_properties == null)
                    _properties = new FilePropertiesViewModel(this);
                return _properties;
            }
        }

        public override void BackgroundLoading()
        {
            File.FetchAttributes();
        }

        public override void UIRefresh()
        {
            RaisePropertyChanged(() => Length);
            RaisePropertyChanged(() => LastModified);
            RaisePropertyChanged(() => ContentMD5);
        }

        public string GetUriWithSASToken(SharedAccessFilePolicy safp,
            SharedAccessFileHeaders headers, string groupPolicy,
            SharedAccessProtocol? protocol, IPAddressOrRange ip)
        {
            // The library's signature string begins with "?", so appending it to the primary URI
            // gives a usable address.
            return File.StorageUri.PrimaryUri +
                File.GetSharedAccessSignature(safp, headers, groupPolicy, protocol, ip);
        }

        public void UpdateMetadata(Dictionary<string, string> dicMetadata)
        {
            // Clearing before copying makes the dictionary the complete new set, so any key absent
            // from it is removed from the file when SetMetadata writes to the service.
            File.Metadata.Clear();
            foreach (var pair in dicMetadata)
            {
                File.Metadata.Add(pair.Key, pair.Value);
            }
            File.SetMetadata();
        }
    }
}
