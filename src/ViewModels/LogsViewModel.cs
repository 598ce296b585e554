/*
 * Lists the storage analytics log blobs of one storage service for the parent storage account and
 * shows them as files. BackgroundLoading queries the analytics client and collects the log entries
 * in a private list. UIRefresh then copies that list into the inherited Files collection, so it
 * must run after loading.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Analytics;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using System.Collections.Generic;

namespace AzureStorageManager.ViewModels
{
    class LogsViewModel : FolderViewModel
    {
        /// <summary>
        /// Holds the entries built during background loading until UIRefresh adds them to Files.
        /// </summary>
        List<LogViewModel> lstLogs = new List<LogViewModel>();

        /// <summary>
        /// The parent must be a StorageViewModel, because BackgroundLoading casts it to read the
        /// connection string.
        /// </summary>
        public LogsViewModel(StorageViewModel vmStorage, StorageService logType)
        {
            this.Parent = vmStorage;
            this.LogType = logType;
        }

        /// <summary>
        /// Shows the service followed by "(Log)", for example "Blob(Log)".
        /// </summary>
        public override string Name { get => string.Format("{0}(Log)", LogType); set => base.Name = value; }

        public StorageService LogType { set; get; }

        public CloudAnalyticsClient AnalyticsClient { get; set; }

        public override void BackgroundLoading()
        {
            var account = CloudStorageAccount.Parse((this.Parent as StorageViewModel).StorageAccount.StorageConnectionString);
            CloudAnalyticsClient client = account.CreateCloudAnalyticsClient();
            // Keeps the client on the view model after loading.
            AnalyticsClient = client;
            var logs = client.ListLogs(LogType);
            foreach (ICloudBlob blob in logs)
            {
                CloudBlockBlob blockBlob = blob as CloudBlockBlob;
                // Size and BillableSize are read from the block blob cast, not from the ICloudBlob
                // interface.
                lstLogs.Add(new LogViewModel()
                {
                    Name = blob.Name,
                     BlockBlob = blockBlob,
                    Size = blockBlob.Properties.Length,
                    BillableSize = blockBlob.GetBillableSize()
                });
            }
        }

        public override void UIRefresh()
        {
            // Each call appends every collected entry to Files.
            lstLogs.ForEach((l) => {
                this.Files.Add(l);
            });
        }
    }
}
