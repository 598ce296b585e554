using System.Windows;
using Microsoft.WindowsAzure.Storage.Blob;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Asks for the name and the public access level of a new container.
    /// </summary>
    public partial class NewContainerWindow : Window
    {
        public NewContainerWindow()
        {
            InitializeComponent();
        }

        public string ContainerName => txtName.Text.Trim();

        public BlobContainerPublicAccessType AccessType => (BlobContainerPublicAccessType)cmbAccessType.SelectedItem;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
