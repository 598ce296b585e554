using System.Windows;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.BackgroundJobs;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Entity count, partition count and size, access policies and shared access links of a
    /// table.
    /// </summary>
    public partial class TablePropertiesWindow : Window
    {
        public TablePropertiesWindow()
        {
            InitializeComponent();
        }

        private TablePropertiesViewModel Properties => (TablePropertiesViewModel)DataContext;

        private void btnCalcEntitiesCount_Click(object sender, RoutedEventArgs e)
        {
            new JobCalcTableEntitiesCountViewModel { TableProperties = Properties }.QueueJob();
        }

        private void btnCalcTableSize_Click(object sender, RoutedEventArgs e)
        {
            new JobCalcTableSizeViewModel { TableProperties = Properties }.QueueJob();
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            // An IP address that does not parse is reported instead of signing without it.
            try
            {
                Properties.GenerateUrlWithSASToken();
            }
            catch (System.ArgumentException ex)
            {
                MessageBoxHelper.Invalid(ex.Message);
            }
        }
    }
}
