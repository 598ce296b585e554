using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Properties, metadata and shared access links of a share file.
    /// </summary>
    public partial class FilePropertiesWindow : Window
    {
        public FilePropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
