/*
 * Backs the properties panel of one Azure file share. The constructor builds ready-to-paste
 * Windows commands for mounting the share as drive Z, reaching the owning account through the
 * share's parent chain. BackgroundLoading then asks the service for the share's attributes, quota
 * and usage, and fills the inherited property and metadata lists. UpdateMetadata sends edited
 * metadata back through a queued job.
 */
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.File.Protocol;
using System.Windows;
using System.Windows.Controls;

namespace AzureStorageManager.ViewModels
{
    internal class SharePropertyViewModel : PropertiesViewModel
    {
        /// <summary>
        /// The share whose details are shown, kept so that loading and metadata updates act on it.
        /// </summary>
        ShareViewModel Share;

        /// <summary>
        /// Wraps the share and the edited metadata in a job and waits while the main view model
        /// queues and runs it.
        /// </summary>
        public override async System.Threading.Tasks.Task UpdateMetadata()
        {
            var job = new Jobs.Metadata.JobUpdateShareMetadataViewModel()
            {
                Share = this.Share,
                Metadata = GetEditedMetadata()
            };

            await ViewModelLocator.Main.AddJobAndRunAsync(job);
        }

        string netUseCommands;
        public string NetUseCommands
        {
            get { return netUseCommands; }
            set
            {
                if (netUseCommands != value)
                {
                    netUseCommands = value;
                    RaisePropertyChanged("NetUseCommands");
                }
            }
        }

        string persistedCommands;
        public string PersistedCommands
        {
            get { return persistedCommands; }
            set
            {
                if (persistedCommands != value)
                {
                    persistedCommands = value;
                    RaisePropertyChanged("PersistedCommands");
                }
            }
        }

        int _quota;
        public int Quota
        {
            get { return _quota; }
            set
            {
                if (_quota != value)
                {
                    _quota = value;
                    RaisePropertyChanged("Quota");
                }
            }
        }

        int _usage;
        public int Usage
        {
            get { return _usage; }
            set
            {
                if (_usage != value)
                {
                    _usage = value;
                    RaisePropertyChanged("Usage");
                }
            }
        }

        /// <summary>
        /// Placeholders: {0} account name, {1} account key, {2} file endpoint host; stores the
        /// credentials for that host.
        /// </summary>
        const string cmdKeyCommand = "cmdkey /add:{2} /user:{0} /pass:{1}";
        /// <summary>
        /// Placeholders: {0} host, {1} share name, {2} drive letter, giving a UNC path such as
        /// \\host\share.
        /// </summary>
        const string netUseCommand = "net use {2}: \\\\{0}\\{1}";
        /// <summary>
        /// Placeholders: {0} host, {1} share, {2} user name, {3} password, {4} drive letter, so one
        /// command mounts and authenticates at once.
        /// </summary>
        const string FullNetUseCommand = "net use {4}: \\\\{0}\\{1} /u:{2} {3}";

        /// <summary>
        /// Gives the file service host for the account, e.g. "acct" outside China gives
        /// "acct.file.core.windows.net".
        /// </summary>
        private string GetFileEndPoint(string storageName, bool isAzureChina)
        {

            if (isAzureChina)
            {
                return $"{storageName}.file.core.chinacloudapi.cn";
            }
            else
            {
                return $"{storageName}.file.core.windows.net";
            }
        }

        public SharePropertyViewModel(ShareViewModel vmShare)
        {
            Share = vmShare;
            // Expects the share's parent to be a FilesViewModel whose parent is a
            // StorageViewModel; if either cast fails, the null result throws here.
            StorageViewModel storage = (vmShare.Parent as FilesViewModel).Parent as StorageViewModel;
            StorageAccountViewModel sa = storage.StorageAccount;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string storageEndPoint = GetFileEndPoint(storage.StorageAccount.StorageName, storage.StorageAccount.IsAzureChina);
            sb.AppendFormat(cmdKeyCommand, storage.StorageAccount.StorageName, storage.StorageAccount.StorageKey,
                storageEndPoint);
            // The line break puts the mount command on a line of its own after the cmdkey line.
            sb.AppendLine();
            sb.AppendFormat(netUseCommand, storageEndPoint, vmShare.Name, "Z");
            PersistedCommands = sb.ToString();
            // Here the account name serves as the user and the account key as the password.
            NetUseCommands = string.Format(FullNetUseCommand, storageEndPoint, vmShare.Name,
                sa.StorageName, sa.StorageKey, "Z");
        }

        /// <summary>
        /// Runs the storage calls synchronously and one after another; FetchAttributes must come
        /// first because it fills the Properties and Metadata read below.
        /// </summary>
        public override void BackgroundLoading()
        {
            lstProperties.Clear();
            Share.Share.FetchAttributes();
            // When the service reports no quota, 5120 is shown instead.
            Quota = Share.Share.Properties.Quota ?? 5120;

            FileShareProperties properties = Share.Share.Properties;
            ListProperties(properties);

            // Usage comes from a separate statistics request, not from the fetched attributes.
            ShareStats stat = Share.Share.GetStats();
            Usage = stat.Usage;

            ListMetadata(Share.Share.Metadata);
        }
    }
}
