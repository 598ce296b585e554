using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Every property of a table entity, with its type and value.
    /// </summary>
    public partial class EntityPropertiesWindow : Window
    {
        public EntityPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
