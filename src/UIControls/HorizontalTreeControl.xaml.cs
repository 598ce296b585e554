/*
 * Code-behind with no logic beyond building the content defined in XAML in its constructor.
 */
using System.Windows.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for HorizontalTreeControl.xaml
    /// </summary>
    public partial class HorizontalTreeControl : UserControl
    {
        public HorizontalTreeControl()
        {
            InitializeComponent();
        }
    }
}
