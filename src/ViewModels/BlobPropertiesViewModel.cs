/*
 * Backs a details view of one blob. It loads the blob's properties, length and metadata, builds a
 * shared access signature URI, and queues metadata updates as a job. BackgroundLoading refreshes
 * attributes before filling the lists and sizes. GroupPolicies borrows the enclosing container's
 * stored access policies, and GenerateUriWithSASToken uses the selected one to decide which fields
 * the token itself carries. Each settable property raises a change notification only when its
 * value actually changes.
 */
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels
{
    internal class BlobPropertiesViewModel : Properties.BlobPropertiesViewModelBase
    {
        private long blobLength = 0;
        private bool canCalcBillableSize = false;
        /// <summary>
        /// Starts at -1. BackgroundLoading replaces it with the length only for blobs that are not
        /// page blobs, so a page blob keeps -1 unless BillableSize is set elsewhere.
        /// </summary>
        private long _billableSize = -1;

        /// <summary>
        /// Holds the same collection object the container exposes, assigned on the first read of
        /// GroupPolicies.
        /// </summary>
        protected ObservableCollection<SharedAccessPolicyForContainerViewModel> collectionGroupPolicies;
        private SharedAccessPolicyForContainerViewModel selectedGroupPolicy;

        public BlobPropertiesViewModel(CloudFileViewModel vmBlob)
        {
            Blob = vmBlob;
            // Only page blobs start with CanCalcBillableSize true, and the setter can still change
            // the flag later.
            canCalcBillableSize = vmBlob is PageBlobViewModel;            
        }

        /// <summary>
        /// Gets the blob whose properties will be displayed.
        /// </summary>
        public CloudFileViewModel Blob { get; private set; }

        /// <summary>
        /// Gets or sets the length of the blob.
        /// </summary>
        public long BlobLength
        {
            get
            {
                return blobLength;
            }
            set
            {
                // An equal value returns early so bindings are not notified of an assignment that
                // changes nothing. The other setters follow the same pattern.
                if (blobLength == value)
                {
                    return;
                }

                blobLength = value;
                RaisePropertyChanged("BlobLength");
            }
        }

        /// <summary>
        /// Gets or sets the page blob's billable size.
        /// </summary>
        public long BillableSize
        {
            get
            {
                return _billableSize;
            }

            set
            {
                if (_billableSize == value)
                {
                    return;
                }

                _billableSize = value;
                RaisePropertyChanged("BillableSize");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to calc billable size.
        /// </summary>
        public bool CanCalcBillableSize
        {
            get
            {
                return canCalcBillableSize;
            }

            set
            {
                if (canCalcBillableSize == value)
                {
                    return;
                }

                canCalcBillableSize = value;
                RaisePropertyChanged("CanCalcBillableSize");
            }
        }

        public ObservableCollection<SharedAccessPolicyForContainerViewModel> GroupPolicies
        {
            get
            {
                // This is resolved once. The first read follows Parent links up from the blob,
                // through any intermediate tree items, to the nearest ContainerViewModel and keeps
                // that container's GroupPolicies.
                if (collectionGroupPolicies == null)
                {
                    TreeItemViewModel ancestor = Blob.Parent;
                    while (!(ancestor is ContainerViewModel))
                    {
                        ancestor = ancestor.Parent;
                    }

                    if (ancestor is ContainerViewModel)
                    {
                        ContainerViewModel vmContainer = ancestor as ContainerViewModel;
                        collectionGroupPolicies = vmContainer.Properties.GroupPolicies;
                    }
                }

                return collectionGroupPolicies;
            }
        }

        public SharedAccessPolicyForContainerViewModel SelectedGroupPolicy
        {
            get
            {
                return selectedGroupPolicy;
            }
            set
            {
                if (selectedGroupPolicy == value)
                {
                    return;
                }

                selectedGroupPolicy = value;
                RaisePropertyChanged("SelectedGroupPolicy");
            }
        }

        public override void BackgroundLoading()
        {
            // The list is cleared first so a repeated load replaces the earlier property entries
            // instead of adding to them.
            this.lstProperties.Clear();
            // The attributes are fetched first, so properties, length and metadata are all read
            // as they stand on the service.
            Blob.FetchAttributes();
            Microsoft.WindowsAzure.Storage.Blob.BlobProperties blobProperties = Blob.Properties;

            ListProperties(blobProperties);

            // For any blob that is not a page blob, the billable size is simply its length. A page
            // blob's value is left as it was.
            if (!(Blob is PageBlobViewModel))
            {
                BillableSize = blobProperties.Length;
            }

            BlobLength = blobProperties.Length;

            ListMetadata(Blob.Metadata);
        }

        public string GetUriWithSASToken(SharedAccessBlobPolicy policy, SharedAccessBlobHeaders headers, string groupPolicyIdentifier, Microsoft.WindowsAzure.Storage.SharedAccessProtocol? protocols, Microsoft.WindowsAzure.Storage.IPAddressOrRange ipAddressOrRange)
        {
            // Passes every argument straight to the blob view model, which produces the signed
            // URI.
            return this.Blob.GetUriWithSASToken(policy, headers, groupPolicyIdentifier, protocols, ipAddressOrRange);
        }

        public override void GenerateUriWithSASToken()
        {
            // Having no selection and choosing the None entry both give a null identifier, which
            // selects the ad hoc policy below.
            string groupPolicyIdentifier = SelectedGroupPolicy == null || GroupPolicyConstants.None.Equals(SelectedGroupPolicy.Key) ? null : SelectedGroupPolicy.Key;
            SharedAccessBlobPolicy policy = null;

            // An identifier made only of whitespace also takes this path, so it is never sent as a
            // policy name.
            if (String.IsNullOrWhiteSpace(groupPolicyIdentifier))
            {
                policy = new SharedAccessBlobPolicy()
                {
                    Permissions = this.Permissions,
                    SharedAccessExpiryTime = this.SharedAccessExpiryTime,
                    SharedAccessStartTime = this.SharedAccessStartTime
                };
                // The token carries the permissions and both times from this view, plus the
                // protocol and IP range settings, with no response headers.
                this.UriWithSASToken = GetUriWithSASToken(policy, null, null, protocols, IPAddressOrRange);
            }
            else
            {
                // Permissions are left out so they come from the stored access policy. Start and
                // expiry go into the token where the stored policy has none, as the service
                // refuses a token that repeats a field of its stored policy.
                policy = new SharedAccessBlobPolicy()
                {
                    SharedAccessExpiryTime = this.SharedAccessExpiryTime,
                    SharedAccessStartTime = this.SharedAccessStartTime                    
                };
                // Example: a stored policy with an expiry but no start leaves only this view's
                // start time in the token.
                if (SelectedGroupPolicy.SharedAccessExpiryTime != null) policy.SharedAccessExpiryTime = null;
                if (SelectedGroupPolicy.SharedAccessStartTime != null) policy.SharedAccessStartTime = null;
                this.UriWithSASToken = GetUriWithSASToken(policy, null, groupPolicyIdentifier, protocols, IPAddressOrRange);
            }            
        }

        public async override System.Threading.Tasks.Task UpdateMetadata()
        {
            Dictionary<string, string> dicMetadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (MetadataViewModel mdVM in Metadata)
            {
                // Rows with a blank key or a blank value are dropped, and only the key is trimmed.
                // Example: (" a ","1"), ("A","2"), ("b","") gives just a=1.
                if (!String.IsNullOrWhiteSpace(mdVM.Key) && !String.IsNullOrWhiteSpace(mdVM.Value))
                {
                    string key = mdVM.Key.Trim();
                    // When keys repeat after trimming, the first row wins. Metadata names ignore
                    // case, so of "a" and "A" only the first is kept.
                    if (!dicMetadata.ContainsKey(key))
                    {
                        dicMetadata.Add(key, mdVM.Value);
                    }                                            
                }                
            }

            AzureStorageManager.ViewModels.Jobs.JobUpdateBlobMetadataViewModel jobUpdateBlobMetadataVM = new Jobs.JobUpdateBlobMetadataViewModel()
            {
                Blob = this.Blob,
                Metadata = dicMetadata
            };

            // Awaits the main view model's AddJobAndRunAsync with the job. This method itself
            // sends nothing to the service.
            await ViewModelLocator.Main.AddJobAndRunAsync(jobUpdateBlobMetadataVM);
        }
    }
}
