/*
 * Code-behind that forwards metadata button clicks to the PropertiesViewModel held in the
 * DataContext. Add and remove act at once, while update is awaited with its button turned off
 * until it finishes.
 */
using System.Windows;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for MetadataControl.xaml
    /// </summary>
    public partial class MetadataControl
    {
        public MetadataControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read again on each click, so it follows DataContext changes; it yields null when the
        /// DataContext is of another type.
        /// </summary>
        PropertiesViewModel Properties
        {
            get { return DataContext as PropertiesViewModel; }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Properties.AddMetadata();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            Properties.RemoveSelectedMetadata();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Turning the button off during the await keeps a second click from starting an
        /// overlapping metadata update.
        /// </summary>
        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            btnUpdate.IsEnabled = false;
            await Properties.UpdateMetadata();
            btnUpdate.IsEnabled = true;
        }
    }
}
