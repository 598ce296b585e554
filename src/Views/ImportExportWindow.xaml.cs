using System.Windows;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Jobs;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Chooses a source and a destination table; OK starts the backup of one into the other.
    /// </summary>
    public partial class ImportExportWindow : Window
    {
        public ImportExportWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var importExport = (ImportExportViewModel)DataContext;
            if (importExport.SourceTable == null || importExport.DestinationTable == null)
                return;

            ViewModelLocator.Main.AddJobAndRun(new JobBackupTableViewModel
            {
                SourceTable = importExport.SourceTable,
                DestTable = importExport.DestinationTable
            });
            DialogResult = true;
        }
    }
}
