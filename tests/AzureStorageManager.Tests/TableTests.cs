/*
 * Tests of the table view models against the local table service. NewTable seeds a table through
 * the SDK with a chosen count of "a" entities and two "b" entities. Node loads the table node from
 * the tables root. Each test then runs paging, queries, jobs or property view models and compares
 * their results with direct SDK queries. Keys turns entities into "partition/row" strings so lists
 * can be compared in one assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AzureStorageManager.Enums;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.BackgroundJobs;
using AzureStorageManager.ViewModels.Jobs;
using Microsoft.WindowsAzure.Storage.Table;
using Xunit;

namespace AzureStorageManager.Tests
{
    /// <summary>
    /// Joining the "UI" collection runs these tests one at a time with the others that change
    /// ViewModelLocator.Main and the UiThread fixture.
    /// </summary>
    [Collection("UI")]
    public class TableTests
    {
        private readonly UiThread ui;
        private readonly StorageViewModel storage;
        private readonly TablesViewModel tables;

        public TableTests(UiThread ui)
        {
            this.ui = ui;
            storage = Storage.AddAccount();
            tables = storage.StorageTypes.OfType<TablesViewModel>().Single();
        }

        /// <summary>
        /// A table with the given number of entities in partition "a" (row keys 0000, 0001, ...)
        /// and two in partition "b".
        /// </summary>
        private static CloudTable NewTable(int inA = 3)
        {
            var table = Storage.Account.CreateCloudTableClient().GetTableReference(Storage.NewName("table"));
            table.Create();
            // Batches hold at most 100 inserts, the table service's limit for one batch, and every
            // batch stays in partition "a". For inA = 150, that gives one batch for 0000–0099 and
            // one for 0100–0149.
            for (int start = 0; start < inA; start += 100)
            {
                var batch = new TableBatchOperation();
                for (int i = start; i < Math.Min(inA, start + 100); i++)
                    batch.Insert(new DynamicTableEntity("a", i.ToString("0000"), null, new Dictionary<string, EntityProperty> { ["Size"] = new EntityProperty(i) }));
                table.ExecuteBatch(batch);
            }
            table.Execute(TableOperation.Insert(new DynamicTableEntity("b", "x", null, new Dictionary<string, EntityProperty> { ["Name"] = new EntityProperty("bee") })));
            // b/x carries one string property, while b/y carries none, so the counts and size
            // checks cover an entity with no properties.
            table.Execute(TableOperation.Insert(new DynamicTableEntity("b", "y", null, new Dictionary<string, EntityProperty>())));
            return table;
        }

        private TableViewModel Node(CloudTable table)
        {
            ui.Load(tables);
            var node = tables.Folders.OfType<TableViewModel>().Single(t => t.Name == table.Name);
            ui.Load(node);
            return node;
        }

        private static IEnumerable<string> Keys(IEnumerable<ITableEntity> entities)
        {
            return entities.Select(e => e.PartitionKey + "/" + e.RowKey);
        }

        [Fact]
        public void TableShowsItsEntitiesPageByPageAndByQuery()
        {
            // Seeds 1000 "a" entities and two "b" entities, 1002 in all.
            var table = NewTable(1000);

            var node = Node(table);
            // The first page ends after 1000 entities, all from partition "a", and a next page is
            // still offered.
            Assert.Equal(1000, node.Items.Count);
            Assert.True(node.CanNextPage);
            node.NextPageAsync().Wait();
            // NextPageAsync's task can finish before the view has settled, so the test also waits
            // for IsLoading to clear and flushes the UI thread.
            ui.WaitFor(() => !node.IsLoading);
            ui.Flush();
            Assert.Equal(new[] { "b/x", "b/y" }, node.Items.Select(i => i.PartitionKey + "/" + i.RowKey));
            // FromItemIndex 1001 is the 1-based position of the second page's first item.
            // ItemsTotal 1002 counts the 1000 + 2 entities seen so far.
            Assert.Equal(1001, node.FromItemIndex);
            Assert.Equal(1002, node.ItemsTotal);

            node.QueryString = "PartitionKey eq 'b' and RowKey eq 'y'";
            node.FirstPage();
            Assert.Equal("b/y", node.Items.Single().PartitionKey + "/" + node.Items.Single().RowKey);

            // Today starts at local midnight, here in a zone off UTC.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
            // ClearCachedData makes TimeZoneInfo.Local read the new TZ value. In a +05:30 zone,
            // local midnight is 18:30:00 UTC on the previous day, which the expected filter text
            // must show.
            TimeZoneInfo.ClearCachedData();
            try
            {
                node.ShowToday();
                Assert.True(node.IsShowToday);
                Assert.StartsWith("Timestamp ge datetime'" + DateTime.Today.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss"), node.QueryString);
            }
            finally
            {
                // TZ is restored and the cache cleared again, so later tests see the machine's own
                // zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
            // A second ShowToday turns the filter off and leaves the query string empty.
            node.ShowToday();
            Assert.Equal(string.Empty, node.QueryString);
        }

        [Fact]
        public void NewTableAndDeletedTableFollowInTheTree()
        {
            ui.Load(tables);
            var name = "made" + Guid.NewGuid().ToString("N").Substring(0, 10);

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobCreateTableViewModel { Tables = tables, TableName = name }).Status);
            var table = Storage.Account.CreateCloudTableClient().GetTableReference(name);
            Assert.True(table.Exists());
            var node = tables.Folders.OfType<TableViewModel>().Single(t => t.Name == name);

            Assert.Equal(JobStatuses.Completed, ui.Run(new JobDeleteTableViewModel { Tables = tables, Table = node }).Status);
            Assert.False(table.Exists());
            Assert.DoesNotContain(node, tables.Folders);
        }

        [Fact]
        public void QueryBuilderQueryFindsTheMatchingEntities()
        {
            var node = Node(NewTable());
            var builder = node.QueryBuilder;
            // The builder starts with one clause; the first and third clauses keep the builder's
            // default operator.
            var first = builder.Clauses.Single();
            first.SelectedProperty = builder.Properties.Single(p => p.Name == "PartitionKey");
            first.Value = "a";
            builder.AddClause();
            var second = builder.Clauses.Last();
            second.SelectedProperty = builder.Properties.Single(p => p.Name == "RowKey");
            second.SelectedOperator = builder.Operators.Single(o => o.Name == "ge");
            second.Value = "0001";
            builder.AddClause();
            var third = builder.Clauses.Last();
            third.SelectedAndOr = "or";
            third.SelectedProperty = builder.Properties.Single(p => p.Name == "RowKey");
            third.Value = "y";
            // A date property is compared as a date.
            builder.AddClause();
            var fourth = builder.Clauses.Last();
            fourth.SelectedProperty = builder.Properties.Single(p => p.Name == "Timestamp");
            fourth.SelectedOperator = builder.Operators.Single(o => o.Name == "ge");
            // Timestamp is compared against a round-trip ("o") time from an hour ago, which every
            // entity seeded moments before satisfies.
            fourth.Value = DateTimeOffset.UtcNow.AddHours(-1).ToString("o");

            node.QueryString = builder.GetQueryString();
            Assert.Contains("Timestamp ge datetime'", node.QueryString);
            ui.Load(node);

            // In table filters, "and" binds tighter than "or". The filter reads as (PartitionKey a
            // and RowKey ≥ 0001) or (RowKey y and recent Timestamp), which gives a/0001, a/0002
            // and b/y.
            Assert.Equal(new[] { "a/0001", "a/0002", "b/y" }, node.Items.Select(i => i.PartitionKey + "/" + i.RowKey));
        }

        [Fact]
        public void EntityPropertiesShowEveryTypeAndValue()
        {
            var when = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            var id = Guid.NewGuid();
            var entity = new DynamicTableEntity("p", "r", null, new Dictionary<string, EntityProperty>
            {
                ["Text"] = new EntityProperty("hi"),
                ["Count"] = new EntityProperty(5),
                ["Big"] = new EntityProperty(5000000000L),
                ["Ratio"] = new EntityProperty(0.5),
                ["Flag"] = new EntityProperty(true),
                ["When"] = new EntityProperty(when),
                ["Id"] = new EntityProperty(id),
                ["Data"] = new EntityProperty(new byte[] { 1, 2 }),
            });
            var table = NewTable();
            table.Execute(TableOperation.Insert(entity));
            var node = Node(table);

            var props = new TableEntityPropertiesViewModel(node.Items.Single(i => i.PartitionKey == "p").Entity);

            // Values are formatted with the invariant culture, so 0.5 prints as "0.5" and true as
            // "True" whatever the machine's culture.
            var shown = props.Properties.ToDictionary(p => p.Key, p => p.Type + "=" + Convert.ToString(((EntityProperty)p.Value).PropertyAsObject, System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("String=hi", shown["Text"]);
            Assert.Equal("Int32=5", shown["Count"]);
            Assert.Equal("Int64=5000000000", shown["Big"]);
            Assert.Equal("Double=0.5", shown["Ratio"]);
            Assert.Equal("Boolean=True", shown["Flag"]);
            Assert.Equal("Guid=" + id, shown["Id"]);
            // The date and the byte array are compared as values rather than as text.
            Assert.Equal(when, ((EntityProperty)props.Properties.Single(p => p.Key == "When").Value).DateTime);
            Assert.Equal(new byte[] { 1, 2 }, ((EntityProperty)props.Properties.Single(p => p.Key == "Data").Value).BinaryValue);
            // Eight rows are expected, one for each property set on the entity.
            Assert.Equal(8, props.Properties.Count);
        }

        [Fact]
        public void SelectedEntitiesOfSeveralPartitionsAreDeleted()
        {
            var table = NewTable(150);
            var node = Node(table);
            // Selects b/x, b/y and a/0000 to a/0119: 122 entities across two partitions. That
            // leaves a/0120 to a/0149, thirty keys that all start with "a/01".
            var selected = node.Items.Where(i => i.PartitionKey == "b" || int.Parse(i.RowKey) < 120).ToList();

            var job = ui.Run(new JobDeleteTableEntitiesViewModel { Table = node, TableEntities = selected });

            Assert.Equal(JobStatuses.Completed, job.Status);
            var left = Keys(table.ExecuteQuery(new TableQuery())).ToList();
            Assert.Equal(30, left.Count);
            Assert.All(left, k => Assert.StartsWith("a/01", k));
            // The deleted entities must also leave the node's Items, which are expected to match
            // the 30 still on the service.
            Assert.Equal(30, node.Items.Count);
        }

        [Fact]
        public void DeleteAllRemovesOnlyTheEntitiesMatchingTheQuery()
        {
            var table = NewTable(120);
            var node = Node(table);
            // "RowKey ge '0010'" matches a/0010 to a/0119 and also b/x and b/y, because letters
            // sort after digits. Only a/0000 to a/0009 should remain.
            node.QueryString = "RowKey ge '0010'";

            var job = ui.Run(new JobDeleteQueryEntitiesViewModelV2 { Table = node, FilterString = node.QueryString });

            Assert.Equal(JobStatuses.Completed, job.Status);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "a/" + i.ToString("0000")), Keys(table.ExecuteQuery(new TableQuery())));

            // A filter the service refuses fails the job instead of leaving it running.
            var refused = new JobDeleteQueryEntitiesViewModelV2 { Table = node, FilterString = "RowKey is '0010'" };
            // Wait returns false if 30 seconds pass first, so the assertion shows the job reached
            // an end instead of hanging.
            Assert.True(ViewModelLocator.Main.AddJobAndRunAsync(refused).Wait(30000));
            Assert.Equal(JobStatuses.Failed, refused.Status);
        }

        [Fact]
        public void TablePropertiesSavePoliciesMakeASasUrlAndCount()
        {
            var table = NewTable();
            var props = Node(table).Properties;
            ui.Load(props);

            ui.Invoke(() => props.AddSharedAccessPolicy());
            var policy = props.SharedAccessPolicies.Single();
            policy.CanAdd = true;
            policy.SharedAccessStartTime = DateTimeOffset.UtcNow.AddMinutes(-5);
            props.UpdateSharedAccessPoliciesAsync().Wait();
            var stored = table.GetPermissions().SharedAccessPolicies.Single();
            // Only CanAdd was set, yet Query is expected too, so a new table policy is taken to
            // start with query permission.
            Assert.Equal(SharedAccessTablePermissions.Query | SharedAccessTablePermissions.Add, stored.Value.Permissions);

            // The ad-hoc token gets query only, a one-hour expiry and a partition range from "a"
            // to "a".
            props.Permissions = SharedAccessTablePermissions.Query;
            props.SharedAccessExpiryTime = DateTime.UtcNow.AddHours(1);
            props.StartPartitionKey = "a";
            props.EndPartitionKey = "a";
            props.HttpsOrHttp = true;
            props.HttpsOnly = false;
            props.StartIPAddress = "10.0.0.300";
            Assert.Throws<ArgumentException>(() => props.GenerateUrlWithSASToken());
            props.StartIPAddress = null;
            props.GenerateUrlWithSASToken();
            Assert.DoesNotContain("spr=", props.UriWithSASToken);
            var uri = new Uri(props.UriWithSASToken);
            // The URI is split into its path and its query; StorageCredentials built from a string
            // treats that string as a SAS token.
            var viaSas = new CloudTable(new Uri(uri.GetLeftPart(UriPartial.Path)), new Microsoft.WindowsAzure.Storage.Auth.StorageCredentials(uri.Query));
            // The emulator reads through the signature but does not enforce its key range.
            Assert.Contains("spk=a", uri.Query);
            Assert.Contains("epk=a", uri.Query);
            Assert.Contains("a/0002", Keys(viaSas.ExecuteQuery(new TableQuery())));

            // With the stored policy chosen, the token leaves out what the policy sets.
            ui.Load(props);
            // Picks the group policy whose key matches the one just stored on the service.
            props.SelectedGroupPolicy = props.GroupPolicies.Single(g => g.Key == stored.Key);
            props.GenerateUrlWithSASToken();
            Assert.Contains("si=" + stored.Key, props.UriWithSASToken);
            Assert.DoesNotContain("sp=", props.UriWithSASToken);
            Assert.DoesNotContain("se=", props.UriWithSASToken);
            Assert.DoesNotContain("st=", props.UriWithSASToken);

            // A new policy's key stays unique after a row is deleted from the list.
            ui.Invoke(() =>
            {
                props.AddSharedAccessPolicy();
                props.SharedAccessPolicies.RemoveAt(0);
                props.AddSharedAccessPolicy();
            });
            // Trace: the saved policy plus one add makes two rows, RemoveAt(0) drops the saved
            // one, and the next add makes two again, so two distinct keys show no repeat.
            Assert.Equal(2, props.SharedAccessPolicies.Select(p => p.Key).Distinct().Count());

            // The jobs run directly on the test thread rather than through ui.Run. NewTable's
            // default seeds three "a" entities and two "b" entities: five entities in two
            // partitions.
            new JobCalcTableEntitiesCountViewModel { TableProperties = props }.Run();
            Assert.Equal(5, props.EntitiesCount);
            Assert.Equal(2, props.PartitionCount);
            new JobCalcTableSizeViewModel { TableProperties = props }.Run();
            // Three entities "a"/"000n" with an Int32 Size, "b"/"x" with the string "bee", "b"/"y" with nothing.
            Assert.Equal(3 * (4 + 10 + 8 + 8 + 4) + (4 + 4 + 8 + 8 + 10) + (4 + 4), props.TableSize);
        }

        [Fact]
        public void BackupCopiesEveryEntityIntoAnotherTable()
        {
            var source = NewTable(150);
            // Both the destination and the empty table are created up front, so they are listed
            // when the import/export view builds its table lists.
            var destination = Storage.Account.CreateCloudTableClient().GetTableReference(Storage.NewName("copy"));
            destination.Create();
            var empty = Storage.Account.CreateCloudTableClient().GetTableReference(Storage.NewName("empty"));
            empty.Create();
            var importExport = new ImportExportViewModel(ViewModelLocator.Main);

            // The storages are set on the UI thread; SourceTables and DestinationTables are then
            // expected to list this account's tables.
            ui.Invoke(() =>
            {
                importExport.SourceStorage = storage;
                importExport.DestinationStorage = storage;
            });
            importExport.SourceTable = (TableViewModel)importExport.SourceTables.Single(t => t.Name == source.Name);
            importExport.DestinationTable = (TableViewModel)importExport.DestinationTables.Single(t => t.Name == destination.Name);
            // The result is cast back to JobBackupTableViewModel so EntitiesCopied can be read.
            var job = (JobBackupTableViewModel)ui.Run(new JobBackupTableViewModel { SourceTable = importExport.SourceTable, DestTable = importExport.DestinationTable });

            Assert.Equal(JobStatuses.Completed, job.Status);
            // 152 is the 150 "a" entities plus the two "b" entities.
            Assert.Equal(152, job.EntitiesCopied);
            // The same keys in the same order show every entity arrived, since both queries return
            // entities sorted by partition and row key.
            Assert.Equal(Keys(source.ExecuteQuery(new TableQuery())), Keys(destination.ExecuteQuery(new TableQuery())));

            // An empty table copies nothing and succeeds.
            var emptyNode = (TableViewModel)importExport.SourceTables.Single(t => t.Name == empty.Name);
            // The empty table is backed up into the already filled destination and must still
            // complete.
            Assert.Equal(JobStatuses.Completed, ui.Run(new JobBackupTableViewModel { SourceTable = emptyNode, DestTable = importExport.DestinationTable }).Status);
        }
    }
}
