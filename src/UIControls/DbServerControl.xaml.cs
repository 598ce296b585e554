using System.Windows.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for DbServerControl.xaml
    /// </summary>
    public partial class DbServerControl : UserControl
    {
        /// <summary>
        /// Only builds the visual tree from markup; this class adds no logic.
        /// </summary>
        public DbServerControl()
        {
            InitializeComponent();
        }
    }
}
