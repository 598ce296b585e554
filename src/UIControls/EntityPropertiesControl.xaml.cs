/*
 * Code-behind with no logic of its own; the constructor only builds the content defined in XAML.
 */
using System.Windows.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for EntityPropertiesControl.xaml
    /// </summary>
    public partial class EntityPropertiesControl : UserControl
    {
        public EntityPropertiesControl()
        {
            InitializeComponent();
        }
    }
}
