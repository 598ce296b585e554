/*
 * Presents an Azure file share as the root directory view of its own contents. The base directory
 * view is built on the share's root directory reference. The share itself is kept for its name,
 * properties, SAS links and metadata updates. The properties view is created lazily on first use.
 */
namespace AzureStorageManager.ViewModels
{
    using System;
    using System.Collections.Generic;

    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.File;

    using Interfaces;
    using ViewModels.Files;

    class ShareViewModel : FileDirectoryViewModel, IMetadata
    {
        #region Ctor
        /// <summary>
        /// The base receives the root directory, so browsing the share starts at its top level.
        /// </summary>
        public ShareViewModel(CloudFileShare cloudShare) : base(cloudShare.GetRootDirectoryReference())
        {
            Share = cloudShare;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Always the share's own name.
        /// </summary>
        public override string Name => Share.Name;
        #endregion

        #region Common Properties
        public CloudFileShare Share { get; private set; }
        SharePropertiesViewModel _properties;
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public SharePropertiesViewModel Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new SharePropertiesViewModel(this);
                }
                return _properties;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Only the policy is needed; the other arguments may be left null.
        /// </summary>
        public string GetUriWithSASToken(SharedAccessFilePolicy safp, string groupPolicy = null,
                                         SharedAccessProtocol? protocol = null, IPAddressOrRange ip = null)
        {
            var sasToken = Share.GetSharedAccessSignature(safp, groupPolicy, protocol, ip);
            // The SAS is appended directly to the share URI.
            return $"{Share.Uri}{sasToken}";
        }

        #region UpdateMetadata
        public void UpdateMetadata(Dictionary<string, string> dicMetadata)
        {
            // Clearing first means keys missing from dicMetadata are removed when SetMetadata
            // writes the change.
            Share.Metadata.Clear();

            foreach (var item in dicMetadata)
            {
                Share.Metadata.Add(item.Key, item.Value);
            }

            Share.SetMetadata();
        }
        #endregion
        #endregion
    }
}
