/*
 * Holds the shared settings used to build a shared-access link for a blob or container:
 * permissions, start and expiry times, a protocol restriction and an optional IP address or range.
 * A derived class implements GenerateUriWithSASToken, which reads these settings and writes the
 * finished link to UriWithSASToken. Each setter skips unchanged values and raises PropertyChanged,
 * so bound controls stay in step. HttpsOnly and HttpsOrHttp share the protected protocols field
 * rather than keeping two flags.
 */
using System;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels.Properties
{
    abstract class BlobPropertiesViewModelBase : PropertiesViewModel
    {
        
        /// <summary>
        /// The default is set in the constructor to read plus list, so a new link can read and
        /// enumerate but not write.
        /// </summary>
        SharedAccessBlobPermissions _permissions;
        public SharedAccessBlobPermissions Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions == value) return;
                _permissions = value;
                RaisePropertyChanged("Permissions");
            }
        }

        #region StartTime

        /// <summary>
        /// Null leaves the start time off the link.
        /// </summary>
        DateTime? sharedAccessStartTime;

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

        #endregion

        #region ExpiryTime

        /// <summary>
        /// The expiry is one day after the moment of construction, in UTC. The start time stays
        /// null, and the protocol and IP fields stay empty until the user sets them.
        /// </summary>
        public BlobPropertiesViewModelBase()
        {
            Permissions = SharedAccessBlobPermissions.Read | SharedAccessBlobPermissions.List;
            SharedAccessExpiryTime = DateTime.UtcNow.AddDays(1);
        }

        /// <summary>
        /// Set to one day ahead by the constructor; it is not refreshed if the view model lives
        /// longer.
        /// </summary>
        DateTime? sharedAccessExpiryTime;

        public abstract void GenerateUriWithSASToken();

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
        #endregion

        #region UriWithSASToken

        string uriWithSASToken;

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
        #endregion

        #region HttpsOnly
        /// <summary>
        /// Null means no restriction. This class only ever assigns null or HttpsOnly, so while that
        /// holds HttpsOrHttp is the exact opposite of HttpsOnly.
        /// </summary>
        protected SharedAccessProtocol? protocols;

        public bool HttpsOnly
        {
            // For example, null gives false and HttpsOnly gives true.
            get
            {
                return protocols != null && (protocols.Value & SharedAccessProtocol.HttpsOnly) == SharedAccessProtocol.HttpsOnly;
            }
            // True restricts the link to HTTPS; false removes the restriction.
            set
            {
                protocols = value ? SharedAccessProtocol.HttpsOnly : (SharedAccessProtocol?)null;
                RaisePropertyChanged("HttpsOnly");
            }
        }
        #endregion

        #region HttpsOrHttp

        /// <summary>
        /// Made to be bound as the second of two choices alongside HttpsOnly, and it reads the same
        /// field.
        /// </summary>
        public bool HttpsOrHttp
        {
            get
            {
                return protocols == null || (protocols.Value & SharedAccessProtocol.HttpsOrHttp) == SharedAccessProtocol.HttpsOrHttp;
            }
            // Only true does anything: it clears the restriction. False leaves protocols as it is,
            // so a choice is switched off by setting HttpsOnly to true instead.
            set
            {
                if (value)
                    protocols = null;
            }
        }
        #endregion

        #region IPAddressOrRange
        /// <summary>
        /// Both addresses give a range, only a start gives a single address, and otherwise null.
        /// Text that fails to parse as an address throws ArgumentException, so no link is made.
        /// </summary>
        public IPAddressOrRange IPAddressOrRange
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.StartIPAddress) && !string.IsNullOrWhiteSpace(this.EndIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress, endIPAddress);
                }
                else if (!string.IsNullOrWhiteSpace(this.startIPAddress))
                {
                    return new IPAddressOrRange(startIPAddress);
                }
                return null;
            }
        }
        #endregion

        #region StartIPAddress

        /// <summary>
        /// Kept as raw text, and only parsed when IPAddressOrRange is read.
        /// </summary>
        string startIPAddress;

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
        #endregion

        #region EndIPAddress

        string endIPAddress;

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
        #endregion

    }
}
