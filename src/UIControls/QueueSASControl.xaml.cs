using AzureStorageManager.ViewModels;
using System.Windows.Controls;
using System.Windows;
using AzureStorageManager.Helpers;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for QueueSASControl.xaml
    /// </summary>
    public partial class QueueSASControl : UserControl
    {
        public QueueSASControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null unless DataContext is a QueuePropertiesViewModel, which Generate requires.
        /// </summary>
        QueuePropertiesViewModel Properties
        {
            get { return DataContext as QueuePropertiesViewModel; }
        }

        /// <summary>
        /// Runs synchronously on the UI thread; the button is not disabled meanwhile.
        /// </summary>
        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            // An IP address that does not parse is reported instead of signing without it.
            try
            {
                Properties.GenerateUrlWithSASToken();
            }
            catch (System.ArgumentException ex)
            {
                MessageBoxHelper.Invalid(ex.Message);
            }
        }
    }
}
