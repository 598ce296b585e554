using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Asks for the name and the quota of a new file share.
    /// </summary>
    public partial class NewShareWindow : Window
    {
        public NewShareWindow()
        {
            InitializeComponent();
        }

        public string ShareName => txtName.Text.Trim();

        public int ShareSize => int.TryParse(txtSize.Text, out var size) ? size : 0;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
