/*
 * Holds the file-type entries for the options view in one collection, which is created with the
 * instance and exposed read-only.
 */
using System.Collections.ObjectModel;

namespace AzureStorageManager.ViewModels.Options
{
    class OptionsViewModel : ViewModelBase
    {
        ObservableCollection<FileTypeViewModel> collectionFileTypes = new ObservableCollection<FileTypeViewModel>();
        public ObservableCollection<FileTypeViewModel> FileTypes { get { return collectionFileTypes; } }
    }
}
