/*
 * A background job that creates an Azure file share, optionally with a size quota. It then adds a
 * view of the share to the Files folder through the UI dispatcher.
 */
namespace AzureStorageManager.ViewModels
{
    class JobCreateShareViewModel : JobViewModel
    {
        #region Fields
        public FilesViewModel Files { get; set; }
        #endregion
        #region Overrides
        // Summary:
        //     Friendly name of the job
        public override string Name => string.Format("Create File Share '{0}'.", ShareName);
        #region ShareSize
        public int ShareSize { get; set; }
        #endregion
        #region ShareName
        public string ShareName { get; set; }
        #endregion
        // Summary:
        //     Runs a job
        protected override void RunJob()
        {
            var share = Files.FileClient.GetShareReference(ShareName);
            // A quota is set only for sizes from 1 to 5120. Example: 100 sets a quota of 100,
            // while 0 or 6000 leave the quota unset.
            if ((ShareSize > 0) && (ShareSize <= 5120))
            {
                share.Properties.Quota = ShareSize;
            }
            // If the share already exists, nothing is created, but a share view is still added.
            share.CreateIfNotExists();
            var vmShare = new ShareViewModel(share);
            // The add is queued on the UI dispatcher and not awaited.
            DispatcherHelper.UIDispatcher.InvokeAsync(() => Files.AddShare(vmShare));
        }
        #endregion
    }
}
