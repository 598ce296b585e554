/*
 * Deletes a given list of table entities in batch requests. RunJob groups the entities by
 * partition key and splits each group into chunks of at most BatchOperationCount.
 * BatchDeleteEntities runs one chunk, raises CompletedItemCount, and queues removal of those
 * entities from the table view model through InvokeAsync.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.ViewModels.Tables;
using Microsoft.WindowsAzure.Storage.Table;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Job to delete a collection of entities.
    /// </summary>
    class JobDeleteTableEntitiesViewModel : BatchJobViewModel
    {
        public TableViewModel Table { get; set; }

        public List<TableEntityViewModel> TableEntities { get; set; }

        //
        // Summary:
        //     Gets the job name.
        public override string Name
        {
            get
            {
                return string.Format(Resources.JobMessages.JobNameDeleteTableEntities, Table.Name, TableEntities.Count);
            }
        }

        protected override void RunJob()
        {
            // The entities are known up front, so the total is fixed before any request is made.
            TotalItemCount = this.TableEntities.Count;
            var cloudTable = Table.Table;
            // group entites by PartitionKey
            var groups = TableEntities.GroupBy(te => te.PartitionKey).ToList();

            foreach (var g in groups)
            {
                List<TableEntityViewModel> lst = new List<TableEntityViewModel>();
                foreach(var te in g)
                {
                    // A group of BatchOperationCount + 1 entities yields one full batch, flushed
                    // when the last entity arrives, and then a batch of one after the loop.
                    if (lst.Count < TableConstants.BatchOperationCount)
                    {
                        lst.Add(te);
                    }
                    else
                    {
                        BatchDeleteEntities(lst);
                        // lst is replaced rather than cleared because the old list has been
                        // captured by the lambda queued in BatchDeleteEntities.
                        lst = new List<TableEntityViewModel>();
                        lst.Add(te);
                    }
                }
                if(lst.Count > 0)
                {
                    BatchDeleteEntities(lst);
                }
            }
        }

        private void BatchDeleteEntities(List<TableEntityViewModel> lstEntities)
        {
            TableBatchOperation tbo = new TableBatchOperation();
            lstEntities.ForEach(e => tbo.Delete(e.Entity));
            // If a batch throws, the earlier batches have already been deleted and removed from
            // the view, and the later ones are left untouched.
            Table.Table.ExecuteBatch(tbo);
            CompletedItemCount += lstEntities.Count;
            InvokeAsync(() =>
            {
                lstEntities.ForEach(e => Table.RemoveItem(e));
            });
        }
    }
}
