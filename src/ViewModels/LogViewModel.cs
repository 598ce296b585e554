/*
 * A block blob view with nothing added, built by the base's parameterless constructor.
 */
namespace AzureStorageManager.ViewModels
{
    using ViewModels.Blobs;

    class LogViewModel : BlockBlobViewModel
    {
        public LogViewModel() : base() { }
    }
}
