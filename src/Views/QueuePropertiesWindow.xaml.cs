using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Metadata, access policies and shared access links of a queue.
    /// </summary>
    public partial class QueuePropertiesWindow : Window
    {
        public QueuePropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
