/*
 * Loads and edits a blob container's properties, metadata, public access level and stored access
 * policies, and builds signed links to the container. BackgroundLoading fetches attributes and
 * permissions from the service into plain lists and fields. UIRefresh later copies them into the
 * bound collections, so the refresh expects a load to have run first. No change is written
 * directly: metadata, access type and access policy edits are each sent as a job through
 * ViewModelLocator.Main, and size calculation is queued as a background job. The signing inputs
 * other than the group policy come from inherited base properties.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.ViewModels.BackgroundJobs;
using AzureStorageManager.ViewModels.Jobs;
using AzureStorageManager.ViewModels.Jobs.Permissions;
using AzureStorageManager.ViewModels.Properties;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AzureStorageManager.ViewModels
{
    class ContainerPropertiesViewModel : BlobPropertiesViewModelBase
    {
        public ContainerPropertiesViewModel(ContainerViewModel vmContainer)
        {
            // The wrapped container supplies the display name and, through its Container property,
            // the storage client object used for every service call here.
            this.Container = vmContainer;
        }

        /// <summary>
        /// Gets or sets Container
        /// </summary>
        public ContainerViewModel Container { get; set; }

        public override string Name
        {
            get { return this.Container.Name; }
        }

        public override void BackgroundLoading()
        {
            // Clearing first keeps a reload from stacking a second copy of each property row,
            // since ListProperties appends.
            this.lstProperties.Clear();

            var cloudContainer = this.Container.Container;
            // FetchAttributes refreshes Properties and Metadata from the service before they are
            // read below.
            cloudContainer.FetchAttributes();
            // Permissions come from a separate request. Their stored policies are kept raw in
            // internalSAPs and are turned into rows only by UIRefresh.
            var perm = cloudContainer.GetPermissions();
            this.AccessType = perm.PublicAccess; 
            this.ListSharedAccessPloicies(perm.SharedAccessPolicies);
            this.ListProperties(cloudContainer.Properties);
            this.ListMetadata(cloudContainer.Metadata);
        }

        public string GetUriWithSASToken(SharedAccessBlobPolicy policy
            , string groupPolicyIdentifier
            , SharedAccessProtocol? protocols
            , IPAddressOrRange ipAddressOrRange)
        {
            var cloudContainer = this.Container.Container;
            var sig = cloudContainer.GetSharedAccessSignature(policy, groupPolicyIdentifier, protocols, ipAddressOrRange);
            // The appended restype=container and comp=list turn the signed link into a request
            // that lists the container's blobs rather than one for the container itself.
            return cloudContainer.Uri.ToString() + sig + "&comp=list&restype=container";
        }

        public override void GenerateUriWithSASToken()
        {
            var policy = new SharedAccessBlobPolicy
            {
                SharedAccessExpiryTime = SharedAccessExpiryTime,
                SharedAccessStartTime = SharedAccessStartTime,
                Permissions = this.Permissions
            };

            // No selection, or the None entry, means no stored policy is referenced; otherwise the
            // token names the policy by its key.
            string groupPolicyIdentifier = this.SelectedGroupPolicy == null || this.SelectedGroupPolicy.Key == GroupPolicyConstants.None ? null : this.SelectedGroupPolicy.Key;
            // The service refuses a token that repeats a field of its stored policy.
            if (groupPolicyIdentifier != null)
            {
                if (this.SelectedGroupPolicy.Permissions != SharedAccessBlobPermissions.None) policy.Permissions = SharedAccessBlobPermissions.None;
                if (this.SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (this.SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
            }

            UriWithSASToken = this.GetUriWithSASToken(policy,
                groupPolicyIdentifier,
                protocols,
                this.IPAddressOrRange);
        }

        public override async Task UpdateMetadata()
        {
            var metadata = GetEditedMetadata();

            // Only the metadata is set on the job; GetEditedMetadata has already dropped blank
            // rows and repeated keys.
            var job = new JobUpdateContainerMetadataViewModel()
            {
                Container = this.Container,
                Metadata = metadata
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }

        /// <summary>
        /// Results of a size calculation; each setter raises change notification only when the
        /// value actually changes.
        /// </summary>
        private long blobsCount;

        /// <summary>
        /// Gets or sets BlobsCount
        /// </summary>
        public long BlobsCount
        {
            get { return blobsCount; }
            set
            {
                if (blobsCount == value)
                    return;
                blobsCount = value;
                RaisePropertyChanged(@"BlobsCount");
            }
        }

        private long totalSize;

        public long TotalSize
        {
            get { return totalSize; }
            set
            {
                if (totalSize == value)
                    return;
                totalSize = value;
                RaisePropertyChanged(@"TotalSize");
            }
        }

        private long billableSize;

        public long BillableSize
        {
            get { return billableSize; }
            set
            {
                if (billableSize == value)
                    return;
                billableSize = value;
                RaisePropertyChanged(@"BillableSize");
            }
        }

        private bool calcBillableSize;

        public bool CalcBillableSize
        {
            get { return calcBillableSize; }
            set
            {
                if (calcBillableSize == value)
                    return;
                calcBillableSize = value;
                RaisePropertyChanged(@"CalcBillableSize");
            }
        }

        /// <summary>
        /// Starts true, so a calculation can be requested before any has run.
        /// </summary>
        private bool canCalc = true;

        public bool CanCalc
        {
            get { return canCalc; }
            set
            {
                if (canCalc == value)
                    return;
                canCalc = value;
                RaisePropertyChanged(@"CanCalc");
            }
        }

        public void Calc()
        {
            // The billable flag is read when the job is created, so changing it afterwards does
            // not affect this queued run; the job is handed this instance as ContainerProperties.
            JobCalcContainerSizeViewModel job = new JobCalcContainerSizeViewModel()
            {
                CalcBillableSize = this.CalcBillableSize,
                ContainerProperties = this
            };

            // This job is queued, while the update jobs in this class are added and run through
            // ViewModelLocator.Main.
            job.QueueJob();
        }

        /// <summary>
        /// Two lists of policy rows: the group policies feed the signing picker, and the SAPs are
        /// the editable stored policies. UIRefresh rebuilds both.
        /// </summary>
        protected ObservableCollection<SharedAccessPolicyForContainerViewModel> collectionGroupPolicies = new ObservableCollection<SharedAccessPolicyForContainerViewModel>();
        protected ObservableCollection<SharedAccessPolicyForContainerViewModel> collectionSAPs = new ObservableCollection<SharedAccessPolicyForContainerViewModel>();

        private BlobContainerPublicAccessType _accessType;
        public BlobContainerPublicAccessType AccessType
        {
            get { return this._accessType; }
            set
            {
                if (this._accessType == value)
                    return;
                this._accessType = value;
                RaisePropertyChanged(@"AccessType");
            }
        }

        public ObservableCollection<SharedAccessPolicyForContainerViewModel> GroupPolicies
        {
            get { return this.collectionGroupPolicies; }
        }

        private SharedAccessPolicyForContainerViewModel selectedGroupPolicy;

        public SharedAccessPolicyForContainerViewModel SelectedGroupPolicy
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

        public ObservableCollection<SharedAccessPolicyForContainerViewModel> SharedAccessPolicies
        {
            get { return this.collectionSAPs; }
        }

        private SharedAccessPolicyForContainerViewModel selectedSAP;

        public SharedAccessPolicyForContainerViewModel SelectedSAP
        {
            get { return this.selectedSAP; }
            set
            {
                if (this.selectedSAP == value)
                    return;
                this.selectedSAP = value;
                RaisePropertyChanged(@"SelectedSAP");
            }
        }

        /// <summary>
        /// Raw policies from the last BackgroundLoading; null until a load has run.
        /// </summary>
        protected SharedAccessBlobPolicies internalSAPs = null;

        protected void ListSharedAccessPloicies(SharedAccessBlobPolicies policies)
        {
            this.internalSAPs = policies;
        }

        public override void UIRefresh()
        {
            this.collectionSAPs.Clear();
            this.collectionGroupPolicies.Clear();

            // The None entry comes first so the picker can select no stored policy, and
            // GenerateUriWithSASToken treats its key as no policy.
            this.collectionGroupPolicies.Add(new SharedAccessPolicyForContainerViewModel(GroupPolicyConstants.None, null));

            foreach (var sap in this.internalSAPs)
            {
                // Each policy gets separate row objects in the two lists, so editing a
                // stored-policy row does not change the entry shown in the group-policy picker.
                this.collectionSAPs.Add(new SharedAccessPolicyForContainerViewModel(sap.Key, sap.Value));
                this.collectionGroupPolicies.Add(new SharedAccessPolicyForContainerViewModel(sap.Key, sap.Value));
            }

            base.UIRefresh();
        }

        internal void AddSharedAccessPolicy()
        {
            // The default name comes from the row count: with two policies the new key is "Key3",
            // or the next number that no listed policy has.
            var index = this.collectionSAPs.Count + 1;
            while (this.collectionSAPs.Any(sap => sap.Key == string.Format(@"Key{0}", index))) index++;
            var key = string.Format(@"Key{0}", index);
            this.collectionSAPs.Add(new SharedAccessPolicyForContainerViewModel(key, null));
        }

        internal void UpdateSharedAccessPolicies()
        {
            // Rows are reduced to the first row per key before sending: for rows Key1, Key2, Key1,
            // only the first Key1 and the Key2 row are sent.
            List<SharedAccessPolicyForContainerViewModel> sapToUpdate = new List<SharedAccessPolicyForContainerViewModel>();
            foreach (var vmSAP in this.collectionSAPs)
            {
                var oldSAP = sapToUpdate.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault();
                if (oldSAP == null)
                {
                    sapToUpdate.Add(vmSAP);
                }
            }

            // The job gets the full set of remaining rows rather than only the edited ones, and no
            // public access type is set on it.
            JobUpdateContainerPermissionsViewModel vmJob = new JobUpdateContainerPermissionsViewModel()
                {
                    Container = this.Container,
                    SharedAccessPolicies = sapToUpdate
                };

            ViewModelLocator.Main.AddJobAndRun(vmJob);
        }

        internal async Task UpdateSharedAccessPoliciesAsync()
        {
            // Same key reduction as UpdateSharedAccessPolicies; this version awaits the job
            // instead of starting it and returning.
            List<SharedAccessPolicyForContainerViewModel> sapToUpdate = new List<SharedAccessPolicyForContainerViewModel>();
            foreach (var vmSAP in this.collectionSAPs)
            {
                var oldSAP = sapToUpdate.Where(sap => sap.Key == vmSAP.Key).SingleOrDefault();
                if (oldSAP == null)
                {
                    sapToUpdate.Add(vmSAP);
                }
            }


            JobUpdateContainerPermissionsViewModel vmJob = new JobUpdateContainerPermissionsViewModel()
            {
                Container = this.Container,
                SharedAccessPolicies = sapToUpdate
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(vmJob);
        }

        public async Task UpdateAccessType()
        {
            // Only PublicAccessType is set on this job, taken from the AccessType value currently
            // bound.
            JobUpdateContainerPermissionsViewModel vmJob = new JobUpdateContainerPermissionsViewModel()
            {
                Container = this.Container,
                PublicAccessType = AccessType
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(vmJob);
        }
    }
}
