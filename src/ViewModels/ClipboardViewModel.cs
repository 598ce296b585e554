/*
 * Tracks clipboard state for copying storage items between tree nodes. Selecting a tree node
 * updates CanCopy and CanPaste, selecting a list item updates CanItemCopy, and CopyItem records
 * the item that a later paste uses as its source. CreatePasteJob maps the recorded item and the
 * current selection to a copy job. Both the CanPaste check and DoPaste go through it, so the two
 * agree on which pairings can be pasted. The copied item stays until the next CopyItem, and
 * CanPaste is recomputed only when the tree selection changes.
 */
using AzureStorageManager.ViewModels.Files;
using AzureStorageManager.ViewModels.Jobs;
using System;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    class ClipboardViewModel : ViewModelBase
    {
        private bool _canCopy;

        /// <summary>
        /// Gets or sets whether the selected tree item (container, blob directory
        /// or file directory) can be copied.
        /// </summary>
        public bool CanCopy
        {
            get { return _canCopy; }
            set
            {
                if (_canCopy == value)
                    return;
                _canCopy = value;
                RaisePropertyChanged(@"CanCopy");
            }
        }

        private bool _canPaste;

        public bool CanPaste
        {
            get { return _canPaste; }
            set
            {
                if (_canPaste == value)
                    return;
                _canPaste = value;
                RaisePropertyChanged(@"CanPaste");
            }
        }

        private bool _canItemCopy;

        public bool CanItemCopy
        {
            get { return _canItemCopy; }
            set
            {
                if (_canItemCopy == value)
                    return;
                _canItemCopy = value;
                RaisePropertyChanged(@"CanItemCopy");
            }
        }

        /// <summary>
        /// Source of the next paste, set by CopyItem and kept until it is replaced.
        /// </summary>
        private ItemViewModel copiedItem;
        
        /// <summary>
        /// Last tree item passed to UpdateClipboardOnTreeItemSelectionChanged; CreatePasteJob uses
        /// it as the paste destination.
        /// </summary>
        private ItemViewModel selectedItem;

        public void UpdateClipboardOnTreeItemSelectionChanged(ItemViewModel vmItem)
        {
            // Only containers, blob directories and file directories can be copied from the tree.
            this.CanCopy = (vmItem is ContainerViewModel) || (vmItem is DirectoryViewModel) || (vmItem is FileDirectoryViewModel);

            // This must be stored before the CanPaste test below, because CreatePasteJob reads it
            // as the destination.
            selectedItem = vmItem;
            // Paste is offered only when something was copied, the target is not that same item,
            // and DoPaste has a copy job for the pair.
            this.CanPaste = this.copiedItem != null && !this.copiedItem.Equals(this.selectedItem) && CreatePasteJob() != null;
        }

        public void UpdateClipboardOnItemSelectionChanged(ItemViewModel vmItem)
        {
            // Blobs and share files in the item list can be copied; this flag is kept apart from
            // CanCopy, which covers tree items.
            this.CanItemCopy = (vmItem is BlobItemViewModel) || (vmItem is ShareFileViewModel);
        }

        public void CopyItem(ItemViewModel vmItem)
        {
            // CanPaste is not refreshed here; it changes on the next tree selection.
            this.copiedItem = vmItem;
        }

        public void CopyItems(List<ItemViewModel> lstItems)
        {

        }

        public void DoPaste()
        {
            // The job is built again from the current copiedItem and selectedItem, so paste
            // follows the same pairing rules as CanPaste, and an unsupported pair does nothing.
            var vmJob = CreatePasteJob();
            if (vmJob != null)
            {
                ViewModelLocator.Main.AddJobAndRun(vmJob);
            }
        }

        /// <summary>
        /// The copy job for the copied item and the selected one, or null for a pairing that is
        /// not pasted.
        /// </summary>
        private JobViewModel CreatePasteJob()
        {
            JobViewModel vmJob = null;
            
            // Five pairings give a job: container to container or to file directory; file
            // directory to container, blob directory or file directory; and blob directory to
            // container. Any other pair, including a null copied item, leaves vmJob null. For
            // example, a copied blob directory with a file directory selected gives null, so
            // CanPaste is false.
            if (copiedItem is ContainerViewModel)
            {
                if (selectedItem is ContainerViewModel)
                {
                    vmJob = new JobCopyContainerViewModel()
                    {
                        Source = copiedItem as ContainerViewModel,
                        Destination = selectedItem as ContainerViewModel
                    };
                }
                else if (selectedItem is FileDirectoryViewModel)
                {
                    vmJob = new JobCopyContainerToFileDirectoryViewModel()
                    {
                        Source = copiedItem as ContainerViewModel,
                        Destination = selectedItem as FileDirectoryViewModel
                    };
                }
            }
            else if (copiedItem is FileDirectoryViewModel)
            {
                if (selectedItem is ContainerViewModel)
                {
                    vmJob = new JobCopyFileDirectoryToContainerViewModel()
                        {
                            Source = copiedItem as FileDirectoryViewModel,
                            Destination = selectedItem as ContainerViewModel
                        };
                }
                else if (selectedItem is DirectoryViewModel)
                {
                    vmJob = new JobCopyFileDirectoryToBlobDirectoryViewModel()
                    {
                        Source = copiedItem as FileDirectoryViewModel,
                        Destination = selectedItem as DirectoryViewModel
                    };
                }
                else if (selectedItem is FileDirectoryViewModel)
                {
                    vmJob = new JobCopyFileDirectoryToFileDirectoryViewModel()
                    {
                        Source = copiedItem as FileDirectoryViewModel,
                        Destination = selectedItem as FileDirectoryViewModel
                    };
                }
            }
            else if (copiedItem is DirectoryViewModel)
            {
                if (selectedItem is ContainerViewModel)
                {
                    vmJob = new JobCopyBlobDirectoryToContainerViewModelV2()
                    {
                        Source = copiedItem as DirectoryViewModel,
                        Destination = selectedItem as ContainerViewModel
                    };
                }
            }

            return vmJob;
        }
    }
}
