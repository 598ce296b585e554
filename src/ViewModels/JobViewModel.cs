/*
 * Abstract base for background jobs whose progress the UI observes. QueueJob starts Run on a
 * thread-pool task. Run bumps the shared running-jobs counter on ViewModelLocator.Main, marks the
 * job Running, calls the subclass's RunJob, records Completed or Failed, fixes Duration, then
 * lowers the counter. Failures go to overridable handlers that fill ExceptionMessage and
 * StatusMessage. Each property setter raises change notification only when the value actually
 * changes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using AzureStorageManager.Enums;
using Microsoft.WindowsAzure.Storage;

namespace AzureStorageManager.ViewModels
{
    abstract class JobViewModel : ViewModelBase
    {
        public JobViewModel()
        {
            Status = JobStatuses.NotStarted;
        }

        private JobStatuses status;
        public JobStatuses Status
        {
            get { return status; }
            set
            {
                if (status == value) return;
                status = value;
                RaisePropertyChanged("Status");
            }
        }

        private DateTime startTime;
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                if (startTime == value) return;
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        /// <summary>
        /// TimeSpan.MinValue marks a job with no final duration yet.
        /// </summary>
        private TimeSpan duration = TimeSpan.MinValue;
        public TimeSpan Duration
        {
            get
            {
                if (duration != TimeSpan.MinValue) return duration;
                // While the job is unfinished, this reports live elapsed time; for example,
                // StartTime 10:00:00 read at 10:00:05 gives 5 seconds. This path raises no
                // notification.
                return DateTime.Now - StartTime;
            }
            set
            {
                if (duration == value) return;
                duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        private string exceptionMessage;
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set
            {
                if (exceptionMessage == value) return;
                exceptionMessage = value;
                RaisePropertyChanged("ExceptionMessage");
            }
        }

        private string statusMessage;
        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                if (statusMessage == value) return;
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        public virtual string Name { get { return String.Empty; } }

        protected abstract void RunJob();

        protected virtual void Exception(Exception ex)
        {
            ExceptionMessage = ex.Message;
            // Without an inner exception the status text is cleared to empty.
            StatusMessage = ex.InnerException == null ? String.Empty : ex.InnerException.Message;
        }

        protected virtual void StorageException(StorageException storageException)
        {
            ExceptionMessage = storageException.Message;
            StatusMessage = storageException.RequestInformation.HttpStatusMessage;
        }

        /// <summary>
        /// Queues the callback on the UI dispatcher without waiting, so it may run after this
        /// method returns.
        /// </summary>
        protected virtual void InvokeAsync(Action callback)
        {
            DispatcherHelper.UIDispatcher.InvokeAsync(callback);
        }

        public virtual void Run()
        {
            // Paired with the decrement at the end, after both catch clauses.
            ViewModelLocator.Main.IncrementRunningJobs();
            Status = JobStatuses.Running;
            StartTime = DateTime.Now;
            try
            {
                RunJob();
                Status = JobStatuses.Completed;
            }
            catch (StorageException storageException)
            {
                StorageException(storageException);
                Status = JobStatuses.Failed;
            }
            catch (Exception ex)
            {
                Exception(ex);
                Status = JobStatuses.Failed;
            }
            // Replacing the sentinel freezes Duration at the job's final elapsed time.
            Duration = DateTime.Now - StartTime;
            ViewModelLocator.Main.DecrementRunningJobs();
        }

        public void QueueJob()
        {
            // The task is not awaited; outcomes surface only through Status and the message
            // properties.
            Task.Run(() => Run());
        }
    }
}
