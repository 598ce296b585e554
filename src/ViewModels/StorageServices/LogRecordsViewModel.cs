/*
 * Lists the storage analytics log records of one service (blob, queue or table) under a storage
 * account node, in two steps. BackgroundLoading builds a client from the parent account's
 * connection string and reads every log record of LogType into a private list of
 * LogRecordViewModel copies. UIRefresh then adds those copies to Items, the collection bound for
 * display. Items is touched only in UIRefresh, so BackgroundLoading must finish before UIRefresh
 * is called.
 */
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Analytics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AzureStorageManager.ViewModels.StorageServices
{
    class LogRecordsViewModel : FolderViewModel
    {
        /// <summary>
        /// Staging list filled by BackgroundLoading and read by UIRefresh. Nothing here clears it,
        /// so a second load appends to the records already held.
        /// </summary>
        List<LogRecordViewModel> lstLogRecords = new List<LogRecordViewModel>();

        /// <summary>
        /// Parent must be a StorageViewModel, because BackgroundLoading casts it to reach the
        /// connection string.
        /// </summary>
        public LogRecordsViewModel(StorageViewModel vmStorage, Microsoft.WindowsAzure.Storage.Shared.Protocol.StorageService logType)
        {
            Parent = vmStorage;
            LogType = logType;
        }

        public override string Name
        {
            // Built from the service type, for example Blob(LogRecord). The setter stores into the
            // base class, but this getter never reads it back.
            get { return string.Format("{0}(LogRecord)", LogType); }
            set { base.Name = value; }
        }

        public Microsoft.WindowsAzure.Storage.Shared.Protocol.StorageService LogType { get; set; }
        public CloudAnalyticsClient AnalyticsClient { get; set; }

        ObservableCollection<LogRecordViewModel> collectionItems = new ObservableCollection<LogRecordViewModel>();

        public ObservableCollection<LogRecordViewModel> Items
        {
            get { return collectionItems; }
        }

        public override void BackgroundLoading()
        {
            // Any other parent type makes the cast yield null, which throws here.
            CloudStorageAccount account = CloudStorageAccount.Parse((Parent as StorageViewModel).StorageAccount.StorageConnectionString);

            CloudAnalyticsClient client = account.CreateCloudAnalyticsClient();
            // Kept on the node so it can be used after loading.
            AnalyticsClient = client;

            IEnumerable<LogRecord> recordLogs = client.ListLogRecords(LogType);

            foreach (var item in recordLogs)
            {
                // Every field is copied by name, so the records shown don't hold on to the
                // library's LogRecord objects.
                lstLogRecords.Add(new LogRecordViewModel()
                {
                    AuthenticationType = item.AuthenticationType,
                    ClientRequestId = item.ClientRequestId,
                    ConditionsUsed = item.ConditionsUsed,
                    EndToEndLatency = item.EndToEndLatency,
                    ETagIdentifier = item.ETagIdentifier,
                    HttpStatusCode = item.HttpStatusCode,
                    LastModifiedTime = item.LastModifiedTime,
                    OperationCount = item.OperationCount,
                    OperationType = item.OperationType,
                    OwnerAccountName = item.OwnerAccountName,
                    ReferrerHeader = item.ReferrerHeader,
                    RequestContentLength = item.RequestContentLength,
                    RequestedObjectKey = item.RequestedObjectKey,
                    RequesterAccountName = item.RequesterAccountName,
                    RequesterIPAddress = item.RequesterIPAddress,
                    RequestHeaderSize = item.RequestHeaderSize,
                    RequestIdHeader = item.RequestIdHeader,
                    RequestMD5 = item.RequestMD5,
                    RequestPacketSize = item.RequestPacketSize,
                    RequestStartTime = item.RequestStartTime,
                    RequestStatus = item.RequestStatus,
                    RequestUrl = item.RequestUrl,
                    RequestVersionHeader = item.RequestVersionHeader,
                    ResponseHeaderSize = item.ResponseHeaderSize,
                    ResponsePacketSize = item.ResponsePacketSize,
                    ServerLatency = item.ServerLatency,
                    ServerMD5 = item.ServerMD5,
                    ServiceType = item.ServiceType,
                    UserAgentHeader = item.UserAgentHeader,
                    VersionNumber = item.VersionNumber
                });
            }
        }

        public override void UIRefresh()
        {
            lstLogRecords.ForEach(l => { Items.Add(l); });
        }
    }
}
