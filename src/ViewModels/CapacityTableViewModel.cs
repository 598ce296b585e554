/*
 * Shows the account's capacity metrics table as a table view. The load parses the storage
 * account's connection string, creates an analytics client and gets the capacity table. It reads
 * every entity of that table into its own list. UIRefresh then copies that list into the inherited
 * Items collection. Unlike its base, it applies no query string and records no page.
 */
namespace AzureStorageManager.ViewModels
{
    using System.Collections.Generic;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Analytics;
    using Microsoft.WindowsAzure.Storage.Table;

    using ViewModels.Blobs;
    using ViewModels.Tables;

    internal class CapacityTableViewModel : TableViewModel
    {

        #region Fields
        /// <summary>
        /// This class's own staging list. It is filled by BackgroundLoading and read by UIRefresh.
        /// </summary>
        internal List<TableEntityViewModel> lstItems = new List<TableEntityViewModel>();
        #endregion
        #region Ctor
        public CapacityTableViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage; 
        }
        #endregion
        #region Name {get;set;}
        public override string Name { get => "Capacity Metrics"; set => base.Name = value; }
        #endregion
        #region Com Properties
        public CloudAnalyticsClient AnalyticsClient { get; set; }
        #endregion

        #region Overrides
        public override void BackgroundLoading()
        {
            // The client comes from the parent storage view's connection string, so Parent must be
            // a StorageViewModel whose account is set.
            var analyticsClient = CloudStorageAccount.Parse((Parent as StorageViewModel).StorageAccount.StorageConnectionString).CreateCloudAnalyticsClient();
            AnalyticsClient = analyticsClient;
            // Stored in the inherited Table so the base class's table members work against the
            // capacity table.
            var table = analyticsClient.GetCapacityTable();
            Table = table;
            // Read as plain entities, which is what the item view models wrap.
            var res = table.ExecuteQuery(new TableQuery());
            // The list is cleared just before the results are enumerated, so a reload replaces the
            // rows.
            lstItems.Clear();
            // ExecuteQuery follows continuation tokens as it is enumerated, so every entity is
            // read, not just one segment.
            foreach (var entity in res)
                lstItems.Add(new TableEntityViewModel(entity));
        }

        public override void UIRefresh()
        {
            // Replaces the bound Items with the entities the last load read.
            Items.Clear();
            lstItems.ForEach(i => Items.Add(i));
        }
        #endregion
    }
}
