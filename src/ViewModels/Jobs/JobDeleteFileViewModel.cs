/*
 * Deletes one share file, treating a file that is already gone as success. It then removes the
 * file's view model from its parent directory's Files through the UI dispatcher.
 */
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels.Files;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
	class JobDeleteFileViewModel : JobViewModel
	{
        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete File '{0}'", this.File.Name);
        public ShareFileViewModel File { get; set; }

		protected override void RunJob()
		{
			File.File.DeleteIfExists(null, null, null);
			var vmDirectory = this.File.Parent;
			// The removal is queued only after the delete call returns, so a failed delete leaves
			// the file listed.
			DispatcherHelper.UIDispatcher.InvokeAsync(() => { vmDirectory.Files.Remove(File); });
        }
	}
}
