/*
 * Copies every entity of one table into another. RunJob makes sure the destination exists, then
 * reads the source segment by segment with an unfiltered query and writes each segment back as
 * insert batches grouped by partition. EntitiesCopied holds the running total and raises change
 * notification for bindings. Name reads both SourceTable and DestTable, so both must be set before
 * it is read.
 */
using AzureStorageManager.Constants;
using AzureStorageManager.Resources;
using System.Linq;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels.Jobs
{
    class JobBackupTableViewModel : JobViewModel
    {
        long entitiesCopied;

        public TableViewModel SourceTable { get; set; }

        public TableViewModel DestTable { get; set; }

        public long EntitiesCopied
        {
            get { return entitiesCopied; }
            set
            {
                // Skips the notification when nothing changes, for example when a segment adds
                // zero entities.
                if (entitiesCopied == value) return;
                entitiesCopied = value;
                RaisePropertyChanged("EntitiesCopied");
            }
        }

        public override string Name
        {
            get { return string.Format("Copy entities from table '{0}' to '{1}'", SourceTable.Name, DestTable.Name); }
        }

        protected override void RunJob()
        {
            var sourceTable = SourceTable.Table;

            var destTable = DestTable.Table;
            // The destination must exist before the first batch is sent; an existing table is
            // reused and the entities already in it stay.
            destTable.CreateIfNotExists();
            TableContinuationToken token = null;
            
            do
            {
                int itemsCopied = 0;
                // A null token asks for the first segment; each result returns the token for the
                // next segment, and a null token ends the loop.
                var entitiesQueryResult = sourceTable.ExecuteQuerySegmented(new TableQuery(), token);
                token = entitiesQueryResult.ContinuationToken;

                // A batch takes one partition key and at most 100 operations, so each segment
                // goes out per partition, 100 entities at a time. Insert fails on keys that
                // already exist.
                foreach (var partition in entitiesQueryResult.GroupBy(entity => entity.PartitionKey))
                {
                    var batchOperation = new TableBatchOperation();
                    foreach (var entity in partition)
                    {
                        batchOperation.Insert(entity);
                        itemsCopied++;
                        // Example with a batch limit of 100: 250 entities of one partition go out
                        // as 100 and 100 here, then 50 from the check after the inner loop.
                        if (batchOperation.Count == TableConstants.BatchOperationCount)
                        {
                            destTable.ExecuteBatch(batchOperation);
                            batchOperation = new TableBatchOperation();
                        }
                    }
                    if (batchOperation.Count > 0)
                        destTable.ExecuteBatch(batchOperation);
                }
                // Raises progress once per segment, counting only after its batches succeed.
                EntitiesCopied += itemsCopied;

            } while (token != null);
        }
    }
}
