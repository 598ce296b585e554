/*
 * Deletes every table entity that matches FilterString using batch operations. RunJob starts
 * EnumerateItems on a separate task. That task pages through the query, adds each page's size to
 * TotalItemCount and enqueues the page as one list. Meanwhile RunJob takes pages off the queue and
 * splits each into batches that share one partition key and hold at most BatchOperationCount
 * entities. Each batch is executed in one request, and CompletedItemCount rises by the batch size
 * once that request returns. Pages are handled in the order they were queued.
 */
using AzureStorageManager.Common;
using AzureStorageManager.Constants;
using AzureStorageManager.Models;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace AzureStorageManager.ViewModels.Jobs
{
    /// <summary>
    /// Jobs that delete querying entities.
    /// </summary>
    internal class JobDeleteQueryEntitiesViewModelV2 : BatchJobViewModel
    {
        public TableViewModel Table { get; set; }

        public string FilterString { get; set; }

        /// <summary>
        /// Gets the job name.
        /// </summary>
        public override string Name => string.Format("Delete Entities From Table '{0}'", Table.Name);

        protected override void RunJob()
        {
            // Enumeration runs concurrently; this loop ends only once the queue is empty and
            // enumeration has ended, and an exception it threw is then raised here.
            var enumerateTask = System.Threading.Tasks.Task.Run(() => { try { EnumerateItems(); } finally { isEnumerationCompleted = true; } });
            //
            // deque entities to delete
            while (queueResults.Count > 0 || !isEnumerationCompleted)
            {
                // An empty queue while enumeration is still running means the next page has not
                // arrived yet, so the loop waits one second and checks again.
                if (queueResults.Count == 0)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                // Only this loop dequeues, so after a non-zero count TryDequeue finds a page.
                queueResults.TryDequeue(out var results);
                string pk = null;
                List<DynamicTableEntity> batch = new List<DynamicTableEntity>();
                // A table batch may hold only one partition's entities. A page with keys A, A, B
                // therefore runs as [A, A], flushed when B arrives, and then [B], flushed after
                // the loop. A batch that is already full is flushed before the next entity even
                // when the key is the same.
                foreach (var r in results)
                {
                    if (batch.Count < TableConstants.BatchOperationCount)
                    {
                        if(string.IsNullOrEmpty(pk) || pk == r.PartitionKey)
                        {
                            batch.Add(r);
                            if(pk == null)
                                pk = r.PartitionKey;
                            continue;
                        }
                    }
                    BatchDeleteEntities(batch);
                    batch = new List<DynamicTableEntity>();
                    // The entity that triggered the flush starts the new batch, and its key
                    // becomes the one that later entities must match.
                    pk = r.PartitionKey;
                    batch.Add(r);
                }
                // Batches never span two pages, so one partition split across pages is deleted in
                // separate batches.
                if(batch.Count > 0)
                {
                    BatchDeleteEntities(batch);
                }
            }
            enumerateTask.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The queue and the flag are shared with the enumeration thread; the queue is a
        /// concurrent one.
        /// </summary>
        ConcurrentQueue<List<DynamicTableEntity>> queueResults = new ConcurrentQueue<List<DynamicTableEntity>>();
        bool isEnumerationCompleted = false;

        protected void EnumerateItems()
        {
            var cloudTable = Table.Table;
            var query = new TableQuery
            {
                SelectColumns = new List<string>() { TableConstants.PartitionKey, TableConstants.RowKey },
                FilterString = this.FilterString,
            };
            cloudTable.ExecuteQuery(query);

            TableContinuationToken token = null;
            do
            {
                var queryResults = cloudTable.ExecuteQuerySegmented(query, token);
                queueResults.Enqueue(queryResults.Results);
                // The total grows as pages arrive, so progress is measured against a total that
                // keeps rising until enumeration ends.
                TotalItemCount += queryResults.Results.Count;
                token = queryResults.ContinuationToken;
            } while (token != null);
            isEnumerationCompleted = true;
        }

        private void BatchDeleteEntities(List<DynamicTableEntity> lstEntities)
        {
            TableBatchOperation tbo = new TableBatchOperation();
            lstEntities.ForEach(e => tbo.Delete(e));
            Table.Table.ExecuteBatch(tbo);
            // Entities are counted as completed only after their whole batch has succeeded.
            CompletedItemCount += lstEntities.Count;
        }
    }
}
