/*
 * A file item that carries its local file-system path.
 */
namespace AzureStorageManager.ViewModels
{
    class LocalFileViewModel : FileViewModel
    {
        public string FilePath { get; set; }
    }
}
