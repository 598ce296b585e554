/*
 * Shows one Azure table's entities a page at a time, with an optional filter. BackgroundLoading
 * runs the current QueryString as a filter from the current page's continuation token and stages
 * up to 1000 entities. It sets the page's size and passes the returned token on for the next page.
 * UIRefresh moves the staged entities into the bound Items collection and refreshes the page list.
 * ShowToday switches QueryString between a filter on today's Timestamp and no filter. The
 * properties and query-builder views are created lazily, once each.
 */
namespace AzureStorageManager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Microsoft.WindowsAzure.Storage.Table;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Blob;

    using ViewModels.QueryBuilder;
    using ViewModels.Tables;
    using Microsoft.WindowsAzure.Storage.File;
    using Constants;

    class TableViewModel : FolderViewModel
    {
        #region Fields
        /// <summary>
        /// Staging list filled by BackgroundLoading.
        /// </summary>
        List<TableEntityViewModel> lstItems = new List<TableEntityViewModel>();
        /// <summary>
        /// The bound collection exposed as Items. It changes only in UIRefresh and RemoveItem.
        /// </summary>
        ObservableCollection<TableEntityViewModel> collectionItems = new ObservableCollection<TableEntityViewModel>();
        #endregion

        #region Ctor

        /// <summary>
        /// Leaves Parent unset; derived views such as the capacity table set their own.
        /// </summary>
        public TableViewModel() : base() { }

        /// <summary>
        /// Ties the table to its Tables folder as Parent.
        /// </summary>
        public TableViewModel(TablesViewModel vmParent)
        {
            Parent = vmParent;
        }

        #endregion

        #region Common Properties
        TablePropertiesViewModel _properties;
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public TablePropertiesViewModel Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new TablePropertiesViewModel(this);
                }

                return _properties;
            }
        }
        #endregion

        #region QueryBuilder
        QueryBuilderViewModel _queryBuilder;
        /// <summary>
        /// Created on first read and handed this table view, so queries it builds can target this
        /// table.
        /// </summary>
        public QueryBuilderViewModel QueryBuilder
        {
            get
            {
                if (_queryBuilder == null)
                {
                    _queryBuilder = new QueryBuilderViewModel(this);
                }
                return _queryBuilder;
            }
        }
        #endregion

        #region Com Properties
        /// <summary>
        /// Must be set before BackgroundLoading runs.
        /// </summary>
        public CloudTable Table { get; set; }
        #endregion
        #region QueryString
        string queryString;
        /// <summary>
        /// Used as the query's FilterString on the next load. ShowToday clears it to an empty
        /// string to return to the unfiltered table.
        /// </summary>
        public string QueryString
        {
            get { return queryString; }
            set
            {
                if (queryString == value) { return; }
                queryString = value;
                RaisePropertyChanged(nameof(QueryString));
            }
        }
        #endregion

        #region Items
        public ObservableCollection<TableEntityViewModel> Items { get { return collectionItems; } }
        #endregion

        #region Overrides
        public override void BackgroundLoading()
        {
            // Paging is switched off as the load starts.
            CanChangePage = false;
            lstItems.Clear();

            // A single request returns at most 1000 entities.
            var query = new TableQuery { FilterString = QueryString, TakeCount = 1000 };
            // On the current page, its continuation token decides where the segment starts. A null
            // token reads from the start of the table.
            var page = GetCurrentPage();
            var result = Table.ExecuteQuerySegmented(query, page.ContinuationToken as TableContinuationToken);
            foreach (var dte in result.Results)
            {
                var teVM = new TableEntityViewModel(dte);
                // A field view is added for each property of the entity, holding only its name.
                foreach (var item in dte.Properties)
                {
                    teVM.Fields.Add(new TableFieldViewModel() { Name = item.Key });
                }
                lstItems.Add(teVM);
            }
            // The page size is the number of entities this segment actually returned, which can be
            // fewer than 1000.
            page.PageSize = lstItems.Count;
            // Gets the service's continuation token, which is null once the last segment has been
            // read.
            AddNewPageIfNeeded(result.ContinuationToken);
        }

        public override void UIRefresh()
        {
            // Cleared first so Items shows exactly the last loaded segment.
            collectionItems.Clear();
            lstItems.ForEach(i => collectionItems.Add(i));
            // Called after Items is rebuilt.
            RefreshPages();
        }
        #region RemoveItem
        /// <summary>
        /// Removes the entity only from the bound collection. The table and the staged list are
        /// left untouched, so the next UIRefresh without a new load shows the entity again.
        /// Example: removing one of 10 items sets ItemsTotal to 9.
        /// </summary>
        public void RemoveItem(TableEntityViewModel tableEntity)
        {
            collectionItems.Remove(tableEntity);
            ItemsTotal = collectionItems.Count;
        }
        #endregion
        #region ShowToday
        bool isShowToday = false;
        /// <summary>
        /// When the filter is on, it is cleared. Otherwise a filter of Timestamp greater than or
        /// equal to local midnight is built. The QueryString takes effect on the next load.
        /// </summary>
        public void ShowToday()
        {
            if (isShowToday)
            {
                QueryString = string.Empty;
            }
            else
            {
                var now = DateTimeOffset.Now;
                // Local midnight with the local zone's offset. Example: local date 5 March in a
                // zone at +05:30 gives 5 March 00:00 +05:30, that is 4 March 18:30 UTC.
                var filterTime = new DateTimeOffset(now.LocalDateTime.Date);
                QueryString = TableQuery.GenerateFilterConditionForDate(nameof(TableEntity.Timestamp), QueryComparisons.GreaterThanOrEqual, filterTime);
            }
            // Flipped through the property, so the change notification is raised.
            IsShowToday = !IsShowToday;
        }
        public bool IsShowToday
        {
            get { return isShowToday; }
            set
            {
                if (isShowToday == value) { return; }
                isShowToday = value;
                RaisePropertyChanged(nameof(IsShowToday));
            }
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// The start and end partition and row keys limit the SAS to that key range. The token is
        /// appended to the table's primary URI.
        /// </summary>
        internal string GetUriWithSASToken(SharedAccessTablePolicy policy, string accessPolicyIdentifier, string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey, SharedAccessProtocol? protocols, IPAddressOrRange ipAddressOrRange)
        {
            var sasToken = Table.GetSharedAccessSignature(policy, accessPolicyIdentifier, startPartitionKey, startRowKey, endPartitionKey, endRowKey, protocols, ipAddressOrRange);
            return Table.StorageUri.PrimaryUri + sasToken;
        }

        #endregion
    }
}
