using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Asks for the name of a new directory.
    /// </summary>
    public partial class NewDirectoryWindow : Window
    {
        public NewDirectoryWindow()
        {
            InitializeComponent();
        }

        public string DirectoryName => txtName.Text.Trim();

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
