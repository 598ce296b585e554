using System.Windows;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Edits the file type options that uploads read; edits apply as they are made.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        public OptionsWindow()
        {
            InitializeComponent();
            DataContext = OptionsHelper.Options;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
