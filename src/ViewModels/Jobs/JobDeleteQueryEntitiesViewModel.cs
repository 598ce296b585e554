/*
 * Deletes every table entity that matches FilterString. EnumerateItems pages through the query and
 * enqueues each entity, and ProcessItem deletes one entity per request. How queued items move from
 * enumeration to ProcessItem is left to the MultiplyThreadJobViewModel base class.
 */
using AzureStorageManager.Common;
using AzureStorageManager.Constants;
using AzureStorageManager.ViewModels.Tables;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Windows;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Jobs that delete querying entities.
    /// </summary>
    internal class JobDeleteQueryEntitiesViewModel : MultiplyThreadJobViewModel<DynamicTableEntity>
    {
        public TableViewModel Table { get; set; }

        public string FilterString { get; set; }

        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete Entities From Table '{0}'", Table.Name);

        private void BatchDelete(CloudTable cloudTable, List<DynamicTableEntity> lstEntities)
        {
            TableBatchOperation batchOperation = new TableBatchOperation();
            lstEntities.ForEach(e => batchOperation.Delete(e));

            cloudTable.ExecuteBatch(batchOperation);
            //
            // increase item count
            TotalItemCount += lstEntities.Count;
            //
            // clear list
            lstEntities.Clear();
        }

        protected override void EnumerateItems()
        {
            var cloudTable = Table.Table;
            // Only the two key columns are fetched, which is all a delete needs, so each page
            // stays small.
            var query = new TableQuery
            {
                SelectColumns = new List<string>() { TableConstants.PartitionKey, TableConstants.RowKey },
                FilterString = this.FilterString,
            };
            cloudTable.ExecuteQuery(query);

            TableContinuationToken token = null;
            // A null continuation token marks the last page, so the loop runs once more than the
            // number of continuations returned.
            do
            {
                var queryResults = cloudTable.ExecuteQuerySegmented(query, token);

                foreach (var e in queryResults.Results)
                    EnqueueItem(e);
                token = queryResults.ContinuationToken;
            } while (token != null);
        }

        protected override void ProcessItem(DynamicTableEntity item)
        {
            CloudTable table = this.Table.Table;
            // The ETag that the query returned with the entity is sent with the delete. If the
            // entity changed after it was listed, the request fails instead of deleting the newer
            // version.
            TableOperation to = TableOperation.Delete(item);
            table.Execute(to);
        }
    }
}
