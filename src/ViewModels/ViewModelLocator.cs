/*
 * Static access points: Main starts null until assigned, and Clipboard is created at type
 * initialization.
 */
namespace AzureStorageManager.ViewModels
{
    static class ViewModelLocator
    {
        public static MainViewModel Main;
        public static ClipboardViewModel Clipboard = new ClipboardViewModel();
    }
}
