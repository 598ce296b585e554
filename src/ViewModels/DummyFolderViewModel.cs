/*
 * Folder whose Name always reads "Loading", whatever value is assigned.
 */
namespace AzureStorageManager.ViewModels
{
    class DummyFolderViewModel : FolderViewModel
    {
        public override string Name { get { return "Loading"; } set { base.Name = value; } }
    }
}
