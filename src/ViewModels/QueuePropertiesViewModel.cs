/*
 * Backs a queue's properties view: it loads the queue's metadata and stored access policies, lets
 * them be edited, and builds a URL with a SAS token. BackgroundLoading reads the stored policies
 * into a private field. UIRefresh, which must run after it, copies each policy into two lists: a
 * group list for picking a stored policy for a token, and an editable list. The update methods
 * send the editable list, deduplicated by key, or the edited metadata as jobs through the main
 * view model. GenerateUrlWithSASToken combines the ad hoc start, expiry, permissions, protocol and
 * IP fields with the chosen group policy.
 */
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using AzureStorageManager.ViewModels.Jobs.Permissions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AzureStorageManager.ViewModels
{
    class QueuePropertiesViewModel : PropertiesViewModel
    {
        /// <summary>
        /// The queue being shown; set by the constructor and read by loading, by both kinds of
        /// update job and by token generation.
        /// </summary>
        private QueueViewModel queue;

        /// <summary>
        /// Wraps the metadata edited in the base view model into a queue metadata job and waits for
        /// the main view model's run of it.
        /// </summary>
        public override async Task UpdateMetadata()
        {
            var job = new Jobs.Metadata.JobUpdateQueueMetadataViewModel()
            {
                Queue = this.queue,
                Metadata = GetEditedMetadata()
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }
        /// <summary>
        /// Ad hoc permissions for the token; the constructor starts them at ProcessMessages, and
        /// GenerateUrlWithSASToken clears them when the chosen stored policy sets its own.
        /// </summary>
        private SharedAccessQueuePermissions _permissions;
        public SharedAccessQueuePermissions Permissions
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
        /// Null passes no protocol limit to the token; the HttpsOnly setter is what stores a value
        /// here, and that value is HttpsOnly.
        /// </summary>
        private SharedAccessProtocol? protocols;

        /// <summary>
        /// A range needs both addresses, start alone gives one address, only an end gives none;
        /// a parse error throws ArgumentException, so no token is made.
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
        /// Kept as DateTime but assigned to the SDK policy as DateTimeOffset; a Utc-kind value,
        /// such as the default expiry, converts with a zero offset.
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

        // Groups
        protected ObservableCollection<SharedAccessPolicyForQueueViewModel> collectionGroupPolicies = new ObservableCollection<SharedAccessPolicyForQueueViewModel>();
        /// <summary>
        /// After UIRefresh the first entry is the none placeholder, followed by one entry per
        /// stored policy.
        /// </summary>
        public ObservableCollection<SharedAccessPolicyForQueueViewModel> GroupPolicies
        {
            get
            {
                return collectionGroupPolicies;
            }
        }

        private SharedAccessPolicyForQueueViewModel selectedGroupPolicy;
        /// <summary>
        /// Picks the stored policy a token refers to; null or the none placeholder makes
        /// GenerateUrlWithSASToken pass no policy key.
        /// </summary>
        public SharedAccessPolicyForQueueViewModel SelectedGroupPolicy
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
        private SharedAccessQueuePolicies internalSAPs;
        /// <summary>
        /// Editable copy of the stored policies; the update methods send its contents, so an entry
        /// removed here is not in what gets sent.
        /// </summary>
        protected ObservableCollection<SharedAccessPolicyForQueueViewModel> collectionSAPs = new ObservableCollection<SharedAccessPolicyForQueueViewModel>();
        public ObservableCollection<SharedAccessPolicyForQueueViewModel> SharedAccessPolicies
        {
            get
            {
                return collectionSAPs;
            }
        }

        private SharedAccessPolicyForQueueViewModel selectedSAP;
        /// <summary>
        /// UIRefresh points this at the first stored policy when there is one.
        /// </summary>
        public SharedAccessPolicyForQueueViewModel SelectedSAP
        {
            get { return selectedSAP; }
            set
            {
                if (selectedSAP == value) { return; }
                selectedSAP = value;
                this.RaisePropertyChanged("SelectedSAP");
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

        // Shared Access Policy
        public void AddSharedAccessPolicy()
        {
            // Key is built from the count, moved on past any key already listed, so after a
            // removal it does not match an existing key.
            int index = collectionSAPs.Count;
            while (collectionSAPs.Any(sap => sap.Key == string.Format("Key{0}", index))) index++;
            // Example: with Key0 and Key2 listed, the count 2 gives Key2, which is taken, so the
            // new key becomes Key3.
            string key = string.Format("Key{0}", index);
            collectionSAPs.Add(new SharedAccessPolicyForQueueViewModel(key, null));
        }
        /// <summary>
        /// Builds the same list as UpdateSharedAccessPoliciesAsync but hands the job to the
        /// synchronous AddJobAndRun and returns nothing to wait on.
        /// </summary>
        public void UpdateSharedAccessPolicies()
        {
            List<SharedAccessPolicyForQueueViewModel> policies = new List<SharedAccessPolicyForQueueViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                // Keeps the first entry for each key and drops later ones: for keys Key0, Key1,
                // Key0 only the first Key0 and Key1 are sent. SingleOrDefault never sees two
                // matches, because a key is added only when it is not there yet.
                if (policies.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault() == null)
                {
                    policies.Add(vmSAP);
                }
            }
            JobUpdateQueuePermissionsViewModel job = new JobUpdateQueuePermissionsViewModel()
            {
                Queue = this.queue,
                SharedAccessPolicies = policies,
            };
            ViewModelLocator.Main.AddJobAndRun(job);
        }

        /// <summary>
        /// Builds the same deduplicated list and awaits AddJobAndRunAsync, so the returned task
        /// completes after that call does.
        /// </summary>
        public async Task UpdateSharedAccessPoliciesAsync()
        {
            List<SharedAccessPolicyForQueueViewModel> policies = new List<SharedAccessPolicyForQueueViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                if (policies.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault() == null)
                {
                    policies.Add(vmSAP);
                }
            }
            JobUpdateQueuePermissionsViewModel job = new JobUpdateQueuePermissionsViewModel()
            {
                Queue = this.queue,
                SharedAccessPolicies = policies,
            };
            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }

        /// <summary>
        /// True limits the token to HTTPS; false removes the protocol limit.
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
        /// Reads true whenever no protocol is set. Setting true clears the protocol, which also
        /// turns HttpsOnly false; setting false changes nothing.
        /// </summary>
        public bool HttpsOrHttp
        {
            get { return (!protocols.HasValue || protocols.Value == SharedAccessProtocol.HttpsOrHttp); }
            set
            {
                if (value) { protocols = null; };
            }
        }

        // Create SAS Token
        public void GenerateUrlWithSASToken()
        {
            // Starts from the ad hoc expiry, start and permissions entered in this view.
            SharedAccessQueuePolicy policy = new SharedAccessQueuePolicy
            {
                SharedAccessExpiryTime = this.SharedAccessExpiryTime,
                SharedAccessStartTime = this.SharedAccessStartTime,
                Permissions = this.Permissions
            };

            // A group key of "(None)" counts as no stored policy, so only the ad hoc values here
            // make up the token. With a stored policy, the values it sets itself are left out, as
            // the service refuses a token that repeats them.
            if (this.SelectedGroupPolicy != null && !GroupPolicyConstants.None.Equals(this.SelectedGroupPolicy.Key))
            {
                // Example: a stored policy with Read and no times clears the ad hoc permissions to
                // None but keeps the ad hoc start and expiry in the token.
                if (this.SelectedGroupPolicy.Permissions != SharedAccessQueuePermissions.None) policy.Permissions = SharedAccessQueuePermissions.None;
                if (this.SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (this.SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
            }
            // The policy key is null when nothing is selected or the none placeholder is;
            // protocols is null unless HttpsOnly was set. IPAddressOrRange is read while the
            // arguments are built, so if it throws, UriWithSASToken keeps its earlier value.
            this.UriWithSASToken = queue.GetUriWithSASToken(policy, this.SelectedGroupPolicy == null || (GroupPolicyConstants.None.Equals(this.SelectedGroupPolicy.Key)) ? null : this.SelectedGroupPolicy.Key, this.protocols, this.IPAddressOrRange);
        }

        /// <summary>
        /// Seeds the token fields with an expiry one day after now in UTC and the ProcessMessages
        /// permission, and no start time.
        /// </summary>
        public QueuePropertiesViewModel(QueueViewModel vmQueue)
        {
            queue = vmQueue;
            this.SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
            this.Permissions = SharedAccessQueuePermissions.ProcessMessages;
        }
        /// <summary>
        /// Must run before UIRefresh, which iterates internalSAPs and would meet a null field
        /// otherwise. Metadata is listed from what the queue object already holds; unlike the share
        /// view, no attribute fetch runs first.
        /// </summary>
        public override void BackgroundLoading()
        {
            ListMetadata(queue.Queue.Metadata);
            // Reads the queue's stored access policies from the storage service in a blocking
            // call.
            var permissions = queue.Queue.GetPermissions();
            this.internalSAPs = permissions.SharedAccessPolicies;
        }

        public override void UIRefresh()
        {
            // Both lists are cleared first, so repeated refreshes do not pile up entries.
            collectionSAPs.Clear();
            collectionGroupPolicies.Clear();
            collectionGroupPolicies.Add(new SharedAccessPolicyForQueueViewModel(GroupPolicyConstants.None, null));
            foreach (var item in this.internalSAPs)
            {
                // Each stored policy gets two distinct view model instances, one per list, so the
                // group list and the editable list never share an object.
                collectionGroupPolicies.Add(new SharedAccessPolicyForQueueViewModel(item.Key, item.Value));
                collectionSAPs.Add(new SharedAccessPolicyForQueueViewModel(item.Key, item.Value));
            }
            // With no stored policies the selection is left as it was.
            if(collectionSAPs.Count > 0)
            {
                SelectedSAP = collectionSAPs[0];
            }

            base.UIRefresh();
        }
    }
}
