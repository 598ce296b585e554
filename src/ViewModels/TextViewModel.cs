/*
 * A folder view with no members beyond its parameterless constructor.
 */
namespace AzureStorageManager.ViewModels
{
    class TextViewModel : FolderViewModel
    {
        public TextViewModel() : base() { }
    }
}
