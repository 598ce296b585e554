/*
 * Loads the account's tables for the tree. BackgroundLoading creates the table client and reads
 * one listing segment into a private list. UIRefresh then replaces Folders with those entries and
 * updates FolderCount.
 */
using System.Collections.Generic;
using AzureStorageManager.Constants;
using Microsoft.WindowsAzure.Storage.Table;

namespace AzureStorageManager.ViewModels
{
    internal class TablesViewModel : StorageTypeViewModel
    {
        private List<TableViewModel> lstTables = new List<TableViewModel>();

        public TablesViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage;
        }

        public override string Name
        {
            get { return "Tables"; }
            set { base.Name = value; }
        }

        public CloudTableClient TableClient { get; set; }

        public override void BackgroundLoading()
        {
            lstTables.Clear();

            var acc = GetCloudStorageAccount();
            var client = acc.CreateCloudTableClient();
            TableClient = client;
            TableContinuationToken continueToken = null;
            // A single request starting from a null token is made, so at most TablesPerFetch
            // tables are loaded.
            var tableList = client.ListTablesSegmented(null, GlobalConstants.TablesPerFetch, continueToken, null, null);
            foreach (var table in tableList.Results)
            {
                // Each entry receives this node both as its constructor argument and as its
                // Parent.
                lstTables.Add(new TableViewModel(this) { Name = table.Name, Table = table, Parent = this });
            }
        }

        public override void UIRefresh()
        {
            Folders.Clear();
            lstTables.ForEach(t =>
            {
                AddFolder(t);
            });
            FolderCount = Folders.Count;
        }
    }
}
