/*
 * Shows a share file's properties and metadata and builds signed links to the file. The
 * constructor sets default signing options, and BackgroundLoading reads the file attributes from
 * the service into the property and metadata lists. GenerateUrlWithSASToken combines the start and
 * expiry times, permissions, protocol choice, address range and an optional stored policy into
 * UriWithSASToken. Stored policies belong to the enclosing share, so the picker list is borrowed
 * from the share's properties view model on first access. Metadata edits are sent as a job through
 * ViewModelLocator.Main.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.ViewModels.Files;
using AzureStorageManager.ViewModels.Jobs.Metadata;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;

namespace AzureStorageManager.ViewModels
{
    class FilePropertiesViewModel : PropertiesViewModel
    {
        private ShareFileViewModel File;

        public FilePropertiesViewModel(ShareFileViewModel vmFile)
        {
            this.File = vmFile;

            // The default link is valid for one day from now in UTC, with read and list rights and
            // no start time.
            this.SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            this.Permissions = SharedAccessFilePermissions.Read | SharedAccessFilePermissions.List;
        }

        public override void BackgroundLoading()
        {
            // Cleared before the loop adds rows, so reloading does not duplicate them.
            this.lstProperties.Clear();

            this.File.File.FetchAttributes();
            var properties = this.File.File.Properties;

            // Each public property of the fetched properties object becomes a row, and any
            // property without a setter is marked read-only.
            foreach (var p in properties.GetType().GetProperties())
            {
                var name = p.Name;
                var value = p.GetValue(properties);
                this.lstProperties.Add(new PropertyViewModel
                {
                    Name = name,
                    Value = value,
                    IsReadOnly = !p.CanWrite
                });
            }

            // Metadata is read after the same fetch, so both lists come from one service call.
            this.ListMetadata(File.File.Metadata);
        }

        private DateTime? sharedAccessStartTime;
        /// <summary>
        /// Gets or sets SharedAccessStartTime
        /// </summary>
        public DateTime? SharedAccessStartTime
        {
            get { return sharedAccessStartTime; }
            set
            {
                if (this.sharedAccessStartTime == value)
                    return;
                sharedAccessStartTime = value;
                RaisePropertyChanged(@"SharedAccessStartTime");
            }
        }

        private DateTime? sharedAccessExpiryTime;

        /// <summary>
        /// Gets or sets SharedAccessExpiryTime
        /// </summary>
        public DateTime? SharedAccessExpiryTime
        {
            get { return sharedAccessExpiryTime; }
            set
            {
                if (this.sharedAccessExpiryTime == value)
                    return;
                sharedAccessExpiryTime = value;
                RaisePropertyChanged(@"SharedAccessExpiryTime");
            }
        }

        private string uriWithSASToken;

        /// <summary>
        /// Gets or sets UriWithSASToken
        /// </summary>
        public string UriWithSASToken
        {
            get { return uriWithSASToken; }
            set
            {
                if (this.uriWithSASToken == value)
                    return;
                this.uriWithSASToken = value;
                RaisePropertyChanged(@"UriWithSASToken");
            }
        }

        /// <summary>
        /// Gets GroupPolicies
        /// </summary>
        public ObservableCollection<SharedAccessPolicyForShareViewModel> GroupPolicies
        {
            get
            {
                // Resolved once and cached; later reads return the same collection without walking
                // the tree.
                if (this.collectionGroupPolicies == null)
                {
                    TreeItemViewModel parent = File.Parent;
                    // Walks up from the file's parent until a share is found, because the stored
                    // policies live on the share.
                    while (!(parent is ShareViewModel))
                    {
                        parent = parent.Parent;
                    }

                    if (parent is ShareViewModel)
                    {
                        var share = parent as ShareViewModel;
                        // The share's own collection is reused rather than rebuilt, so policies
                        // loaded for the share appear here as well.
                        this.collectionGroupPolicies = share.Properties.GroupPolicies;
                    }
                }

                return this.collectionGroupPolicies;
            }
        }

        protected ObservableCollection<SharedAccessPolicyForShareViewModel> collectionGroupPolicies;

        private SharedAccessPolicyForShareViewModel selectedGroupPolicy;

        /// <summary>
        /// Gets or sets SelectedGroupPolicy
        /// </summary>
        public SharedAccessPolicyForShareViewModel SelectedGroupPolicy
        {
            get { return this.selectedGroupPolicy; }
            set
            {
                if (this.selectedGroupPolicy == value)
                    return;
                this.selectedGroupPolicy = value;
                RaisePropertyChanged(@"SelectedGroupPolicy");
            }
        }

        private SharedAccessFilePermissions _permissions;
        public SharedAccessFilePermissions Permissions
        {
            get { return this._permissions; }
            set
            {
                if (this._permissions == value)
                    return;
                this._permissions = value;
                RaisePropertyChanged(@"Permissions");
            }
        }

        /// <summary>
        /// Null means no protocol restriction is requested; HttpsOnly and HttpsOrHttp are two views
        /// of this one field.
        /// </summary>
        private SharedAccessProtocol? protocols;

        /// <summary>
        /// Gets or sets HttpsOnly
        /// </summary>
        public bool HttpsOnly
        {
            get
            {
                // True only when a value is set and it includes the HTTPS-only flag.
                return protocols.HasValue && (protocols.Value & SharedAccessProtocol.HttpsOnly) == SharedAccessProtocol.HttpsOnly;
            }
            set
            {
                // Clearing HttpsOnly does not pick a protocol; it returns to null, which
                // HttpsOrHttp reports as true.
                protocols = value ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                RaisePropertyChanged(@"HttpsOnly");
            }
        }

        /// <summary>
        /// Gets or sets HttpsOrHttp
        /// </summary>
        public bool HttpsOrHttp
        {
            get
            {
                // Null counts as allowing both protocols.
                return !protocols.HasValue || (protocols.Value & SharedAccessProtocol.HttpsOrHttp) == SharedAccessProtocol.HttpsOrHttp;
            }
            set
            {
                // Setting false changes nothing; only choosing HttpsOnly moves the field away from
                // allowing both protocols.
                if (value)
                    protocols = null;
            }
        }

        /// <summary>
        /// When both addresses are given they form a range, and a start address alone gives a
        /// single address. An end address alone is ignored. If parsing fails this throws
        /// ArgumentException, so no link is signed without the restriction.
        /// </summary>
        public IPAddressOrRange IPAddressOrRange
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.StartIPAddress) && !string.IsNullOrWhiteSpace(this.EndIPAddress))
                {
                    var range = new IPAddressOrRange(this.startIPAddress, this.endIPAddress);
                    return range;
                }
                else if (!string.IsNullOrWhiteSpace(this.startIPAddress))
                {
                    var range = new IPAddressOrRange(this.startIPAddress);
                    return range;
                }
                else
                {
                    return null;
                }
            }
        }

        private string startIPAddress;
        /// <summary>
        /// Gets or sets StartIPAddress
        /// </summary>
        public string StartIPAddress
        {
            get { return startIPAddress; }
            set
            {
                if (startIPAddress == value)
                    return;
                startIPAddress = value;
                RaisePropertyChanged(@"StartIPAddress");
            }
        }

        private string endIPAddress;
        /// <summary>
        /// Gets or sets EndIPAddress
        /// </summary>
        public string EndIPAddress
        {
            get { return endIPAddress; }
            set
            {
                if (endIPAddress == value)
                    return;
                endIPAddress = value;
                RaisePropertyChanged(@"EndIPAddress");
            }
        }

        public void GenerateUrlWithSASToken()
        {
            var policy = new SharedAccessFilePolicy
            {
                SharedAccessExpiryTime = this.SharedAccessExpiryTime,
                SharedAccessStartTime = this.SharedAccessStartTime,
                Permissions = this.Permissions
            };

            // The headers are left empty, so the token sets no response header values.
            SharedAccessFileHeaders headers = new SharedAccessFileHeaders();
            // No selection, or the None entry, means the token references no stored policy;
            // otherwise the policy is named by its key.
            var groupPolicy = this.SelectedGroupPolicy == null || GroupPolicyConstants.None.Equals(this.SelectedGroupPolicy.Key) ? null : this.SelectedGroupPolicy.Key;
            // The service refuses a token that repeats a field of its stored policy.
            if (groupPolicy != null)
            {
                if (this.SelectedGroupPolicy.Permissions != SharedAccessFilePermissions.None) policy.Permissions = SharedAccessFilePermissions.None;
                if (this.SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (this.SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
            }

            // Signing is done by the file view model; protocols is passed as null when both
            // protocols are allowed.
            this.UriWithSASToken = this.File.GetUriWithSASToken(policy, headers,
                groupPolicy,
                this.protocols,
                this.IPAddressOrRange);
        }

        public override async Task UpdateMetadata()
        {
            var metadata = GetEditedMetadata();

            // Only the cleaned metadata goes to the job, together with this file.
            var job = new JobUpdateFileMetadataViewModel()
            {
                File = this.File,
                Metadata = metadata
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }
    }
}
