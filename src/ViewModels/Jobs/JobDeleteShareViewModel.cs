/*
 * Deletes a file share if it still exists. It then removes the share's view model from the parent
 * files view model's Shares through the UI dispatcher. The removal is queued only after the
 * service call returns, so a failed delete leaves the share listed.
 */
using AzureStorageManager.Resources;
using System.Windows;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Job to delete files share
    /// </summary>
    internal class JobDeleteShareViewModel : JobViewModel
    {
        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete Share '{0}'", Share.Name);
        public ShareViewModel Share { get; set; }

        protected override void RunJob()
        {
            this.Share.Share.DeleteIfExists();
            var files = Share.Parent as FilesViewModel;
            DispatcherHelper.UIDispatcher.InvokeAsync(() => { files.Shares.Remove(Share); });
        }
    }
}
