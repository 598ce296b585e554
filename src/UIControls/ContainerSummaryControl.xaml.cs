/*
 * Forwards two button clicks to the ContainerPropertiesViewModel held in DataContext: one calls
 * Calc directly, the other awaits UpdateAccessType.
 */
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.Helpers;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for ContainerSummaryControl.xaml
    /// </summary>
    public partial class ContainerSummaryControl : UserControl
    {
        public ContainerSummaryControl()
        {
            InitializeComponent();
        }

        private ContainerPropertiesViewModel ContainerProperties
        {
            get { return DataContext as ContainerPropertiesViewModel; }
        }

        private void btnCalc_Click(object sender, RoutedEventArgs e)
        {
            ContainerProperties.Calc();
        }

        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the update is awaited, so a second click cannot
            // start another update before the first returns.
            btnUpdate.IsEnabled = false;
            await ContainerProperties.UpdateAccessType();
            btnUpdate.IsEnabled = true;
        }
    }
}
