using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Quota, usage, metadata, access policies, shared access links and net use commands of a share.
    /// </summary>
    public partial class SharePropertiesWindow : Window
    {
        public SharePropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
