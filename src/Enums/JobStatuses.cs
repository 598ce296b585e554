/*
 * Job states; None, as value 0, is what an unset field holds.
 */
namespace AzureStorageManager.Enums
{
    enum JobStatuses
    {
        None,
        NotStarted,
        Running,
        Failed,
        Passed,
        Completed,
    }
}
