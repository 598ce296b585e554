/*
 * A folder item with a local path; StartSync is overridden to do nothing.
 */
namespace AzureStorageManager.ViewModels
{
    class LocalFolderViewModel : FolderViewModel
    {
        public string FolderPath { get; set; }

        public override void StartSync()
        {
        }
    }
}
