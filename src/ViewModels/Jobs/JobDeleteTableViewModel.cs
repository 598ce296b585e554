/*
 * Deletes the table on the service if it is there, then posts the removal of its view model from
 * Tables to the UI dispatcher; a table that is already gone is still removed from the list.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobDeleteTableViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format("Delete Table '{0}'", this.Table.Name); }
        }

        public TablesViewModel Tables { get; set; }

        public TableViewModel Table { get; set; }

        protected override void RunJob()
        {
            this.Table.Table.DeleteIfExists();

            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                Tables.RemoveFolder(this.Table);
            });
        }
    }
}
