/*
 * Creates a table by name, or reuses it if it already exists, then wraps it in a TableViewModel
 * and posts its addition to Tables through the UI dispatcher without waiting.
 */
using AzureStorageManager.Resources;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobCreateTableViewModel : JobViewModel
    {
        public override string Name
        {
            get { return string.Format("Create Table '{0}'", this.TableName); }
        }

        public string TableName { get; set; }

        public TablesViewModel Tables { get; set; }

        protected override void RunJob()
        {
            // Tables and TableName must both be set before RunJob.
            var table = Tables.TableClient.GetTableReference(TableName);
            table.CreateIfNotExists();
            var vmTable = new TableViewModel(Tables)
            {
                Table = table,
                 Name = TableName
            };
            
            DispatcherHelper.UIDispatcher.InvokeAsync(() =>
            {
                Tables.AddFolder(vmTable);
            });
        }
    }
}
