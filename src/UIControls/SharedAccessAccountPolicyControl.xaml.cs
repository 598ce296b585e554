using AzureStorageManager.ViewModels.Properties;
using System.Windows.Controls;
using System.Windows;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for SharedAccessAccountPolicyControl.xaml
    /// </summary>
    public partial class SharedAccessAccountPolicyControl : UserControl
    {
        public SharedAccessAccountPolicyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null unless DataContext is a StoragePropertiesViewModel; the account-level link is
        /// generated from it.
        /// </summary>
        StoragePropertiesViewModel Properties
        {
            get { return DataContext as StoragePropertiesViewModel; }
        }

        /// <summary>
        /// Runs synchronously on the UI thread.
        /// </summary>
        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            // An IP address that does not parse is reported instead of signing without it.
            try
            {
                Properties.GenerateUriWithSAS();
            }
            catch (System.ArgumentException ex)
            {
                MessageBoxHelper.Invalid(ex.Message);
            }
        }
    }
}
