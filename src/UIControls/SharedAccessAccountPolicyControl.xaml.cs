using AzureStorageManager.ViewModels.Properties;
using System.Windows.Controls;
using System.Windows;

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
            Properties.GenerateUriWithSAS();
        }
    }
}
