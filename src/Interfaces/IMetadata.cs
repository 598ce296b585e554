/*
 * Lets an object take a new set of metadata as key-value strings.
 */
using System.Collections.Generic;

namespace AzureStorageManager.Interfaces
{
    interface IMetadata
    {
        void UpdateMetadata(Dictionary<string, string> dicMetadata);
    }
}
