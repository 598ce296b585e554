/*
 * Counts the entities and the distinct partitions of a table by paging through a query, writing
 * running totals into the shared TableProperties. Both counters are reset at the start, so each
 * run replaces earlier results. StartJob clears CanCalcEntitiesCount and EndJob sets it again.
 */
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AzureStorageManager.ViewModels.BackgroundJobs
{
    class JobCalcTableEntitiesCountViewModel : BackgroundJobViewModel
    {
        public TablePropertiesViewModel TableProperties { get; set; }

        protected override void RunJob()
        {
            TableProperties.EntitiesCount = 0;
            TableProperties.PartitionCount = 0;
            var cloudTable = TableProperties.Table.Table;
            // The set is kept across all segments, so a partition whose entities span several
            // pages is counted only once. For example, pages [A, A, B] and [B, C] give 5 entities
            // and 3 partitions.
            HashSet<String> partitionKeysVisited = new HashSet<string>();

            TableContinuationToken continuationToken = null;
            // Only the two key columns are selected, because counting needs nothing else and this
            // keeps each returned page small.
            TableQuery tableQuery = new TableQuery()
            {
                SelectColumns = new List<string>()
                {
                    TableConstants.PartitionKey,
                    TableConstants.RowKey
                }
            };

            do
            {
                var queryResult = cloudTable.ExecuteQuerySegmented(tableQuery, continuationToken, null, null);

                TableProperties.EntitiesCount += queryResult.Results.Count;

                foreach (var dynEntity in queryResult.Results)
                {
                    if (!partitionKeysVisited.Contains(dynEntity.PartitionKey))
                    {
                        partitionKeysVisited.Add(dynEntity.PartitionKey);
                        TableProperties.PartitionCount += 1;
                    }                    
                }

                continuationToken = queryResult.ContinuationToken;

            } while (continuationToken != null);
        }

        protected override void StartJob()
        {
            TableProperties.CanCalcEntitiesCount = false;
            base.StartJob();
        }

        protected override void EndJob()
        {
            TableProperties.CanCalcEntitiesCount = true;
            base.EndJob();
        }
    }
}
