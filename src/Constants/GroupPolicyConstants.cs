/*
 * Holds one shared constant, the label "(None)".
 */
namespace AzureStorageManager.Constants
{
    class GroupPolicyConstants
    {
        public const string None = "(None)";
    }
}
