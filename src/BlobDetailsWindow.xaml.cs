using System.Windows;

namespace AzureStorageManager
{
    /// <summary>
    /// BlobDetailsWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BlobDetailsWindow : Window
    {
        public BlobDetailsWindow()
        {
            // Builds the layout from markup; without it the window stays empty.
            InitializeComponent();
        }
    }
}
