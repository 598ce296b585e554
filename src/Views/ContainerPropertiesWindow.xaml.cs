using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Properties, metadata, summary, access policies and shared access links of a container.
    /// </summary>
    public partial class ContainerPropertiesWindow : Window
    {
        public ContainerPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
