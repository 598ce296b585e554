/*
 * Estimates a table's stored size by retrieving every entity page by page and summing a byte
 * estimate for each one, while also counting entities; both totals go into the shared
 * TableProperties. Because RunJob also resets and recounts EntitiesCount, StartJob clears both the
 * size and entity-count flags, and EndJob sets both again. GetTableEntitySize builds each entity's
 * estimate from its key lengths plus one GetEntityPropertySize term per property.
 */
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels.BackgroundJobs
{
    class JobCalcTableSizeViewModel : BackgroundJobViewModel
    {
        public TablePropertiesViewModel TableProperties { get; set; }

        protected override void RunJob()
        {
            TableProperties.TableSize = 0;
            TableProperties.EntitiesCount = 0;
            var cloudTable = TableProperties.Table.Table;
            TableContinuationToken continuationToken = null;
            // The query has no column selection, so it returns whole entities, which the size
            // estimate needs.
            TableQuery tableQuery = new TableQuery();

            do
            {
                var queryResult = cloudTable.ExecuteQuerySegmented(tableQuery, continuationToken, null, null);
                long size = 0;
                queryResult.Results.ForEach((dynEntity) =>
                {
                    size += GetTableEntitySize(dynEntity);
                });
                // Totals grow one segment at a time, so if a later segment throws, the figures
                // from earlier segments stay in TableProperties.
                TableProperties.TableSize += size;
                TableProperties.EntitiesCount += queryResult.Results.Count;
                continuationToken = queryResult.ContinuationToken;

            } while (continuationToken != null);
        }

        protected override void StartJob()
        {
            TableProperties.CanCalcTableSize = false;
            TableProperties.CanCalcEntitiesCount = false;
            base.StartJob();
        }

        protected override void EndJob()
        {
            TableProperties.CanCalcTableSize = true;
            TableProperties.CanCalcEntitiesCount = true;
            base.EndJob();
        }

        private long GetTableEntitySize(DynamicTableEntity dynEntity)
        {
            // For example, keys "p1" and "r1" with one Int32 property named "Age" give 4 + 8 for
            // the header and keys, then 8 + 6 + 4 for the property, 30 bytes in all.
            long size = 0;
            // 4 bytes to accomodate the number of properties
            size += 4;

            // strings are in Unicode so 2 bytes per char
            size += (dynEntity.PartitionKey.Length + dynEntity.RowKey.Length) * 2;

            foreach (var kvPair in dynEntity.Properties)
            {
                size += GetEntityPropertySize(kvPair);
            }

            return size;
        }

        private long GetEntityPropertySize(KeyValuePair<string, EntityProperty> kvPair)
        {
            // property name and 8 (as it's an int64)
            return (8 + kvPair.Key.Length * 2) + GetEntityPropertySize(kvPair.Value);
        }

        private long GetEntityPropertySize(EntityProperty prop)
        {
            long size = 0;
            switch (prop.PropertyType)
            {
                case EdmType.DateTime:
                    size = 8;
                    break;
                case EdmType.Guid:
                    size = 16;
                    break;
                case EdmType.Double:
                    size = 8;
                    break;
                case EdmType.Int32:
                    size = 4;
                    break;
                case EdmType.Int64:
                    size = 8;
                    break;
                case EdmType.Boolean:
                    size = 1;
                    break;
                case EdmType.Binary:
                    // Binary and string values carry 4 extra bytes on top of their data length,
                    // and strings count 2 bytes per character.
                    size = prop.BinaryValue.Length + 4;
                    break;
                case EdmType.String:
                    size = prop.StringValue.Length * 2 + 4;
                    break;
                // Any property type not listed here throws NotSupportedException, which propagates
                // out of RunJob and stops the scan.
                default:
                    throw new NotSupportedException();
            }
            return size;
        }
    }
}
