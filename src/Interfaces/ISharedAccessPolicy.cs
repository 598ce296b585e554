/*
 * Add, update and remove operations over shared access policies, all taking no parameters.
 */
namespace AzureStorageManager.Interfaces
{
    interface ISharedAccessPolicy
    {
        void AddSharedAccessPolicy();
        void UpdateSharedAccessPolicies();
        void RemoveSharedAccessPolicy();
    }
}
