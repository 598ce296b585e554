/*
 * Deletes one table entity with a single delete operation. It then removes the entity's view model
 * from the table view model's Items through InvokeAsync. PartitionKey and RowKey expose the keys
 * of the wrapped entity.
 */
using AzureStorageManager.ViewModels.Tables;
using Microsoft.WindowsAzure.Storage.Table;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Delete a table entity.
    /// </summary>
    class JobDeleteTableEntityViewModel : JobViewModel
    {
        public TableViewModel Table { get; set; }
        public TableEntityViewModel TableEntity { get; set; }
        public string PartitionKey => TableEntity.PartitionKey;
        public string RowKey => TableEntity.RowKey;

        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete Entity From Table '{0}'", Table.Name);

        protected override void RunJob()
        {
            CloudTable table = this.Table.Table;
            // The entity's stored ETag goes with the delete, so an entity changed since it was
            // loaded makes the request fail. In that case the entity stays in Items.
            TableOperation to = TableOperation.Delete(this.TableEntity.Entity);
            table.Execute(to);
            InvokeAsync(() => Table.Items.Remove(TableEntity));
        }
    }
}
