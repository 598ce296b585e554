using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Generic;

using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Jobs;
using AzureStorageManager.Helpers;
using AzureStorageManager.Resources;
using AzureStorageManager.Views;
using AzureStorageManager.ViewModels.Tables;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for TableControl.xaml
    /// </summary>
    public partial class TableControl : UserControl
    {
        public TableControl()
        {
            InitializeComponent();
        }

        // Dependency Properties
        public static readonly DependencyProperty CanPropertiesProperty = DependencyProperty.Register("CanProperties", typeof(bool), typeof(TableControl), new PropertyMetadata(false));
        /// <summary>
        /// Defaults of false and 0 keep the selection-dependent actions off until a selection or
        /// DataContext change recomputes them.
        /// </summary>
        public static readonly DependencyProperty CanDeleteProperty = DependencyProperty.Register("CanDelete", typeof(bool), typeof(TableControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ItemsSelectedProperty = DependencyProperty.Register("ItemsSelected", typeof(int), typeof(TableControl), new PropertyMetadata(0));

        // Public Dependency Properties

        /// <summary>
        /// True if we can view the properties for the given table entity
        /// </summary>
        public bool CanProperties
        {
            get { return (bool)GetValue(CanPropertiesProperty); }
            set { SetValue(CanPropertiesProperty, value); }
        }

        /// <summary>
        /// True if a row can be deleted
        /// </summary>
        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            set { SetValue(CanDeleteProperty, value); }
        }

        public int ItemsSelected
        {
            get { return (int)GetValue(ItemsSelectedProperty); }
            set { SetValue(ItemsSelectedProperty, value); }
        }

        /// <summary>
        /// Strongly typed DataContext
        /// </summary>
        private TableViewModel Table
        {
            // Null unless DataContext is a TableViewModel; every handler except DataContextChanged
            // assumes it is set.
            get { return DataContext as TableViewModel; }
        }

        #region Events

        private void grdTableItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedItems counts as 0. Example: three selected rows give ItemsSelected 3
            // and CanDelete true; CanProperties needs only SelectedItem.
            ItemsSelected = (grdTableItems.SelectedItems == null) ? 0 : grdTableItems.SelectedItems.Count;
            CanProperties = (grdTableItems.SelectedItem != null);
            // Must follow the ItemsSelected assignment, since CanDelete reads the value just set.
            CanDelete = (ItemsSelected > 0);
        }

        /// <summary>
        /// Add initial columns to the DataGrid
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is TableViewModel))
                return;

            // Clearing first stops the default columns from piling up each time another table
            // becomes the context.
            grdTableItems.Columns.Clear();

            // Default columns
            AddDefaultColumns();

            // Dynamic columns
            AddDynamicColumns();

            // Set control states
            CanProperties = (grdTableItems.SelectedItem != null);
            // Recomputed from the grid rather than from ItemsSelected, matching the selection
            // present when the context changed.
            CanDelete = (grdTableItems.SelectedItems != null && grdTableItems.SelectedItems.Count > 0);
        }

        /// <summary>
        /// One-way bindings: the grid displays the keys and timestamp but never writes cell edits
        /// back to the row objects.
        /// </summary>
        public void AddDefaultColumns()
        {
            // PartitionKey
            var column = new DataGridTextColumn()
            {
                Header = "Partition Key",
                Binding = new Binding("PartitionKey") { Mode = BindingMode.OneWay }
            };
            grdTableItems.Columns.Add(column);
            // RowKey
            column = new DataGridTextColumn()
            {
                Header = "Row Key",
                Binding = new Binding("RowKey") { Mode = BindingMode.OneWay }
            };
            grdTableItems.Columns.Add(column);
            // Timestamp
            column = new DataGridTextColumn()
            {
                Header = "Timestamp",
                Binding = new Binding("Timestamp") { Mode = BindingMode.OneWay }
            };
            grdTableItems.Columns.Add(column);
        }

        public void AddDynamicColumns()
        {
            // Cant add dynamic bindings with this DataContext.
            // Instead using TableEntityViewModel
        }

        private void btnQuery_Click(object sender, RoutedEventArgs e)
        {
            // Refresh Query
            Table.AsyncRefresh();
        }

        /// <summary>
        /// Delete the selected entities from the table
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Check if none selected
            if ((grdTableItems.SelectedItems == null) || (grdTableItems.SelectedItems.Count == 0))
                return;

            // Check if we really want to proceed
            bool deleteConfirmed = MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteEntities);
            // Declining the prompt creates no job and leaves the selection as it is.
            if (!deleteConfirmed)
                return;

            // Get list of selected DynamicTableEntities
            List<TableEntityViewModel> entities = new List<TableEntityViewModel>();
            // Copies the selection into a list so later selection changes cannot alter what the
            // job deletes.
            foreach (var ent in grdTableItems.SelectedItems)
            {
                // A row that is not a TableEntityViewModel is added as null rather than skipped.
                entities.Add(ent as TableEntityViewModel);
            }

            var job = new JobDeleteTableEntitiesViewModel()
            {
                Table = Table,
                TableEntities = entities
            };
            // The handler returns once the job is queued; deletion runs in the background.
            ViewModelLocator.Main.AddJobAndRun(job);
        }

        /// <summary>
        /// Show properties for selected entity
        /// </summary>
        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            // Works on a single entity; with several rows selected, SelectedItem is the first
            // selected row.
            if ((grdTableItems.SelectedItem == null) || !(grdTableItems.SelectedItem is TableEntityViewModel))
                return;

            var entityVM = new TableEntityPropertiesViewModel((grdTableItems.SelectedItem as TableEntityViewModel).Entity);

            // Show properties window
            var win = new EntityPropertiesWindow()
            {
                Owner = Application.Current.MainWindow,
                DataContext = entityVM
            };
            // Modal and owned by the main window, so the table cannot be used until it closes.
            win.ShowDialog();
        }

        /// <summary>
        /// Delete all entities from table using the current query string
        /// </summary>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Check if we really want to delete
            if (!MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteAllEntities))
                return;

            // Delete all entities matching query string from Table

            // Job : Delete Query Entities
            var job = new JobDeleteQueryEntitiesViewModelV2()
            {
                Table = Table,
                FilterString = Table.QueryString
            };
            // FilterString captures the query string as it is now; later edits to the query do not
            // change this job.
            ViewModelLocator.Main.AddJobAndRun(job);
        }

        /// <summary>
        /// Show entities from today
        /// </summary>
        private void btnToday_Click(object sender, RoutedEventArgs e)
        {
            Table.ShowToday();
        }

        /// <summary>
        /// Show Query Builder window
        /// </summary>
        private void btnQueryBuilder_Click(object sender, RoutedEventArgs e)
        {
            // Launch query builder window
            var win = new TableQueryBuilderWindow()
            {
                Owner = Application.Current.MainWindow,
                DataContext = Table.QueryBuilder
            };

            // Check if it results in a new query
            var wdwResult = win.ShowDialog();
            // Only an explicit true result replaces QueryString; a cancelled builder leaves the
            // current query unchanged.
            if ((wdwResult.HasValue) && (wdwResult == true))
            {
                // A value that does not read as its property's type is reported, not sent.
                try
                {
                    Table.QueryString = Table.QueryBuilder.GetQueryString();
                }
                catch (System.FormatException ex)
                {
                    MessageBoxHelper.Invalid(ex.Message);
                }
            }
        }

        /// <summary>
        /// Paging is disabled until the page load completes, so repeated clicks cannot request
        /// overlapping pages.
        /// </summary>
        private async void PagingControl_OnFirstClick(object sender, RoutedEventArgs e)
        {
            ctrPaging.CanChangePage = false;
            await Table.FirstPageAsync();
            ctrPaging.CanChangePage = true;
        }

        /// <summary>
        /// Same paging guard as First.
        /// </summary>
        private async void PagingControl_OnPreviousClick(object sender, RoutedEventArgs e)
        {
            ctrPaging.CanChangePage = false;
            await Table.PreviousPageAsync();
            ctrPaging.CanChangePage = true;
        }

        /// <summary>
        /// Same paging guard as First.
        /// </summary>
        private async void PagingControl_OnNextClick(object sender, RoutedEventArgs e)
        {
            ctrPaging.CanChangePage = false;
            await Table.NextPageAsync();
            ctrPaging.CanChangePage = true;
        }

        #endregion
    }
}
