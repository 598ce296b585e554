/*
 * Names three help topics that callers can choose between by enum value.
 */
using System.Windows;
using System.Windows.Controls;


namespace AzureStorageManager.UIControls
{
    public enum HelpTypes
    {
        Introduction,
        StorageAccount,
        ServiceType
    }
}
