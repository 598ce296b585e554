using Microsoft.WindowsAzure.Storage;
using System;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels.Properties
{
    /// <summary>
    /// This class provides data properties to the Storage view.
    /// </summary>
    class StoragePropertiesViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with a 24 hour expiry, Blob and File services, Service resources and List
        /// permission; no start time, protocol restriction or IP range.
        /// </summary>
        public StoragePropertiesViewModel(StorageViewModel vmStorage)
        {
            Storage = vmStorage;
            // Computed once at construction, so a view model kept open counts the 24 hours from
            // creation, not from link generation.
            SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddHours(24);
            services = SharedAccessAccountServices.Blob | SharedAccessAccountServices.File;
            resourceTypes = SharedAccessAccountResourceTypes.Service;
            permissions = SharedAccessAccountPermissions.List;
        }

        /// <summary>
        /// Gets or private sets the parent view model.
        /// </summary>
        public StorageViewModel Storage { get; private set; }

        /// <summary>
        /// Shortcut to the parent's account; throws if Storage is null.
        /// </summary>
        public StorageAccountViewModel Account
        {
            get
            {
                return Storage.StorageAccount;
            }
        }

        /// <summary>
        /// Gets the configured IPAddress or IP Range for the SAS signature.
        /// </summary>
        public IPAddressOrRange IPAddressOrRange
        {
            // Both addresses give a range, a start address alone gives a single address, and
            // anything else gives null, so the policy carries no IP restriction.
            get
            {
                // A malformed address makes the constructor throw ArgumentException, so no token
                // is made without the restriction.
                // Only the end address set, with an empty start, falls through to null.
                if (!string.IsNullOrWhiteSpace(StartIPAddress) && !string.IsNullOrWhiteSpace(EndIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress, endIPAddress);
                }
                else if (!string.IsNullOrWhiteSpace(startIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress);
                }
                else
                {
                    return null;
                }
            }
        }


        #region Shared Access Signature Configuration Properties
        /// <summary>
        /// Flag fields edited bit by bit through the toggle properties below; the read-only
        /// properties expose them to GenerateUriWithSAS.
        /// </summary>
        SharedAccessAccountPermissions permissions;
        /// <summary>
        /// Null means no protocol restriction, which the HttpsOrHttp property reports as true.
        /// </summary>
        SharedAccessProtocol? protocols;
        SharedAccessAccountResourceTypes resourceTypes;
        SharedAccessAccountServices services;
        DateTimeOffset? startTime, expiryTime;
        string startIPAddress, endIPAddress;

        /// <summary>
        /// Gets the configured permissions for the SAS signature.
        /// </summary>
        public SharedAccessAccountPermissions Permissions
        {
            get { return permissions; }
        }

        /// <summary>
        /// Gets the configured protocols for the SAS signature.
        /// </summary>
        public SharedAccessProtocol? Protocols
        {
            get { return protocols; }
        }

        /// <summary>
        /// Gets the configured resource types for the SAS signature.
        /// </summary>
        public SharedAccessAccountResourceTypes ResourceTypes
        {
            get { return resourceTypes; }
        }

        /// <summary>
        /// Gets the configured services for the SAS signature.
        /// </summary>
        public SharedAccessAccountServices Services
        {
            get { return services; }
        }

        /// <summary>
        /// Gets or sets the configured expiration time for the SAS signature.
        /// </summary>
        public DateTimeOffset? SharedAccessExpiryTime
        {
            get { return expiryTime; }
            set
            {
                expiryTime = value;
                RaisePropertyChanged("SharedAccessExpiryTime");
            }
        }

        /// <summary>
        /// Gets or sets the configured start time for the SAS signature.
        /// </summary>
        public DateTimeOffset? SharedAccessStartTime
        {
            get { return startTime; }
            set
            {
                startTime = value;
                RaisePropertyChanged("SharedAccessStartTime");
            }
        }

        /// <summary>
        /// Gets or sets the configured start (or single) IP address for the SAS signature.
        /// </summary>
        public string StartIPAddress
        {
            get { return startIPAddress; }
            set
            {
                if (startIPAddress == value)
                    return;

                startIPAddress = value;
                RaisePropertyChanged("StartIPAddress");
            }
        }

        /// <summary>
        /// Gets or sets the end IP address for the SAS signature.
        /// </summary>
        public string EndIPAddress
        {
            get { return endIPAddress; }
            set
            {
                if (endIPAddress == value)
                    return;

                endIPAddress = value;
                RaisePropertyChanged("EndIPAddress");
            }
        }
        #endregion Shared Access Signature Configuration

        /// <summary>
        /// Gets or sets whether HTTPS only is permitted on the SAS signature.
        /// </summary>
        public bool HttpsOnly
        {
            get
            {
                // True only when a value is present and has the HttpsOnly bit.
                return protocols.HasValue && (protocols.Value & SharedAccessProtocol.HttpsOnly) == SharedAccessProtocol.HttpsOnly;
            }
            // True sets HttpsOnly; false sets no protocol restriction.
            set
            {
                protocols = value ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                RaisePropertyChanged("HttpsOnly");
            }
        }

        /// <summary>
        /// Gets or sets whether HTTPS or HTTP is permitted on the SAS signature.
        /// </summary>
        public bool HttpsOrHttp
        {
            get
            {
                // A null protocol counts as HTTPS or HTTP.
                return !this.protocols.HasValue || (this.protocols.Value & SharedAccessProtocol.HttpsOrHttp) == SharedAccessProtocol.HttpsOrHttp;
            }
            set
            {
                // Only a true value does anything; setting false leaves the protocol unchanged.
                if (value)
                    protocols = null;
                RaisePropertyChanged("HttpsOnly");
            }
        }

        /// <summary>
        /// Gets or sets whether azure blob services are permitted on the SAS signature.
        /// </summary>
        public bool Blob
        {
            // The service, permission and resource-type setters below all ignore the assigned
            // value and XOR their bit, so each set toggles it. Setting true twice clears the flag;
            // they rely on the binding writing only on a real change.
            get { return (this.Services & SharedAccessAccountServices.Blob) == SharedAccessAccountServices.Blob; }
            set
            {
                // Example: services Blob|File, setting Blob gives File alone.
                this.services ^= SharedAccessAccountServices.Blob;
                RaisePropertyChanged("Blob");
            }
        }
        /// <summary>
        /// Gets or sets whether azure file services are permitted on the SAS signature.
        /// </summary>
        public bool File
        {
            get { return (this.Services & SharedAccessAccountServices.File) == SharedAccessAccountServices.File; }
            set
            {
                this.services ^= SharedAccessAccountServices.File;
                RaisePropertyChanged("File");
            }
        }
        /// <summary>
        /// Gets or sets whether azure queue services are permitted on the SAS signature.
        /// </summary>
        public bool Queue
        {
            get { return (this.Services & SharedAccessAccountServices.Queue) == SharedAccessAccountServices.Queue; }
            set
            {
                this.services ^= SharedAccessAccountServices.Queue;
                RaisePropertyChanged("Queue");
            }
        }
        /// <summary>
        /// Gets or sets whether azure table services are permitted on the SAS signature.
        /// </summary>
        public bool Table
        {
            get { return (this.Services & SharedAccessAccountServices.Table) == SharedAccessAccountServices.Table; }
            set
            {
                this.services ^= SharedAccessAccountServices.Table;
                RaisePropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets or sets whether reading is permitted on the SAS signature.
        /// </summary>
        public bool CanRead
        {
            // With the default List permission, a first set of CanRead gives List|Read.
            get { return (this.Permissions & SharedAccessAccountPermissions.Read) == SharedAccessAccountPermissions.Read; }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Read;
                RaisePropertyChanged("CanRead");
            }
        }
        /// <summary>
        /// Gets or sets whether writing is permitted on the SAS signature.
        /// </summary>
        public bool CanWrite
        {
            get { return SharedAccessAccountPermissions.Write == (SharedAccessAccountPermissions.Write & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Write;
                RaisePropertyChanged("CanWrite");
            }
        }
        /// <summary>
        /// Gets or sets whether listing is permitted on the SAS signature.
        /// </summary>
        public bool CanList
        {
            get { return SharedAccessAccountPermissions.List == (SharedAccessAccountPermissions.List & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.List;
                RaisePropertyChanged("CanList");
            }
        }
        /// <summary>
        /// Gets or sets whether deleting is permitted on the SAS signature.
        /// </summary>
        public bool CanDelete
        {
            get { return SharedAccessAccountPermissions.Delete == (SharedAccessAccountPermissions.Delete & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Delete;
                RaisePropertyChanged("CanDelete");
            }
        }
        /// <summary>
        /// Gets or sets whether adding is permitted on the SAS signature.
        /// </summary>
        public bool CanAdd
        {
            get { return SharedAccessAccountPermissions.Add == (SharedAccessAccountPermissions.Add & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Add;
                RaisePropertyChanged("CanAdd");
            }
        }
        /// <summary>
        /// Gets or sets whether creating is permitted on the SAS signature.
        /// </summary>
        public bool CanCreate
        {
            get { return SharedAccessAccountPermissions.Create == (SharedAccessAccountPermissions.Create & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Create;
                RaisePropertyChanged("CanCreate");
            }
        }
        /// <summary>
        /// Gets or sets whether update operations are permitted on the SAS signature.
        /// </summary>
        public bool CanUpdate
        {
            get { return SharedAccessAccountPermissions.Update == (SharedAccessAccountPermissions.Update & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.Update;
                RaisePropertyChanged("CanUpdate");
            }
        }
        /// <summary>
        /// Gets or sets whether message processing is permitted on the SAS signature.
        /// </summary>
        public bool CanProcessMessages
        {
            get { return SharedAccessAccountPermissions.ProcessMessages == (SharedAccessAccountPermissions.ProcessMessages & Permissions); }
            set
            {
                this.permissions ^= SharedAccessAccountPermissions.ProcessMessages;
                RaisePropertyChanged("CanProcessMessages");
            }
        }

        /// <summary>
        /// Gets or sets whether service resources are permitted on the SAS signature.
        /// </summary>
        public bool Service
        {
            // Service is on by default, so the first set of this property turns it off.
            get { return (this.ResourceTypes & SharedAccessAccountResourceTypes.Service) == SharedAccessAccountResourceTypes.Service; }
            set
            {
                this.resourceTypes ^= SharedAccessAccountResourceTypes.Service;
                RaisePropertyChanged("Service");
            }
        }
        /// <summary>
        /// Gets or sets whether container resources are permitted on the SAS signature.
        /// </summary>
        public bool Container
        {
            get { return (this.ResourceTypes & SharedAccessAccountResourceTypes.Container) == SharedAccessAccountResourceTypes.Container; }
            set
            {
                this.resourceTypes ^= SharedAccessAccountResourceTypes.Container;
                RaisePropertyChanged("Container");
            }
        }
        /// <summary>
        /// Gets or sets whether object resources are permitted on the SAS signature.
        /// </summary>
        public bool Object
        {
            get { return (this.ResourceTypes & SharedAccessAccountResourceTypes.Object) == SharedAccessAccountResourceTypes.Object; }
            set
            {
                this.resourceTypes ^= SharedAccessAccountResourceTypes.Object;
                RaisePropertyChanged("Object");
            }
        }

        /// <summary>
        /// Generates account level SAS uri.
        /// </summary>
        public void GenerateUriWithSAS()
        {
            // Copies the current settings at the moment of the call; later changes need a new call
            // to update the link.
            SharedAccessAccountPolicy policy = new SharedAccessAccountPolicy()
            {
                IPAddressOrRange = IPAddressOrRange,
                Permissions = Permissions,
                Protocols = Protocols,
                ResourceTypes = ResourceTypes,
                SharedAccessExpiryTime = SharedAccessExpiryTime,
                Services = Services,
                SharedAccessStartTime = SharedAccessStartTime
            };
            // Setting the property raises change notification only when the token string differs.
            this.UriWithSASToken = Storage.GetAccountSAS(policy);
        }

        string uriWithSASToken;
        public string UriWithSASToken
        {
            get
            {
                return uriWithSASToken;
            }
            set
            {
                if (uriWithSASToken == value)
                    return;
                uriWithSASToken = value;
                RaisePropertyChanged("UriWithSASToken");
            }
        }
    }
}
