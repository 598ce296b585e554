/*
 * Base class for tree nodes. It holds a link to the parent node plus selected and expanded flags,
 * and each flag raises change notification only when its value actually changes.
 */
using System.Windows;

namespace AzureStorageManager.ViewModels
{
    internal abstract class TreeItemViewModel : AsyncLoadViewModel
    {
        public TreeItemViewModel()
        {
            
        }

        public TreeItemViewModel(TreeItemViewModel parent)
            : this()
        {
            Parent = parent;
        }


        /// <summary>
        /// The parameterless constructor leaves this null. The other constructor and container
        /// methods such as AddFolder set it.
        /// </summary>
        public TreeItemViewModel Parent { get; set; }

        private bool isSelected;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                if (isExpanded == value)
                {
                    return;
                }

                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

    }
}
