/*
 * Builds, once per process, an observable list of every BlobContainerPublicAccessType value for
 * binding, in the order Enum.GetValues returns them.
 */
using System;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.ObjectModel;

namespace AzureStorageManager.Common
{
    class ContainerAccessTypes
    {
        /// <summary>
        /// Only the static constructor fills it, and every read of AccessTypes returns this same
        /// instance, so any change made through it is seen by all readers.
        /// </summary>
        private static ObservableCollection<BlobContainerPublicAccessType> _AccessTypes;

        static ContainerAccessTypes()
        {
            _AccessTypes = new ObservableCollection<BlobContainerPublicAccessType>();

            // Enum.GetValues yields boxed values, hence the cast back to the enum type.
            foreach (var accessType in Enum.GetValues(typeof(BlobContainerPublicAccessType)))
            {
                _AccessTypes.Add((BlobContainerPublicAccessType)accessType);
            }
        }

        public static ObservableCollection<BlobContainerPublicAccessType> AccessTypes
        {
            get
            {
                return _AccessTypes;
            }
        }
    }
}
