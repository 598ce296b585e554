/*
 * Common base for snapshot-creation jobs whose queued work items are strings.
 */
namespace AzureStorageManager.ViewModels.Jobs.Snapshots
{
    abstract class JobCreateSnapshotsViewModel : MultiplyThreadJobViewModel<string>
    {
    }
}
