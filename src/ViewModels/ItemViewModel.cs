
/*
 * Base for named items; the name raises change notification only when the new value differs from
 * the old one.
 */
namespace AzureStorageManager.ViewModels
{
    internal abstract class ItemViewModel : ViewModelBase
    {
        private string name;

        public virtual string Name
        {
            get { return name; }
            set
            {
                if (name == value) return;
                name = value;
                this.RaisePropertyChanged("Name");
            }
        }
    }
}
