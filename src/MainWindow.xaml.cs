/*
 * Turns menu, toolbar, tree, drag-and-drop and paging events into actions on a MainViewModel that
 * is created when the window loads. Most actions test the runtime type of
 * viewModel.SelectedFolder, may show a modal dialog owned by this window, then build a job view
 * model from the selection and the dialog's values and start it on a thread-pool task. Jobs start
 * by one of three routes: MainViewModel.AddJobAndRun, this class's private AddJobAndRun, or an
 * inline Jobs.Add followed by Task.Run. Expanding or selecting tree items loads folder contents
 * lazily. Closing the window asks for confirmation while any background or running jobs are
 * counted.
 */
using AzureStorageManager.Common;
using AzureStorageManager.ViewModels;
using AzureStorageManager.ViewModels.Jobs;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AzureStorageManager.Views;
using AzureStorageManager.ViewModels.Files;
using AzureStorageManager.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using AzureStorageManager.Resources;

namespace AzureStorageManager
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Assigned in Window_Loaded; the handlers below that read it assume the Loaded event has
		/// already run.
		/// </summary>
		private MainViewModel viewModel;
		private const string BlobFormat = "BlobFormat";

		public MainWindow()
		{
			InitializeComponent();
		}

		private void mnuExit_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}


		/// <summary>
		/// DispatcherHelper.Initialize runs before the view model is built. The one MainViewModel
		/// instance becomes the DataContext and is also published through ViewModelLocator.Main, so
		/// code that reads the locator sees the same object the window binds to.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			DispatcherHelper.Initialize();

			this.DataContext = this.viewModel = new MainViewModel();
			ViewModelLocator.Main = this.viewModel;

			// Expanded is a routed event that bubbles, so this one handler on the TreeView
			// receives expansions of nested items at any depth.
			this.trvFolders.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnTreeItemExpanded));
		}

		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			// Delegates compare equal by target and method, so this new delegate removes the one
			// added in Window_Loaded.
			this.trvFolders.RemoveHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnTreeItemExpanded));
		}

		/// <summary>
		/// Loads a folder's children the first time its tree node is expanded.
		/// </summary>
		private void OnTreeItemExpanded(object sender, RoutedEventArgs e)
		{
			// OriginalSource is the node that was actually expanded, which may be deep in the tree
			// rather than the TreeView that raised the handler.
			var item = e.OriginalSource as TreeViewItem;
			if (item != null)
			{
				var vmFolder = item.DataContext as FolderViewModel;
				// The IsLoaded and IsLoading checks keep a second expansion, or one made while a
				// load is already in flight, from starting another refresh.
				if (vmFolder != null && !vmFolder.IsLoaded && !vmFolder.IsLoading)
				{
					// Folders is emptied before the refresh, so whatever children the node held
					// are replaced by the refreshed list rather than added to.
					vmFolder.Folders.Clear();
					vmFolder.AsyncRefresh();
				}
			}
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// The result is null when the selected item is not a TreeItemViewModel, and the null
			// check below then skips loading.
			this.viewModel.SelectedFolder = this.trvFolders.SelectedItem as TreeItemViewModel;
			if (this.viewModel.SelectedFolder != null && 
				!this.viewModel.SelectedFolder.IsLoaded)
			{
				// An item that is already loaded is not reloaded on reselection; a double-click on
				// the selected node forces a reload instead.
				this.viewModel.SelectedFolder.AsyncRefresh();
			}
		}	

		private void mnuOptions_Click(object sender, RoutedEventArgs e)
		{
			if (new OptionsWindow { Owner = this }.ShowDialog() == true)
			{
			}
		}

		/// <summary>
		/// Each dropped path gets its own upload job, aimed at the selected container or blob
		/// directory.
		/// </summary>
		private void grdFiles_Drop(object sender, DragEventArgs e)
		{
			if (viewModel.SelectedFolder == null) { return; }

			var container = viewModel.SelectedFolder as ContainerViewModel;
			// Each cast gives null unless the selection is of that type; both values go to every
			// job, and the job works out which one to use.
			var directory = viewModel.SelectedFolder as DirectoryViewModel;

			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
				foreach(string localPath in files)
				{
					// A path whose attributes include the Directory flag becomes a folder upload;
					// any other path becomes a single-file upload.
					var attr = File.GetAttributes(localPath);
					JobViewModel job = null;
					if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
					{
						job = new JobUploadFolderViewModel {
							Container = container,
							Directory = directory,
							Folder = localPath
						};
					}
					else 
					{
						job = new JobUploadFileViewModel
						{ 
							File = localPath,
							Container = container,
							Directory = directory
						};
					}

					viewModel.AddJobAndRun(job);				
				}
			}
		}


		private void mnuOpenStorage_Click(object sender, RoutedEventArgs e)
		{
			var connectDialog = new StorageAccountWindow { Owner = this };
			// The dialog edits the object returned by Clone, not viewModel.StorageAccount; when
			// the dialog returns true, that edited object backs a new root StorageViewModel.
			var storage = viewModel.StorageAccount.Clone();
			connectDialog.DataContext = storage;
			if (connectDialog.ShowDialog() == true)
			{
				viewModel.Folders.Add(new StorageViewModel { StorageAccount = storage });
			}
		}

		/// <summary>
		/// Runs only when a BlobsViewModel is selected; the dialog supplies the container's name
		/// and access type.
		/// </summary>
		void NewContainer()
		{
			var blobsViewModel = this.viewModel.SelectedFolder as BlobsViewModel;
			if (blobsViewModel == null) { return; }

			var newContainer = new NewContainerWindow { Owner = this };
			if (newContainer.ShowDialog() == true)
			{
				var vmJob = new JobCreateContainerViewModel
				{
					Blobs = blobsViewModel,
					ContainerName = newContainer.ContainerName,
					AccessType = newContainer.AccessType
				};
				// The job is added to Jobs on the UI thread before Task.Run, so it is in the list
				// before Run begins on the pool.
				viewModel.Jobs.Add(vmJob);

				Task.Run(() =>
				{
					vmJob.Run();
				});	
			}
		}

		private void btnCopy_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder == null) { return; }
			// Only the selected tree item is stored in the shared clipboard view model; nothing is
			// copied yet.
			ViewModelLocator.Clipboard.CopyItem(viewModel.SelectedFolder);
		}

		private void btnPaste_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder == null) { return; }
			var clipboard = ViewModelLocator.Clipboard;
			if (!clipboard.CanPaste) { return; }
			// DoPaste takes no target argument here. A selected folder and CanPaste are both
			// required before it is called.
			clipboard.DoPaste();
		}

		private void mnuOpenXml_Click(object sender, RoutedEventArgs e)
		{
			OpenXmlFile();			
		}

		/// <summary>
		/// Replaces the whole tree with the contents of a chosen XML file.
		/// </summary>
		private void OpenXmlFile()
		{
			var dialog = new OpenFileDialog();
			dialog.Filter = " Xml Document|*.xml";
			if (dialog.ShowDialog() == true && File.Exists(dialog.FileName))
			{
				// The current tree is cleared before loading, so a file that fails to load leaves
				// the tree empty and only the error message is shown.
				viewModel.Clear();

				if (!viewModel.LoadFromXml(dialog.FileName))
				{
					MessageBoxHelper.Invalid(StringResources.MessageInvalidManagerXml);
				}
			}
		}

		private void mnuSaveAsXml_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new SaveFileDialog();
			dialog.Filter = " Xml Document|*.xml";
			if (dialog.ShowDialog() == true)
			{
				// An existing file at the chosen path is deleted first, so SaveAsXml always writes
				// to a path with no file on it.
				if (File.Exists(dialog.FileName))
				{
					File.Delete(dialog.FileName);
				}

				viewModel.SaveAsXml(dialog.FileName);
			}
		}

		private void mnuAbout_Click(object sender, RoutedEventArgs e)
		{
			var helpDialog = new AboutWindow { 
				Owner = this,
				AppName = "Azure Storage Manager",
				AppVersion = "v1.0"
			};
			helpDialog.ShowDialog();
		}

		/// <summary>
		/// Asks for confirmation with the container's name, then deletes it through a job.
		/// </summary>
		void DeleteContainer()
		{
			if (viewModel.SelectedFolder == null ||
			    !(viewModel.SelectedFolder is ContainerViewModel))
			{
				return;
			}

			var container = viewModel.SelectedFolder as ContainerViewModel;
			if (!MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteContainer, container.Name)) { return; }
			// Storage is the container's parent cast to BlobsViewModel, and is null if the parent
			// is of another type.
			var blobs = container.Parent as BlobsViewModel;
			var vmJob = new JobDeleteContainerViewModel
			{
				Container = container,
				Storage = blobs
			};
			viewModel.Jobs.Add(vmJob);

			Task.Run(() =>
			{
				vmJob.Run();
			});
		}

		private void mnuHelp_Click(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo("http://help.example/"));
		}

		void NewShare()  
		{
			// Runs only when a FilesViewModel is selected; the dialog supplies the share's name
			// and size.
			var filesViewModel = this.viewModel.SelectedFolder as FilesViewModel;
			if (filesViewModel == null) { return; }

			var newShare = new NewShareWindow { Owner = this };
			if (newShare.ShowDialog() == true)
			{
				var vmJob = new JobCreateShareViewModel
				{
					Files = filesViewModel,
					ShareName = newShare.ShareName,
					ShareSize = newShare.ShareSize					
				};
				viewModel.Jobs.Add(vmJob);

				Task.Run(() =>
				{
					vmJob.Run();
				});	
			}
		}

		void DeleteShare()
		{
			// The confirmation is asked only once the selection is known to be a share, because
			// the || stops at a null share.
			var share = viewModel.SelectedFolder as ShareViewModel;
			if (share == null ||
			    !MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteShare, share.Name))
			{
				return;
			}

			var job = new JobDeleteShareViewModel { Share = share };
			viewModel.AddJobAndRun(job);
		}

		private void btnSnapshot_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedItem == null) { return; }
			var fileItem = viewModel.SelectedItem as CloudFileViewModel;
		}

		private void btnSnapshots_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedItem == null) { return; }

			// Only CloudFileViewModel items open the snapshot list, which binds directly to that
			// file item.
			var fileItem = viewModel.SelectedItem as CloudFileViewModel;
			if (fileItem != null)
			{
				var dialog = new SnapshotsWindow { DataContext = fileItem, Owner = this };
				if (dialog.ShowDialog() == true)
				{

				}
			}
		}
		#region Download

		/// <summary>
		/// The first matching type test wins, so a selection matching more than one of these types
		/// goes to the earlier branch.
		/// </summary>
		private void btnDownload_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder is ContainerViewModel)
			{
				DownloadContainer();
			}
			else if (viewModel.SelectedFolder is FileDirectoryViewModel)
			{
				DownloadShareDirectory();
			}
			else if (viewModel.SelectedFolder is DirectoryViewModel)
			{
				DownloadDirectory();
			}
		}

		private void DownloadDirectory()
		{
			var openDialog = new CommonOpenFileDialog();
			openDialog.IsFolderPicker = true;
			// With IsFolderPicker set, FileName holds the path of the chosen folder.
			if (openDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				var vmJob = new JobDownloadDirectoryViewModel
				{
					Directory = viewModel.SelectedFolder as DirectoryViewModel,
					LocalPath = openDialog.FileName
				};

				viewModel.AddJobAndRun(vmJob);
			}

		}

		private void DownloadShareDirectory()
		{
			var openDialog = new CommonOpenFileDialog();
			openDialog.IsFolderPicker = true;
			if (openDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				var vmJob = new JobDownloadFolderViewModel
				{
					Directory = viewModel.SelectedFolder as FileDirectoryViewModel,
					LocalFolder = openDialog.FileName
				};

				viewModel.AddJobAndRun(vmJob);
			}
		}

		private void DownloadContainer()
		{
			var openDialog = new CommonOpenFileDialog();
			openDialog.IsFolderPicker = true;
			if (openDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				// The toolbar download uses the parallel container job. btnDownloadContainer_Click
				// uses JobDownloadContainerViewModel instead.
				var vmJob = new JobDownloadContainerParallelViewModel
				{			
					Container = viewModel.SelectedFolder as ContainerViewModel,
					LocalPath = openDialog.FileName
				};

				viewModel.AddJobAndRun(vmJob);
			}
		}
		#endregion

		private void grdTableItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Setting Cancel keeps the window open. When both job counters are zero, the window closes
		/// without asking.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (viewModel.BackgroundJobs > 0 || viewModel.RunningJobs > 0)
			{
				if (!MessageBoxHelper.CloseConfirmed())
				{
					e.Cancel = true;
				}			
			}
		}

		/// <summary>
		/// Runs only when a QueuesViewModel is selected; the dialog supplies the name of the new
		/// queue.
		/// </summary>
		void NewQueue()
		{
			var queues = viewModel.SelectedFolder as QueuesViewModel;
			if (queues == null) return;
			var window = new NewQueueWindow {Owner = this };
			if (window.ShowDialog() == true)
			{
				// SelectedFolder is cast again after the modal dialog instead of reusing queues.
				var vmJob = new JobCreateQueueViewModel { 
					Queues = viewModel.SelectedFolder as QueuesViewModel,
					QueueName = window.QueueName
				};
				viewModel.Jobs.Add(vmJob);

				Task.Run(() => { vmJob.Run(); });
			}
		}

		void DeleteQueue()
		{
			var queue = viewModel.SelectedFolder as QueueViewModel;
			
			if (queue == null) return;
			if (!MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteQueue, queue.Name)) return;
			var vmJob = new JobDeleteQueueViewModel { 
				Queue = queue, 
				Queues = queue.Parent as QueuesViewModel
			};
			viewModel.Jobs.Add(vmJob);

			Task.Run(() => { vmJob.Run(); });
		}

		private void btnNewQueueMessage_Click(object sender, RoutedEventArgs e)
		{
			var queue = viewModel.SelectedFolder as QueueViewModel;
			if (queue == null) { return; }
			var window = new NewQueueMessageWindow {Owner = this };
			if (window.ShowDialog() == true)
			{
				// Both the text and the byte form entered in the dialog are passed to the job.
				var vmJob = new JobNewQueueMessageViewModel { 
					Queue = queue,
					Message = window.Text,
					Bytes = window.Bytes
				};
				viewModel.Jobs.Add(vmJob);

				Task.Run(() => 
				{ 
					vmJob.Run(); 
				});
			}
			
		}

		private void btnDeleteQueueMessage_Click(object sender, RoutedEventArgs e)
		{
			var queue = viewModel.SelectedFolder as QueueViewModel;
			if (queue == null) { return; }
			// Needs both a selected queue and a message selected within it; without either,
			// nothing happens.
			if (queue.SelectedMessage == null) { return; }

			var job = new JobDeleteQueueMessageViewModel
			{
				QueueMessage = queue.SelectedMessage,
				Queue = queue
			};

			AddJobAndRun(job);
		}

		/// <summary>
		/// Adds the job on the UI thread, then runs it on the thread pool. The Task is not kept, so
		/// callers return before the job finishes.
		/// </summary>
		private void AddJobAndRun(JobViewModel vmJob)
		{
			viewModel.Jobs.Add(vmJob);

			Task.Run(() => { vmJob.Run(); });
		}

		private void NewTable()
		{
			var tablesViewModel = this.viewModel.SelectedFolder as TablesViewModel;
			if (tablesViewModel == null) { return; }

			var newTable = new NewTableWindow { Owner = this };
			if (newTable.ShowDialog() == true)
			{
				var job = new JobCreateTableViewModel
				{
					Tables = tablesViewModel,
					TableName = newTable.TableName
				};

				AddJobAndRun(job);
			}

		}

		void DeleteTable()
		{
			var table = viewModel.SelectedFolder as TableViewModel;
			if (table == null) return;
			
			if (!MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteTable, table.Name)) { return; }

			// Tables is the table's parent cast to TablesViewModel, and is null if the parent is
			// of another type.
			var job = new JobDeleteTableViewModel
			{
				Table = table,
				Tables = table.Parent as TablesViewModel
			};

			AddJobAndRun(job);
		}

		private void btnQueueProperty_Click(object sender, RoutedEventArgs e)
		{
			var queue = viewModel.SelectedFolder as QueueViewModel;
			if (queue == null) return;

			// Binds the dialog directly to the queue view model rather than to a separate
			// properties object.
			var newWindow = new PropQueueWindow {
				DataContext = queue,
				Owner = this
			};
			if (newWindow.ShowDialog() == true)
			{

			}
		}

		private void mnuImportExport_Click(object sender, RoutedEventArgs e)
		{
			// The import/export view model is given the main view model.
			var vmImportExport = new ImportExportViewModel(this.viewModel);
			var newWindow = new ImportExportWindow { Owner = this, DataContext = vmImportExport };
			if (newWindow.ShowDialog() == true)
			{

			}
		}

		void ShareProperty()
		{
			var share = viewModel.SelectedFolder as ShareViewModel;
			if (share == null) return;

			// Share, table and container properties come from the item's own Properties object, so
			// repeated dialogs reuse it; queue and directory properties get a new view model each
			// time.
			var vmProperties = share.Properties;
			// The refresh starts before ShowDialog, which blocks until the dialog closes; starting
			// it afterwards would refresh only once the dialog was gone.
			vmProperties.AsyncRefresh();
			var newWindow = new SharePropertiesWindow
			{
				Owner = this,
				DataContext = vmProperties
			};
			newWindow.ShowDialog();
		}

		private void btnDownloadContainer_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder == null ||
			    !(viewModel.SelectedFolder is ContainerViewModel))
			{
				return;
			}

			var container = viewModel.SelectedFolder as ContainerViewModel;
			var openDialog = new CommonOpenFileDialog();
			openDialog.IsFolderPicker = true;
			// This handler checks for a selected container itself before showing the folder
			// picker.
			if (openDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				var vmJob = new JobDownloadContainerViewModel
				{			
					Container = container,
					LocalPath = openDialog.FileName
				};

				AddJobAndRun(vmJob);
			}
		}

		private void btnUploadContainer_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder == null ||
			    !(viewModel.SelectedFolder is ContainerViewModel))
			{
				return;
			}

			var container = viewModel.SelectedFolder as ContainerViewModel;
			var openDialog = new CommonOpenFileDialog();
			openDialog.IsFolderPicker = true;
			if (openDialog.ShowDialog() == CommonFileDialogResult.Ok)
			{
				// Uploads the contents of the chosen local folder into the selected container.
				var vmJob = new JobUploadContainerViewModel
				{
					Container = container,
					LocalFolderPath = openDialog.FileName
				};

				AddJobAndRun(vmJob);
			}
		}

		/// <summary>
		/// Paging through a container's blobs is blocked while a page loads, as in FilesControl.
		/// </summary>
		private async void BlobPaging_OnFirstClick(object sender, RoutedEventArgs e)
		{
			var paging = (Controls.PagingControl)sender;
			// Paging stays disabled while the page task is awaited, so repeated clicks cannot
			// start overlapping page loads; it is enabled again once the await completes.
			paging.CanChangePage = false;
			await ((FolderViewModel)paging.DataContext).FirstPageAsync();
			paging.CanChangePage = true;
		}

		private async void BlobPaging_OnPreviousClick(object sender, RoutedEventArgs e)
		{
			var paging = (Controls.PagingControl)sender;
			paging.CanChangePage = false;
			await ((FolderViewModel)paging.DataContext).PreviousPageAsync();
			paging.CanChangePage = true;
		}

		private async void BlobPaging_OnNextClick(object sender, RoutedEventArgs e)
		{
			var paging = (Controls.PagingControl)sender;
			paging.CanChangePage = false;
			await ((FolderViewModel)paging.DataContext).NextPageAsync();
			paging.CanChangePage = true;
		}

		/// <summary>
		/// Forces a refresh of the selected node whether or not it is loaded, unlike a selection
		/// change, which refreshes only unloaded items.
		/// </summary>
		private void OnItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var item = sender as TreeViewItem;
			if (item != null && item.IsSelected)
			{
				(item.DataContext as TreeItemViewModel).AsyncRefresh();
			}
		}


		/// <summary>
		/// Picks the create action from the type of the selected node; a node matching none of
		/// these types is ignored.
		/// </summary>
		private void btnNew_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder is BlobsViewModel)
			{
				NewContainer();
			}
			else if (viewModel.SelectedFolder is QueuesViewModel)
			{
				NewQueue();
			}
			else if (viewModel.SelectedFolder is TablesViewModel)
			{
				NewTable();
			}
			else if (viewModel.SelectedFolder is FilesViewModel)
			{
				NewShare();
			}
			else if (viewModel.SelectedFolder is FileDirectoryViewModel)
			{
				NewDirectory();
			}
		}

		private void NewDirectory()
		{
			var directoryViewModel = this.viewModel.SelectedFolder as FileDirectoryViewModel;
			if (directoryViewModel == null) { return; }

			var newDirectory = new Views.NewDirectoryWindow { Owner = this };
			if (newDirectory.ShowDialog() == true)
			{
				var job = new JobCreateDirectoryViewModel
				{
					Directory = directoryViewModel,
					DirectoryName = newDirectory.DirectoryName
				};

				viewModel.AddJobAndRun(job);
			}
		}

		/// <summary>
		/// Picks the delete action from the selection's type, first match wins; each action asks
		/// for confirmation itself.
		/// </summary>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder is ContainerViewModel)
			{
				DeleteContainer();
			}
			else if (viewModel.SelectedFolder is DirectoryViewModel)
			{
				DeleteBlobDirectory();
			}
			else if (viewModel.SelectedFolder is QueueViewModel)
			{
				DeleteQueue();
			}
			else if (viewModel.SelectedFolder is TableViewModel)
			{
				DeleteTable();
			}
			else if (viewModel.SelectedFolder is ShareViewModel)
			{
				DeleteShare();
			}
			else if (viewModel.SelectedFolder is FileDirectoryViewModel)
			{
				DeleteDirectory();
			}
		}

		void DeleteBlobDirectory()
		{
			var directory = viewModel.SelectedFolder as DirectoryViewModel;
			if (directory == null || 
			    !MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteSubDirectory, directory.Name))
			{
				return;
			}

			var job = new JobDeleteBlobDirectoryViewModel { Directory = directory };
			viewModel.AddJobAndRun(job);
		}

		void DeleteDirectory()
		{
			var directory = viewModel.SelectedFolder as FileDirectoryViewModel;
			if (directory == null ||
			    !MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmDeleteDirectory, directory.Name))
			{
				return;
			}

			// Force is set to true for every directory delete started here.
			var job = new JobDeleteDirectoryViewModel
			{
				Directory = directory,
				Force = true
			};
			viewModel.AddJobAndRun(job);
		}

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder is StorageViewModel)
			{
				RemoveStorage();
			}
		}

		/// <summary>
		/// Takes the account out of the root Folders collection only; no job is created and no
		/// remote call is made here.
		/// </summary>
		void RemoveStorage()
		{
			var storage = viewModel.SelectedFolder as StorageViewModel;
			if (storage == null) { return; }

			if (MessageBoxHelper.DeleteConfirmed(StringResources.MessageConfirmRemoveStorage, storage.Name))
			{
				viewModel.Folders.Remove(storage);
			}
		}

		/// <summary>
		/// Picks the properties dialog from the selection's type; a node matching none of these
		/// types shows nothing.
		/// </summary>
		private void btnProperty_Click(object sender, RoutedEventArgs e)
		{
			if (viewModel.SelectedFolder is ShareViewModel)
			{
				ShareProperty();
			}
			else if (viewModel.SelectedFolder is FileDirectoryViewModel)
			{
				DirectoryProperty();
			}
			else if (viewModel.SelectedFolder is ContainerViewModel)
			{
				ContainerProperty();
			}
			else if (viewModel.SelectedFolder is StorageViewModel)
			{
				StorageProperty();
			}
			else if (viewModel.SelectedFolder is TableViewModel)
			{
				TableProperty();
			}
			else if (viewModel.SelectedFolder is QueueViewModel)
			{
				QueueProperty();
			}
		}

		void QueueProperty()
		{
			var queue = viewModel.SelectedFolder as QueueViewModel;
			if (queue == null) { return; }
			// A fresh properties view model is built for the queue each time and refreshed before
			// the dialog opens.
			var vmProperties = new QueuePropertiesViewModel(queue);
			vmProperties.AsyncRefresh();
			var newWindow = new QueuePropertiesWindow
			{
				Owner = this,
				DataContext = vmProperties
			};
			newWindow.ShowDialog();
		}

		void DirectoryProperty()
		{
			var directory = viewModel.SelectedFolder as FileDirectoryViewModel;
			if (directory == null) { return; }
			var vmProperties = new DirectoryPropertiesViewModel(directory);
			vmProperties.AsyncRefresh();
			var newWindow = new DirectoryPropertiesWindow
			{
				Owner = this,
				DataContext = vmProperties
			};
			newWindow.ShowDialog();
		}

		void StorageProperty()
		{
			var storage = viewModel.SelectedFolder as StorageViewModel;
			if (storage == null) { return; }
			// Unlike the other property dialogs, this one shows storage.Properties without
			// starting a refresh first.
			var newWindow = new StoragePropertiesWindow
			{
				Owner = this,
				DataContext = storage.Properties
			};
			newWindow.ShowDialog();
		}

		void TableProperty()
		{
			var table = viewModel.SelectedFolder as TableViewModel;
			if (table == null) { return; }

			var vmProperties = table.Properties;
			vmProperties.AsyncRefresh();
			var newWindow = new TablePropertiesWindow
			{
				Owner = this,
				DataContext = vmProperties
			};
			newWindow.ShowDialog();
		}

		void ContainerProperty()
		{
			var container = viewModel.SelectedFolder as ContainerViewModel;
			if (container == null) { return; }

			var vmProperties = container.Properties;
			vmProperties.AsyncRefresh();
			var newWindow = new ContainerPropertiesWindow
			{
				Owner = this,
				DataContext = vmProperties
			};
			newWindow.ShowDialog();
		}

		private void btnOpen_Click(object sender, RoutedEventArgs e)
		{
			// The same open flow as the File menu, so both clear the tree before loading.
			OpenXmlFile();
		}

		private void btnBackup_Click(object sender, RoutedEventArgs e)
		{
			
		}

		private void mnuAttachStorageUsingSAS_Click(object sender, RoutedEventArgs e)
		{
			
		}
	}
}
