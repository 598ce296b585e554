/*
 * Backs the properties view of one table. BackgroundLoading reads the table's stored access
 * policies, and UIRefresh then rebuilds two lists from them, so the load has to run first.
 * SharedAccessPolicies is the editable list that is saved as a permissions job through the main
 * view model. GroupPolicies starts with a none entry and supplies an optional stored identifier
 * when GenerateUrlWithSASToken builds a signed URI from the ad-hoc permission, time, key-range,
 * protocol and IP settings.
 */
using AzureStorageManager.Constants;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AzureStorageManager.ViewModels.Jobs.Permissions;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels
{
    internal class TablePropertiesViewModel : PropertiesViewModel
    {
        /// <summary>
        /// Tables have no metadata, so callers must not invoke this.
        /// </summary>
        public override Task UpdateMetadata()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The counts and the size start at -1, which no real count or size can be.
        /// </summary>
        private long _entitiesCount = -1;
        private long partitionCount = -1;
        private long _tableSize = -1;
        private bool canCalcEntitiesCount = true;
        private bool canCalcTableSize = true;
        private SharedAccessPolicyForTableViewModel selectedGroupPolicy;
        /// <summary>
        /// Set by BackgroundLoading and enumerated by UIRefresh; it is null until the load has run,
        /// so a refresh before that throws in its foreach.
        /// </summary>
        private SharedAccessTablePolicies internalSAPs;
        /// <summary>
        /// Both lists are created once, then cleared and refilled but never replaced, so bindings
        /// keep the same instances.
        /// </summary>
        protected ObservableCollection<SharedAccessPolicyForTableViewModel> collectionGroupPolicies
            = new ObservableCollection<SharedAccessPolicyForTableViewModel>();
        protected ObservableCollection<SharedAccessPolicyForTableViewModel> collectionSAPs
            = new ObservableCollection<SharedAccessPolicyForTableViewModel>();
        private SharedAccessPolicyForTableViewModel selectedSAP;
        private SharedAccessTablePermissions _permissions;
        /// <summary>
        /// null means no protocol restriction; HttpsOnly and HttpsOrHttp are the only code here
        /// that sets it.
        /// </summary>
        private SharedAccessProtocol? protocols;
        private DateTime? sharedAccessStartTime;
        private DateTime? sharedAccessExpiryTime;
        private string uriWithSASToken;
        private string startIPAddress;
        private string endIPAddress;
        private string startPartitionKey;
        private string startRowKey;
        private string endPartitionKey;
        private string endRowKey;

        /// <summary>
        /// The ad-hoc token defaults are Query only with an expiry one day after now in UTC, and no
        /// start time.
        /// </summary>
        public TablePropertiesViewModel(TableViewModel vmTable)
        {
            Table = vmTable;
            Name = Table.Name;
            Permissions = SharedAccessTablePermissions.Query;
            SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
        }

        public TableViewModel Table { get; private set; }

        public long EntitiesCount
        {
            get { return _entitiesCount; }
            set
            {
                if (_entitiesCount == value) return;
                _entitiesCount = value;
                RaisePropertyChanged("EntitiesCount");
            }
        }

        public long PartitionCount
        {
            get { return partitionCount; }
            set
            {
                if (partitionCount == value) return;
                partitionCount = value;
                RaisePropertyChanged("PartitionCount");
            }
        }

        public long TableSize
        {
            get { return _tableSize; }
            set
            {
                if (_tableSize == value) return;
                _tableSize = value;
                RaisePropertyChanged("TableSize");
            }
        }

        public bool CanCalcEntitiesCount
        {
            get { return canCalcEntitiesCount; }
            set
            {
                if (canCalcEntitiesCount == value) return;
                canCalcEntitiesCount = value;
                RaisePropertyChanged("CanCalcEntitiesCount");
            }
        }

        public bool CanCalcTableSize
        {
            get { return canCalcTableSize; }
            set
            {
                if (canCalcTableSize == value) return;
                canCalcTableSize = value;
                RaisePropertyChanged("CanCalcTableSize");
            }
        }

        #region Background Loading

        public override void BackgroundLoading()
        {
            // GetPermissions makes a synchronous request to the service; only the policy
            // dictionary is kept from the result.
            var tablePermissions = Table.Table.GetPermissions();
            internalSAPs = tablePermissions.SharedAccessPolicies;
        }

        #endregion

        #region UI Refresh

        public override void UIRefresh()
        {
            // Clearing first keeps repeated refreshes from adding duplicate entries.
            SharedAccessPolicies.Clear();
            GroupPolicies.Clear();

            // The none entry is always first; GenerateUrlWithSASToken treats its key as no stored
            // policy.
            GroupPolicies.Add(
                new SharedAccessPolicyForTableViewModel(GroupPolicyConstants.None));

            foreach (var sap in internalSAPs)
            {
                SharedAccessPolicies.Add(
                    new SharedAccessPolicyForTableViewModel(sap.Key, sap.Value));

                // Each list gets its own instance, so edits to a policy in SharedAccessPolicies do
                // not reach GroupPolicies until the next refresh rebuilds it from the service.
                GroupPolicies.Add(
                    new SharedAccessPolicyForTableViewModel(sap.Key, sap.Value));
            }

            // The base refresh runs only after both lists are filled.
            base.UIRefresh();
        }

        #endregion

        public ObservableCollection<SharedAccessPolicyForTableViewModel> GroupPolicies
        {
            get { return collectionGroupPolicies; }
        }

        public SharedAccessPolicyForTableViewModel SelectedGroupPolicy
        {
            get { return selectedGroupPolicy; }
            set
            {
                if (selectedGroupPolicy == value) return;
                selectedGroupPolicy = value;
                RaisePropertyChanged("SelectedGroupPolicy");
            }
        }

        public ObservableCollection<SharedAccessPolicyForTableViewModel> SharedAccessPolicies
        {
            get { return collectionSAPs; }
        }

        public SharedAccessPolicyForTableViewModel SelectedSAP
        {
            get { return selectedSAP; }
            set
            {
                if (selectedSAP == value) return;
                selectedSAP = value;
                RaisePropertyChanged("SelectedSAP");
            }
        }

        public void AddSharedAccessPolicy()
        {
            // The key comes from the current count: with three policies listed the new one is
            // named "Key3", or the next number that no listed policy has, for example after a
            // removal.
            int index = collectionSAPs.Count;
            while (collectionSAPs.Any(sap => sap.Key == string.Format("Key{0}", index))) index++;
            string key = string.Format("Key{0}", index);
            collectionSAPs.Add(
                new SharedAccessPolicyForTableViewModel(key)
            );
        }

        /// <summary>
        /// Keeps the first policy for each key in list order and drops later ones with the same
        /// key. Example: Key0, Key1 and Key0 again give Key0 (the first) and Key1. That list goes
        /// to a permissions job started through the main view model.
        /// </summary>
        public void UpdateSharedAccessPolicies()
        {
            List<SharedAccessPolicyForTableViewModel> SAPs
                = new List<SharedAccessPolicyForTableViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                // SingleOrDefault cannot find two matches, because a key is added to SAPs only
                // when no entry already has it.
                var ExistingSAP = SAPs
                    .Where(sap => sap.Key == vmSAP.Key).SingleOrDefault();
                if (ExistingSAP == null)
                {
                    SAPs.Add(vmSAP);
                }
            }

            JobUpdateTablePermissionsViewModel Job
                = new JobUpdateTablePermissionsViewModel
                      {
                          Table = Table,
                          SharedAccessPolicies = SAPs
                      };
            ViewModelLocator.Main.AddJobAndRun(Job);
        }

        /// <summary>
        /// Builds the same deduplicated list as UpdateSharedAccessPolicies, but awaits
        /// AddJobAndRunAsync, so the returned task finishes only when that call's task does.
        /// </summary>
        public async Task UpdateSharedAccessPoliciesAsync()
        {
            List<SharedAccessPolicyForTableViewModel> SAPs
                = new List<SharedAccessPolicyForTableViewModel>();
            foreach (var vmSAP in collectionSAPs)
            {
                var ExistingSAP = SAPs
                    .Where(sap => sap.Key == vmSAP.Key).SingleOrDefault();
                if (ExistingSAP == null)
                {
                    SAPs.Add(vmSAP);
                }
            }

            JobUpdateTablePermissionsViewModel Job
                = new JobUpdateTablePermissionsViewModel
                      {
                          Table = Table,
                          SharedAccessPolicies = SAPs
                      };
            await ViewModelLocator.Main.AddJobAndRunAsync(Job);
        }

        public SharedAccessTablePermissions Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions == value) return;
                _permissions = value;
                RaisePropertyChanged("Permissions");
            }
        }

        public IPAddressOrRange IPAddressOrRange
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(StartIPAddress)
                    && !string.IsNullOrWhiteSpace(EndIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress, endIPAddress);
                }
                else if (!string.IsNullOrWhiteSpace(startIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress);
                }
                return null;
            }
        }

        public DateTime? SharedAccessStartTime
        {
            get { return sharedAccessStartTime; }
            set
            {
                if (sharedAccessStartTime == value) return;
                sharedAccessStartTime = value;
                RaisePropertyChanged("SharedAccessStartTime");
            }
        }

        public DateTime? SharedAccessExpiryTime
        {
            get { return sharedAccessExpiryTime; }
            set
            {
                if (sharedAccessExpiryTime == value) return;
                sharedAccessExpiryTime = value;
                RaisePropertyChanged("SharedAccessExpiryTime");
            }
        }

        public string UriWithSASToken
        {
            get { return uriWithSASToken; }
            set
            {
                if (uriWithSASToken == value) return;
                uriWithSASToken = value;
                RaisePropertyChanged("UriWithSASToken");
            }
        }

        public bool HttpsOnly
        {
            // A stored value of HttpsOrHttp counts as false here, the same as null.
            get
            {
                return protocols.HasValue
                       && protocols.Value == SharedAccessProtocol.HttpsOnly;
            }
            // True sets HttpsOnly; false sets no protocol restriction.
            set
            {
                protocols = value ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                RaisePropertyChanged("HttpsOnly");
            }
        }

        /// <summary>
        /// true when no protocol is set or when it is HttpsOrHttp. Setting true clears the
        /// restriction; setting false changes nothing.
        /// </summary>
        public bool HttpsOrHttp
        {
            get
            {
                return (!protocols.HasValue)
                       || protocols.Value == SharedAccessProtocol.HttpsOrHttp;
            }
            set
            {
                if (value)
                {
                    protocols = null;
                }
            }
        }

        public string StartIPAddress
        {
            get { return startIPAddress; }
            set
            {
                if (startIPAddress == value) return;
                startIPAddress = value;
                RaisePropertyChanged("StartIPAddress");
            }
        }

        public string EndIPAddress
        {
            get { return endIPAddress; }
            set
            {
                if (endIPAddress == value) return;
                endIPAddress = value;
                RaisePropertyChanged("EndIPAddress");
            }
        }

        /// <summary>
        /// The stored text is raw, but reads give null for null or whitespace and trim anything
        /// else, e.g. " p1 " reads as "p1". The three key getters below work the same way.
        /// </summary>
        public string StartPartitionKey
        {
            get
            {
                return
                    (string.IsNullOrWhiteSpace(startPartitionKey)) ?
                        null : startPartitionKey.Trim();
            }
            set
            {
                if (startPartitionKey == value) return;
                startPartitionKey = value;
                RaisePropertyChanged("StartPartitionKey");
            }
        }

        public string StartRowKey
        {
            get
            {
                return
                    (string.IsNullOrWhiteSpace(startRowKey)) ?
                        null : startRowKey.Trim();
            }
            set
            {
                if (startRowKey == value) return;
                startRowKey = value;
                RaisePropertyChanged("StartRowKey");
            }
        }

        public string EndPartitionKey
        {
            get
            {
                return
                    (string.IsNullOrWhiteSpace(endPartitionKey)) ?
                        null : endPartitionKey.Trim();
            }
            set
            {
                if (endPartitionKey == value) return;
                endPartitionKey = value;
                RaisePropertyChanged("EndPartitionKey");
            }
        }

        public string EndRowKey
        {
            get
            {
                return
                    (string.IsNullOrWhiteSpace(endRowKey)) ?
                        null : endRowKey.Trim();
            }
            set
            {
                if (endRowKey == value) return;
                endRowKey = value;
                RaisePropertyChanged("EndRowKey");
            }
        }

        public void GenerateUrlWithSASToken()
        {
            // The ad-hoc permissions and times are passed along with any stored policy identifier
            // chosen below, except those that the stored policy sets itself.
            SharedAccessTablePolicy policy = new SharedAccessTablePolicy
                                                 {
                                                     Permissions = Permissions,
                                                     SharedAccessExpiryTime = SharedAccessExpiryTime,
                                                     SharedAccessStartTime = SharedAccessStartTime,
                                                 };
            // No selection, or the none entry matched by an ordinal, case-sensitive comparison,
            // means no stored identifier is used.
            string groupPolicyIdentifier = (SelectedGroupPolicy == null || GroupPolicyConstants.None.Equals(SelectedGroupPolicy.Key, StringComparison.Ordinal))
                ? null : SelectedGroupPolicy.Key;
            // The service refuses a token that repeats a field of its stored policy.
            if (groupPolicyIdentifier != null)
            {
                // Example: a stored policy with Query and an expiry but no start time makes the
                // token send None as its permissions and no expiry, while keeping the ad-hoc start
                // time.
                if (SelectedGroupPolicy.Permissions != SharedAccessTablePermissions.None) policy.Permissions = SharedAccessTablePermissions.None;
                if (SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
            }

            // Blank key bounds go as null, and so do the protocol and IP range when they are not
            // set.
            UriWithSASToken =
                Table.GetUriWithSASToken(policy, groupPolicyIdentifier,
                                         StartPartitionKey, StartRowKey, EndPartitionKey, EndRowKey,
                                         protocols, IPAddressOrRange);
        }
    }
}
