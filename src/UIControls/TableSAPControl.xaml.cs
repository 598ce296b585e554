/*
 * Code-behind for a table's shared access policies, following the same pattern as the container
 * control: clicks go to the TablePropertiesViewModel in the DataContext.
 */
using AzureStorageManager.ViewModels;
using System.Windows.Controls;
using System.Windows;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for TableSAPControl.xaml
    /// </summary>
    public partial class TableSAPControl : UserControl
    {
        public TableSAPControl()
        {
            InitializeComponent();
        }

        TablePropertiesViewModel Properties
        {
            get { return DataContext as TablePropertiesViewModel; }
        }

        /// <summary>
        /// The handler is async void because it is an event handler; the button comes back on only
        /// after the update finishes.
        /// </summary>
        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = false;
            await Properties.UpdateSharedAccessPoliciesAsync();
            btnUpdate.IsEnabled = true;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Properties.AddSharedAccessPolicy();
        }
    }
}
