using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Asks for the name of a new table.
    /// </summary>
    public partial class NewTableWindow : Window
    {
        public NewTableWindow()
        {
            InitializeComponent();
        }

        public string TableName => txtName.Text.Trim();

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
