
/*
 * Gives an item a typed link to its parent view model.
 */
namespace AzureStorageManager.ViewModels
{
    internal abstract class ItemViewModel<T> : ItemViewModel
    {
        public T Parent { get; set; }
    }
}
