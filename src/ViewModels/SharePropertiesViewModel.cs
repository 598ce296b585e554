/*
 * Backs a file share's properties view: it loads the share's attributes, quota, usage, metadata
 * and stored access policies, edits policies and metadata, builds a URL with a SAS token, and
 * prepares Windows commands that map the share as drive Z. The constructor that takes a share
 * builds those commands from the owning storage account's name and key. BackgroundLoading reads
 * everything from the service into fields. UIRefresh must follow it, because it copies the stored
 * policies from those fields into the group list and the editable list. The update methods and
 * GenerateUrlWithSASToken follow the same steps as the queue view, but with file permissions.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.Helpers;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.File.Protocol;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using AzureStorageManager.ViewModels.Jobs.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AzureStorageManager.ViewModels
{
    class SharePropertiesViewModel : PropertiesViewModel
    {
        /// <summary>
        /// Null after the parameterless constructor alone; BackgroundLoading, the update methods
        /// and GenerateUrlWithSASToken all read it.
        /// </summary>
        private ShareViewModel Share;

        /// <summary>
        /// Sends the base view model's edited metadata as a share metadata job and awaits the main
        /// view model's run of it.
        /// </summary>
        public override async Task UpdateMetadata()
        {
            var job = new Jobs.Metadata.JobUpdateShareMetadataViewModel()
            {
                Share = this.Share,
                Metadata = GetEditedMetadata()
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }

        /// <summary>
        /// A single net use line that maps drive Z with the account name and key written into the
        /// command itself.
        /// </summary>
        private string netUseCommands;
        public string NetUseCommands
        {
            get { return netUseCommands; }
            set
            {
                if (netUseCommands == value) { return; }
                netUseCommands = value;
                this.RaisePropertyChanged("NetUseCommands");
            }
        }

        /// <summary>
        /// Two lines: cmdkey stores the account name and key for the file endpoint, then net use
        /// maps drive Z without credentials in the command.
        /// </summary>
        private string persistedCommands;
        public string PersistedCommands
        {
            get { return persistedCommands; }
            set
            {
                if (persistedCommands == value) { return; }
                persistedCommands = value;
                this.RaisePropertyChanged("PersistedCommands");
            }
        }

        /// <summary>
        /// Share quota as read in BackgroundLoading, with a fallback when the service reports none.
        /// </summary>
        private int _quota;
        public int Quota
        {
            get { return _quota; }
            set
            {
                if (_quota == value) { return; }
                _quota = value;
                this.RaisePropertyChanged("Quota");
            }
        }

        /// <summary>
        /// Usage figure taken from the share statistics in BackgroundLoading.
        /// </summary>
        private int _usage;
        public int Usage
        {
            get { return _usage; }
            set
            {
                if (_usage == value) { return; }
                _usage = value;
                this.RaisePropertyChanged("Usage");
            }
        }

        // Groups
        protected ObservableCollection<SharedAccessPolicyForShareViewModel> collectionGroupPolicies = new ObservableCollection<SharedAccessPolicyForShareViewModel>();
        /// <summary>
        /// After UIRefresh the first entry is the none placeholder, then one entry per stored
        /// policy.
        /// </summary>
        public ObservableCollection<SharedAccessPolicyForShareViewModel> GroupPolicies
        {
            get
            {
                return collectionGroupPolicies;
            }
        }

        private SharedAccessPolicyForShareViewModel selectedGroupPolicy;
        /// <summary>
        /// Null or the none placeholder means the token carries no stored policy key.
        /// </summary>
        public SharedAccessPolicyForShareViewModel SelectedGroupPolicy
        {
            get { return selectedGroupPolicy; }
            set
            {
                if (selectedGroupPolicy == value) { return; }
                selectedGroupPolicy = value;
                this.RaisePropertyChanged("SelectedGroupPolicy");
            }
        }


        // Shared Access Policies
        private SharedAccessFilePolicies internalSAPs;
        /// <summary>
        /// Editable copy of the stored policies; its entries, deduplicated by key, are what the
        /// update methods send.
        /// </summary>
        protected ObservableCollection<SharedAccessPolicyForShareViewModel> collectionSAPs = new ObservableCollection<SharedAccessPolicyForShareViewModel>();
        public ObservableCollection<SharedAccessPolicyForShareViewModel> SharedAccessPolicies
        {
            get
            {
                return collectionSAPs;
            }
        }

        private SharedAccessPolicyForShareViewModel selectedSAP;
        /// <summary>
        /// Unlike the queue view, UIRefresh here does not set this.
        /// </summary>
        public SharedAccessPolicyForShareViewModel SelectedSAP
        {
            get { return selectedSAP; }
            set
            {
                if (selectedSAP == value) { return; }
                selectedSAP = value;
                this.RaisePropertyChanged("SelectedSAP");
            }
        }

        public void AddSharedAccessPolicy()
        {
            // Key follows the current count, moved on past any key already listed, so after a
            // deletion it does not repeat an existing key.
            int index = collectionSAPs.Count;
            while (collectionSAPs.Any(sap => sap.Key == string.Format("Key{0}", index))) index++;
            string key = string.Format("Key{0}", index);
            // The parameterless constructor gives the new entry Read and List permissions and an
            // expiry one day after now, in UTC.
            collectionSAPs.Add(new SharedAccessPolicyForShareViewModel()
            {
                Key = key,
            });
        }
        public void UpdateSharedAccessPolicies()
        {
            List<SharedAccessPolicyForShareViewModel> policies = new List<SharedAccessPolicyForShareViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                // The first entry per key is kept: keys Key0, Key1, Key0 send only Key0 and Key1,
                // and SingleOrDefault never sees two matches because a key is added only when
                // absent.
                if (policies.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault() == null)
                {
                    policies.Add(vmSAP);
                }
            }
            JobUpdateSharePermissionsViewModel job = new JobUpdateSharePermissionsViewModel()
            {
                Share = this.Share,
                SharedAccessPolicies = policies,
            };
            // Synchronous hand-off; UpdateSharedAccessPoliciesAsync awaits the same kind of job
            // instead.
            ViewModelLocator.Main.AddJobAndRun(job);

        }

        public async Task UpdateSharedAccessPoliciesAsync()
        {
            List<SharedAccessPolicyForShareViewModel> policies = new List<SharedAccessPolicyForShareViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                if (policies.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault() == null)
                {
                    policies.Add(vmSAP);
                }
            }
            JobUpdateSharePermissionsViewModel job = new JobUpdateSharePermissionsViewModel()
            {
                Share = this.Share,
                SharedAccessPolicies = policies,
            };
            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }

        /// <summary>
        /// Ad hoc permissions for the token, Read and List by default, cleared in
        /// GenerateUrlWithSASToken when the stored policy sets its own.
        /// </summary>
        private SharedAccessFilePermissions _permissions;
        public SharedAccessFilePermissions Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions == value) { return; }
                _permissions = value;
                this.RaisePropertyChanged("Permissions");
            }
        }
        /// <summary>
        /// Null passes no protocol limit; the HttpsOnly setter is what stores HttpsOnly here.
        /// </summary>
        private SharedAccessProtocol? protocols;

        /// <summary>
        /// Start and end give a range, start alone gives a single address, and only an end gives
        /// none; unparsable input throws ArgumentException, so no token is made.
        /// </summary>
        public IPAddressOrRange IPAddressOrRange
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(StartIPAddress) && !string.IsNullOrWhiteSpace(EndIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress, endIPAddress);
                }
                else if (!string.IsNullOrWhiteSpace(startIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// DateTime here, converted to DateTimeOffset when put into the SDK policy; a Utc-kind
        /// value such as the default expiry gets a zero offset.
        /// </summary>
        private DateTime? sharedAccessStartTime;

        public DateTime? SharedAccessStartTime
        {
            get { return sharedAccessStartTime; }
            set
            {
                if (sharedAccessStartTime == value) { return; }
                sharedAccessStartTime = value;
                this.RaisePropertyChanged("SharedAccessStartTime");
            }
        }
        private DateTime? sharedAccessExpiryTime;

        public DateTime? SharedAccessExpiryTime
        {
            get { return sharedAccessExpiryTime; }
            set
            {
                if (sharedAccessExpiryTime == value) { return; }
                sharedAccessExpiryTime = value;
                this.RaisePropertyChanged("SharedAccessExpiryTime");
            }
        }
        /// <summary>
        /// Set by GenerateUrlWithSASToken to the share URL carrying the token.
        /// </summary>
        private string uriWithSASToken;

        public string UriWithSASToken
        {
            get { return uriWithSASToken; }
            set
            {
                if (uriWithSASToken == value) { return; }
                uriWithSASToken = value;
                this.RaisePropertyChanged("UriWithSASToken");
            }
        }


        /// <summary>
        /// True sets HTTPS only; false clears the protocol limit.
        /// </summary>
        public bool HttpsOnly
        {
            get { return (protocols.HasValue && protocols.Value == SharedAccessProtocol.HttpsOnly); }
            set
            {
                protocols = value ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                this.RaisePropertyChanged("HttpsOnly");
            }
        }
        /// <summary>
        /// True when no protocol is set. Setting true clears the protocol, making HttpsOnly false;
        /// setting false has no effect.
        /// </summary>
        public bool HttpsOrHttp
        {
            get { return (!protocols.HasValue || protocols.Value == SharedAccessProtocol.HttpsOrHttp); }
            set
            {
                if (value) { protocols = null; };
            }
        }

        /// <summary>
        /// Null, empty and whitespace-only values all count as blank when IPAddressOrRange is read.
        /// </summary>
        private string startIPAddress;
        public string StartIPAddress
        {
            get { return startIPAddress; }
            set
            {
                if (startIPAddress == value) { return; }
                startIPAddress = value;
                this.RaisePropertyChanged("StartIPAddress");
            }
        }
        private string endIPAddress;
        public string EndIPAddress
        {
            get { return endIPAddress; }
            set
            {
                if (endIPAddress == value) { return; }
                endIPAddress = value;
                this.RaisePropertyChanged("EndIPAddress");
            }
        }

        // Create SAS Token
        public void GenerateUrlWithSASToken()
        {
            // Begins with the ad hoc expiry, start and permissions from this view.
            SharedAccessFilePolicy policy = new SharedAccessFilePolicy
            {
                SharedAccessExpiryTime = this.SharedAccessExpiryTime,
                SharedAccessStartTime = this.SharedAccessStartTime,
                Permissions = this.Permissions
            };

            // A selected group policy whose key is "(None)" counts as no policy, so the token
            // carries only the ad hoc start, expiry and permissions set here. With a stored
            // policy, the values it sets itself are left out, as the service refuses a token that
            // repeats them.
            if (this.SelectedGroupPolicy != null && !GroupPolicyConstants.None.Equals(this.SelectedGroupPolicy.Key))
            {
                // Example: a stored policy with an expiry but no permissions or start clears only
                // the ad hoc expiry, keeping the ad hoc permissions and start.
                if (this.SelectedGroupPolicy.Permissions != SharedAccessFilePermissions.None) policy.Permissions = SharedAccessFilePermissions.None;
                if (this.SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (this.SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
            }
            // The key is null when nothing or the none placeholder is selected. IPAddressOrRange
            // is read while the arguments are built, so if it throws, the earlier URL stays.
            this.UriWithSASToken = Share.GetUriWithSASToken(policy, this.SelectedGroupPolicy == null || (GroupPolicyConstants.None.Equals(this.SelectedGroupPolicy.Key)) ? null : this.SelectedGroupPolicy.Key, this.protocols, this.IPAddressOrRange);
        }

        /// <summary>
        /// Format slots: {0} is the account name as user, {1} the account key as password, {2} the
        /// endpoint host. For account acct this gives cmdkey /add:acct.file.core.windows.net
        /// /user:acct followed by /pass: and the key.
        /// </summary>
        const string cmdKeyCommand = "cmdkey /add:{2} /user:{0} /pass:{1}";
        /// <summary>
        /// Slots: {0} is the endpoint, {1} the share name, {2} the drive letter; the escaped
        /// backslashes yield a UNC path that starts with two backslashes before the endpoint.
        /// </summary>
        const string netUseCommand = "net use {2}: \\\\{0}\\{1}";
        /// <summary>
        /// Same mapping with credentials inline: {2} is the user name, {3} the key and {4} the
        /// drive letter.
        /// </summary>
        const string FullNetUseCommand = "net use {4}: \\\\{0}\\{1} /u:{2} {3}";
        /// <summary>
        /// Appends the file endpoint suffix to the account name, choosing the China cloud suffix
        /// when the flag is set; otherwise acct gives acct.file.core.windows.net.
        /// </summary>
        private string GetFileEndPoint(string storageName, bool isAzureChina)
        {
            if (isAzureChina)
            {
                return storageName + ".file.core.chinacloudapi.cn";
            }
            else
            {
                return storageName + ".file.core.windows.net";
            }
        }
        /// <summary>
        /// Sets the token defaults: expiry one day after now in UTC, and Read plus List
        /// permissions. The constructor that takes a share chains here, so it gets the same
        /// defaults.
        /// </summary>
        public SharePropertiesViewModel() : base()
        {
            this.SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            this.Permissions = SharedAccessFilePermissions.Read | SharedAccessFilePermissions.List;
        }
        public SharePropertiesViewModel(ShareViewModel vmShare) : this()
        {
            Share = vmShare;
            // The share's parent must be a FilesViewModel whose parent is a StorageViewModel;
            // otherwise an as cast yields null and the next dereference throws.
            StorageViewModel vmStorage = (vmShare.Parent as FilesViewModel).Parent as StorageViewModel;
            StorageAccountViewModel account = vmStorage.StorageAccount;

            // Builds PersistedCommands: the cmdkey line, a line break, then the net use line for
            // drive Z.
            StringBuilder builder = new StringBuilder();
            string endpoint = GetFileEndPoint(vmStorage.StorageAccount.StorageName, vmStorage.StorageAccount.IsAzureChina);
            builder.AppendFormat(cmdKeyCommand, vmStorage.StorageAccount.StorageName, vmStorage.StorageAccount.StorageKey, endpoint);
            builder.AppendLine();
            builder.AppendFormat(netUseCommand, endpoint, vmShare.Name, "Z");
            this.PersistedCommands = builder.ToString();
            // The inline form passes the account name and key as user and password for the same
            // drive Z mapping.
            this.NetUseCommands = string.Format(FullNetUseCommand, endpoint, vmShare.Name, account.StorageName, account.StorageKey, "Z");
        }
        /// <summary>
        /// Must come before UIRefresh, which iterates internalSAPs. FetchAttributes, GetStats and
        /// GetPermissions each make a blocking request to the storage service.
        /// </summary>
        public override void BackgroundLoading()
        {
            // Cleared first, so each load starts from an empty property list.
            lstProperties.Clear();
            // Fills Properties and Metadata from the service; the quota, properties and metadata
            // read below depend on it.
            Share.Share.FetchAttributes();
            // With no quota reported, the value falls back to 5 * 1024, which is 5120.
            Quota = Share.Share.Properties.Quota == null ? 5 * 1024 : (int)Share.Share.Properties.Quota;
            FileShareProperties properties = Share.Share.Properties;
            ListProperties(properties);

            var stats = Share.Share.GetStats();
            Usage = stats.Usage;
            var permissions = Share.Share.GetPermissions();
            internalSAPs = permissions.SharedAccessPolicies;
            ListMetadata(Share.Share.Metadata);
        }

        public override void UIRefresh()
        {
            // Here the base refresh runs before the policy lists are rebuilt.
            base.UIRefresh();
            collectionSAPs.Clear();
            collectionGroupPolicies.Clear();
            // The placeholder comes first, so picking it means no stored policy for the token.
            collectionGroupPolicies.Add(new SharedAccessPolicyForShareViewModel(GroupPolicyConstants.None, null));
            foreach (var item in internalSAPs)
            {
                // Two separate instances per stored policy; the constructor copies the values, so
                // edits in the editable list do not show in the group list.
                collectionGroupPolicies.Add(new SharedAccessPolicyForShareViewModel(item.Key, item.Value));
                collectionSAPs.Add(new SharedAccessPolicyForShareViewModel(item.Key, item.Value));
            }
        }
    }

}
