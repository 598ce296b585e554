/*
 * Code-behind that turns queue button clicks into jobs run by the main view model. A new message
 * comes from a modal dialog, and deletion targets the queue's selected message. Both jobs carry
 * the QueueViewModel taken from the DataContext.
 */
using System.Windows;
using AzureStorageManager.ViewModels;
using System.Windows.Controls;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for QueueControl.xaml
    /// </summary>
    public partial class QueueControl
    {
        public QueueControl()
        {
            InitializeComponent();
        }

        QueueViewModel Queue
        {
            get { return DataContext as QueueViewModel; }
        }

        private void btnNewQueueMessage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var dlg = new NewQueueMessageWindow();
            var dlgResult = dlg.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true from an accepted dialog
            // builds the job; false or null cancels.
            if ((dlgResult.HasValue) && (dlgResult == true))
            {
                // Create a New Job
                var job = new JobNewQueueMessageViewModel
                {
                    Message = dlg.Text,
                    Bytes = dlg.Bytes,
                    Queue = Queue
                };

                // Add job to the ViewModel and then Run
                ViewModelLocator.Main.AddJobAndRun(job);
            }
        }

        private void btnDeleteQueueMessage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no queue DataContext or no selected message there is nothing to delete, so no
            // job is queued.
            if (Queue == null || Queue.SelectedMessage == null) { return; }

            ViewModelLocator.Main.AddJobAndRun(new ViewModels.Jobs.JobDeleteQueueMessageViewModel
            {
                QueueMessage = Queue.SelectedMessage,
                Queue = Queue
            });
        }
    }
}
