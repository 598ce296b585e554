using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Shows the name, message count and metadata of the queue given as DataContext.
    /// </summary>
    public partial class PropQueueWindow : Window
    {
        public PropQueueWindow()
        {
            InitializeComponent();
        }
    }
}
