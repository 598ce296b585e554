using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Properties and metadata of a share directory; its metadata is read-only.
    /// </summary>
    public partial class DirectoryPropertiesWindow : Window
    {
        public DirectoryPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
