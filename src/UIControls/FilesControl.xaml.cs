/*
 * Code-behind for a grid of share files that turns user actions into jobs against the
 * FileDirectoryViewModel in DataContext. Selection changes update bindable flags and a selection
 * count. Dropping or picking local paths creates upload jobs, and delete and download create one
 * job per selected row; every job is passed to ViewModelLocator.Main.AddJobAndRun. The paging
 * buttons await the directory's page methods with the pager locked until each call returns. The
 * properties button opens a modal window bound to the selected file's properties view model.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using AzureStorageManager.Helpers;
using AzureStorageManager.Resources;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Files;
using AzureStorageManager.ViewModels.Jobs;
using AzureStorageManager.Views;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for FilesControl.xaml
    /// </summary>
    public partial class FilesControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Bindable flags for enabling commands in XAML; all default to false, so nothing is
        /// enabled until a row is selected.
        /// </summary>
        public static readonly DependencyProperty CanDeleteProperty =
            DependencyProperty.Register("CanDelete", typeof(bool), typeof(FilesControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanPropertiesProperty =
            DependencyProperty.Register("CanProperties", typeof(bool), typeof(FilesControl),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanCopyProperty =
            DependencyProperty.Register("CanCopy", typeof(bool), typeof(FilesControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Number of selected rows; 0 by default and whenever the grid reports no selection
        /// collection.
        /// </summary>
        public static readonly DependencyProperty ItemsSelectedProperty =
            DependencyProperty.Register("ItemsSelected", typeof(int), typeof(FilesControl),
                new PropertyMetadata(0));

        #endregion

        public FilesControl()
        {
            InitializeComponent();
        }

        #region Dependency properties

        public bool CanDelete
        {
            get { return (bool)GetValue(CanDeleteProperty); }
            set { SetValue(CanDeleteProperty, value); }
        }

        public bool CanProperties
        {
            get { return (bool)GetValue(CanPropertiesProperty); }
            set { SetValue(CanPropertiesProperty, value); }
        }

        public bool CanCopy
        {
            get { return (bool)GetValue(CanCopyProperty); }
            set { SetValue(CanCopyProperty, value); }
        }

        public int ItemsSelected
        {
            get { return (int)GetValue(ItemsSelectedProperty); }
            set { SetValue(ItemsSelectedProperty, value); }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Null when DataContext is anything other than a FileDirectoryViewModel.
        /// </summary>
        private FileDirectoryViewModel Directory
        {
            get { return DataContext as FileDirectoryViewModel; }
        }

        #endregion

        #region Events

        private void grdFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Delete, properties and copy all follow one test: SelectedItem, the first selected
            // row, is non-null only when at least one row is selected.
            CanDelete = CanProperties = (grdFiles.SelectedItem != null);

            CanCopy = CanDelete;

            // For example, selecting three rows sets ItemsSelected to 3, while the three flags
            // stay true.
            ItemsSelected = grdFiles.SelectedItems != null ? grdFiles.SelectedItems.Count : 0;
        }

        #endregion

        #region Drop

        private void grdFiles_Drop(object sender, DragEventArgs e)
        {
            // Without a directory view model there is no target share folder, so the drop is
            // ignored.
            if (Directory == null)
            {
                return;
            }

            // Only file drops are handled; the payload is an array of local paths, which may mix
            // files and folders.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                Upload(files);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts one job per path and picks the job type from the path's attributes on disk:
        /// folders get a folder upload job and files a single-file upload job, both targeting the
        /// current Directory.
        /// </summary>
        private void Upload(IEnumerable<string> files)
        {
            foreach (var file in files)
            {
                // File.GetAttributes reads the path from disk and throws if the path does not
                // exist.
                var attr = File.GetAttributes(file);
                JobViewModel job;

                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    job = new JobUploadFolderToShareViewModel {Directory = Directory, Folder = file};
                }
                else
                {
                    job = new JobUploadFileToShareViewModel {File = file, Directory = Directory};
                }

                ViewModelLocator.Main.AddJobAndRun(job);
            }
        }

        #endregion

        #region Commands

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var files = grdFiles.SelectedItems;

            // Returns on an empty selection before asking anything; otherwise one confirmation
            // covers the whole selection.
            if (files == null || files.Count == 0 ||
                !MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteFile))
            {
                return;
            }

            // Each selected row becomes its own delete job, so the files are deleted by separate
            // jobs.
            foreach (var item in files)
            {
                var job = new JobDeleteFileViewModel { File = item as ShareFileViewModel };
                ViewModelLocator.Main.AddJobAndRun(job);
            }
        }

        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            ShowPropertyDialog();
        }

        private void ShowPropertyDialog()
        {
            // When several rows are selected, only the first is shown.
            var selectedFile = grdFiles.SelectedItem as ShareFileViewModel;

            if (selectedFile == null)
            {
                return;
            }

            var propertyWindow = new FilePropertiesWindow();
            var propVm = selectedFile.Properties;

            // The refresh is started before the window is shown, and the call is not awaited here.
            propVm.AsyncRefresh();

            // Setting the owner keeps the dialog above the main window; ShowDialog does not return
            // until the dialog closes.
            propertyWindow.Owner = Application.Current.MainWindow;
            propertyWindow.DataContext = propVm;
            propertyWindow.ShowDialog();
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // A folder picker: all selected files are downloaded into the one folder chosen here.
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                Download(dialog.FileName);
            }
        }

        /// <summary>
        /// Each selected row gets its own download job into the same local folder.
        /// </summary>
        private void Download(string folder)
        {
            foreach (var item in grdFiles.SelectedItems)
            {
                var job = new JobDownloadFileViewModel
                {
                    File = item as ShareFileViewModel,
                    LocalFolder = folder
                };

                ViewModelLocator.Main.AddJobAndRun(job);
            }
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // Several folders can be chosen at once; Upload treats each path as a folder or a file
            // according to its attributes.
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true,
                Multiselect = true
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                var files = dialog.FileNames;
                Upload(files);
            }
        }

        #endregion

        #region Paging

        private async void PagingControl_OnFirstClick(object sender, RoutedEventArgs e)
        {
            // The pager is locked while the page loads so that a second click cannot start an
            // overlapping request, and it is unlocked once the await returns.
            ctrPaging.CanChangePage = false;
            await Directory.FirstPageAsync();
            ctrPaging.CanChangePage = true;
        }

        private async void PagingControl_OnPreviousClick(object sender, RoutedEventArgs e)
        {
            ctrPaging.CanChangePage = false;
            await Directory.PreviousPageAsync();
            ctrPaging.CanChangePage = true;
        }

        private async void PagingControl_OnNextClick(object sender, RoutedEventArgs e)
        {
            ctrPaging.CanChangePage = false;
            await Directory.NextPageAsync();
            ctrPaging.CanChangePage = true;
        }

        #endregion
    }
}
