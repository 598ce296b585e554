using System.Windows.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for PropertiesControl.xaml
    /// </summary>
    public partial class PropertiesControl : UserControl
    {
        /// <summary>
        /// Holds no logic of its own beyond loading its XAML.
        /// </summary>
        public PropertiesControl()
        {
            InitializeComponent();
        }
    }
}
