using System.Windows;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Edits the settings of a storage account; OK closes only once the connection is verified.
    /// </summary>
    public partial class StorageAccountWindow : Window
    {
        public StorageAccountWindow()
        {
            InitializeComponent();
        }

        private async void btnOK_Click(object sender, RoutedEventArgs e)
        {
            btnOK.IsEnabled = false;
            if (await ((StorageAccountViewModel)DataContext).VerifyConnectionAsync())
            {
                DialogResult = true;
            }
            btnOK.IsEnabled = true;
        }
    }
}
