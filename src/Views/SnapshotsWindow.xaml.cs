/*
 * Forwards window events to the SnapshotsViewModel of the CloudFileViewModel set as DataContext.
 * Loading starts a refresh, and each button awaits one snapshot operation.
 */
using System.Windows;
using AzureStorageManager.ViewModels.Blobs;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Lists the snapshots of the blob given as DataContext, and creates, deletes and restores
    /// them.
    /// </summary>
    public partial class SnapshotsWindow : Window
    {
        public SnapshotsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read from DataContext on every call, so it follows a DataContext change. A DataContext
        /// of another type throws InvalidCastException.
        /// </summary>
        private SnapshotsViewModel Snapshots => ((ViewModels.CloudFileViewModel)DataContext).Snapshots;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Not awaited, so the window appears before the list has loaded.
            Snapshots.AsyncRefresh();
        }

        private async void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            await Snapshots.CreateSnapshot();
        }

        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            await Snapshots.DeleteSnapshot();
        }

        private async void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            await Snapshots.RestoreSnapshot();
        }
    }
}
