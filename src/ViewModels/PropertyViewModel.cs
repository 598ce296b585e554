/*
 * Plain name and value row with read-only and changed flags; its setters raise no change
 * notifications.
 */
namespace AzureStorageManager.ViewModels
{
    class PropertyViewModel : ViewModelBase
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsValueChanged { get; set; }
    }
}
