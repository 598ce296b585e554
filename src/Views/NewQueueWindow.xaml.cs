using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Asks for the name of a new queue.
    /// </summary>
    public partial class NewQueueWindow : Window
    {
        public NewQueueWindow()
        {
            InitializeComponent();
        }

        public string QueueName => txtName.Text.Trim();

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
