using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.Helpers;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for FileSASControl.xaml
    /// </summary>
    public partial class FileSASControl : UserControl
    {
        public FileSASControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed view of the DataContext; null for any other context type.
        /// </summary>
        private FilePropertiesViewModel Properties
        {
            get { return DataContext as FilePropertiesViewModel; }
        }

        /// <summary>
        /// The view model builds the URL and token; this handler only forwards the click.
        /// </summary>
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
