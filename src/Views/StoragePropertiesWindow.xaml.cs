using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// The account and its shared access signature.
    /// </summary>
    public partial class StoragePropertiesWindow : Window
    {
        public StoragePropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
