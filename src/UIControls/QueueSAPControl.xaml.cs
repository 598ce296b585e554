/*
 * Forwards button clicks to the QueuePropertiesViewModel in DataContext. Add calls
 * AddSharedAccessPolicy. Update awaits UpdateSharedAccessPoliciesAsync with the Update button
 * disabled, so it cannot be pressed again until the save returns.
 */
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.Helpers;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for QueueSAPControl.xaml
    /// </summary>
    public partial class QueueSAPControl : UserControl
    {
        public QueueSAPControl()
        {
            InitializeComponent();
        }

        private QueuePropertiesViewModel Properties
        {
            get { return DataContext as QueuePropertiesViewModel; }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Properties.AddSharedAccessPolicy();
        }

        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = false;

            await Properties.UpdateSharedAccessPoliciesAsync();

            btnUpdate.IsEnabled = true;
        }
    }
}
