/*
 * Code-behind for editing a container's shared access policies. Add acts at once on the
 * ContainerPropertiesViewModel in the DataContext, and update awaits the async save.
 */
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.ViewModels;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for SharedAccessPoliciesControl.xaml
    /// </summary>
    public partial class SharedAccessPoliciesControl : UserControl
    {
        public SharedAccessPoliciesControl()
        {
            InitializeComponent();
        }

        ContainerPropertiesViewModel Properties
        {
            get { return DataContext as ContainerPropertiesViewModel; }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Properties.AddSharedAccessPolicy();
        }

        private async void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Turning the button off during the await keeps a second click from starting an
            // overlapping save of the policies.
            btnUpdate.IsEnabled = false;
            await Properties.UpdateSharedAccessPoliciesAsync();
            btnUpdate.IsEnabled = true;
        }
    }
}
