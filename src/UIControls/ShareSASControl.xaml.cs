using AzureStorageManager.ViewModels;
using System.Windows.Controls;
using System.Windows;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for ShareSASControl.xaml
    /// </summary>
    public partial class ShareSASControl : UserControl
    {
        public ShareSASControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null unless DataContext is a SharePropertiesViewModel, which Generate requires.
        /// </summary>
        SharePropertiesViewModel Properties
        {
            get { return DataContext as SharePropertiesViewModel; }
        }

        /// <summary>
        /// Runs synchronously on the UI thread; the button stays enabled.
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
