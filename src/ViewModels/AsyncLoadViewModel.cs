/*
 * Loads an item's data in two stages: a slow background stage, then a stage that updates bound
 * state on the UI thread. Refresh runs both stages in turn on the caller's thread. AsyncRefresh
 * and RefreshAsync set IsLoading and hand RefreshProc to a worker. RefreshProc counts itself as a
 * background job on the main view model, calls BackgroundLoading, and only on success dispatches
 * UIRefresh and UIRefreshCompleted to the UI. Subclasses put storage calls in BackgroundLoading
 * and UI-bound changes in UIRefresh.
 */
using Microsoft.WindowsAzure.Storage;
using System;

namespace AzureStorageManager.ViewModels
{
    internal abstract class AsyncLoadViewModel : ItemViewModel
    {
        private bool isLoading;
        private bool isLoaded;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                if (isLoading == value) return;
                isLoading = value;
                this.RaisePropertyChanged("IsLoading");
            }
        }

        public bool IsLoaded { get { return isLoaded; } set { isLoaded = value; } }

        public AsyncLoadViewModel()
        {
        }

        public virtual void Refresh()
        {
            this.BackgroundLoading();
            this.UIRefresh();
        }

        public void AsyncRefresh()
        {
            // IsLoading works as a guard, so a call made while a load is running returns at once;
            // it is cleared only by the catch blocks in RefreshProc or by UIRefreshCompleted.
            if (this.IsLoading == true) return;
            this.IsLoading = true;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(RefreshProc));
        }

        public async System.Threading.Tasks.Task RefreshAsync()
        {
            // The returned task completes when the background stage ends, before the dispatched UI
            // stage has necessarily run; if a load is already running it completes immediately.
            if (this.IsLoading == true) return;
            this.IsLoading = true;
            await System.Threading.Tasks.Task.Run(() =>
            {
                RefreshProc(null);
            });
        }

        private void RefreshProc(object state)
        {
            // The matching decrement sits in finally, so the job counter balances on success and
            // on both failure paths.
            ViewModelLocator.Main.IncrementBackgroundJobs();
            try
            {
                this.BackgroundLoading();
            }
            catch (Microsoft.WindowsAzure.Storage.StorageException)
            {
                this.IsLoading = false;
                this.IsLoaded = false;
                return;
            }
            catch (Exception)
            {
                // Any other failure ends the load the same way: nothing half-loaded is shown.
                this.IsLoading = false;
                this.IsLoaded = false;
                return;
            }
            finally
            {
                ViewModelLocator.Main.DecrementBackgroundJobs();
            }
            // Reached only when BackgroundLoading returned normally, because both catch blocks
            // return before this point.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.UIRefresh();
                this.UIRefreshCompleted();
            });
        }

        public virtual void BackgroundLoading()
        {
        }

        public virtual void UIRefresh()
        {
        }

        /// <summary>
        /// Overrides must call the base, otherwise IsLoading stays true and every later
        /// AsyncRefresh or RefreshAsync call is ignored.
        /// </summary>
        public virtual void UIRefreshCompleted()
        {
            this.IsLoading = false;
            this.IsLoaded = true;
        }

        public virtual void StartSync()
        {
        }
    }
}
