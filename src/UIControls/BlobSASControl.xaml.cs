using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.ViewModels.Properties;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for BlobSASControl.xaml
    /// </summary>
    public partial class BlobSASControl : UserControl
    {
        public BlobSASControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed as the base class so any blob properties view model derived from it can drive this
        /// panel.
        /// </summary>
        BlobPropertiesViewModelBase Properties
        {
            get { return DataContext as BlobPropertiesViewModelBase; }
        }

        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            // An IP address that does not parse is reported instead of signing without it.
            try
            {
                Properties.GenerateUriWithSASToken();
            }
            catch (System.ArgumentException ex)
            {
                MessageBoxHelper.Invalid(ex.Message);
            }
        }
    }
}
