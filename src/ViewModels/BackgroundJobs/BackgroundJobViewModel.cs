/*
 * Runs one unit of storage work in the background and reports its status, timing and error text
 * through property change notifications. Run is a fixed sequence: the StartJob hook, a job count
 * increment on the main view model, Running status and start time, then the subclass's RunJob.
 * Normal return leads to CompleteJob; a throw has its message recorded and leads to FailJob. After
 * either outcome come EndJob, the final Duration and the count decrement. QueueJob starts Run on a
 * thread pool task, so the setters here can fire off the UI thread; InvokeAsync lets subclasses
 * post work to the UI dispatcher.
 */
using Microsoft.WindowsAzure.Storage;
using System;
using System.Threading.Tasks;
using AzureStorageManager.Enums;

namespace AzureStorageManager.ViewModels.BackgroundJobs
{
    abstract class BackgroundJobViewModel : ViewModelBase
    {
        public BackgroundJobViewModel() : base()
        {
            // Set through the property so a change notification is raised when the value differs
            // from the field's default.
            Status = JobStatuses.NotStarted;
        }
        private JobStatuses status;
        public JobStatuses Status
        {
            get { return status; }
            set
            {
                if (status == value)
                {
                    return;
                }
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
                if (startTime == value)
                {
                    return;
                }
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }
        /// <summary>
        /// TimeSpan.MinValue marks "not finished yet"; once Run stores a real value, the getter
        /// returns it instead of computing one.
        /// </summary>
        private TimeSpan duration = TimeSpan.MinValue;
        public TimeSpan Duration
        {
            get
            {
                if (duration != TimeSpan.MinValue)
                {
                    return duration;
                }
                // Elapsed time while running: for a start at 10:00:00 read at 10:00:05, this gives
                // 5 seconds. Before Run, StartTime is the default DateTime, so this is the whole
                // span since year 1. The getter raises no notification, so a view sees this value
                // only when it reads it again.
                return DateTime.Now - StartTime;
            }
            set
            {
                if (duration == value)
                {
                    return;
                }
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
                if (exceptionMessage == value)
                {
                    return;
                }
                exceptionMessage = value;
                RaisePropertyChanged("ExceptionMessage");
            }
        }
        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                if (statusMessage == value)
                {
                    return;
                }
                statusMessage = value;
                RaisePropertyChanged("StatusMessage");
            }
        }

        public virtual string Name
        {
            get
            {
                return string.Empty;
            }
        }

        private string statusMessage;

        /// <summary>
        /// Does the actual work synchronously; returning normally marks the job Completed, and
        /// throwing marks it Failed.
        /// </summary>
        protected abstract void RunJob();

        protected virtual void StartJob() { }
        protected virtual void EndJob() { }
        protected virtual void FailJob()
        {
            Status = JobStatuses.Failed;
        }
        protected virtual void CompleteJob()
        {
            Status = JobStatuses.Completed;
        }
        /// <summary>
        /// For general exceptions the outer message becomes ExceptionMessage, and the inner
        /// exception's message (or an empty string) becomes StatusMessage.
        /// </summary>
        protected virtual void Exception(Exception ex)
        {
            ExceptionMessage = ex.Message;
            StatusMessage = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
        }
        /// <summary>
        /// For storage errors the status line shows the HTTP status message from the failed request
        /// instead of an inner exception.
        /// </summary>
        protected virtual void StorageException(StorageException storageException)
        {
            ExceptionMessage = storageException.Message;
            StatusMessage = storageException.RequestInformation.HttpStatusMessage;
        }
        /// <summary>
        /// Posts the callback to the UI dispatcher without waiting for it to run.
        /// </summary>
        protected virtual void InvokeAsync(Action callback)
        {
            DispatcherHelper.UIDispatcher.InvokeAsync(callback);
        }
        public virtual void Run()
        {
            StartJob();
            ViewModelLocator.Main.IncrementBackgroundJobs();
            Status = JobStatuses.Running;
            StartTime = DateTime.Now;
            try
            {
                RunJob();
                CompleteJob();
            }
            catch (StorageException storageException)
            {
                // This catch must come before the general one, because StorageException derives
                // from Exception and would otherwise be caught as a plain error.
                StorageException(storageException);
                FailJob();
            }
            catch (Exception ex)
            {
                Exception(ex);
                FailJob();
            }
            // EndJob runs after either outcome, so subclasses can put cleanup here that applies to
            // success and failure alike.
            EndJob();
            // Replaces the MinValue marker, which freezes the reported Duration from now on.
            Duration = DateTime.Now - StartTime;
            ViewModelLocator.Main.DecrementBackgroundJobs();
        }
        /// <summary>
        /// Fire-and-forget: the task is discarded, so callers cannot await completion and must
        /// watch Status instead. Failures inside RunJob are still caught and recorded by Run.
        /// </summary>
        public void QueueJob()
        {
            Task.Run(() => { Run(); });
        }
    }
}
