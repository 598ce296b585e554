/*
 * Groups a storage account's analytics views under one folder named "Analytics". The constructor
 * builds every child view up front, each tied to the same storage view model. There are three log
 * views, three log-record views, one capacity table and twelve metric views. The twelve metric
 * views cover every mix of hourly or not, Blob, Table or Queue, and primary or secondary location.
 * The children are added in a fixed order, and that order is the order in which the folders
 * appear.
 */
namespace AzureStorageManager.ViewModels
{
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Shared.Protocol;

    using ViewModels.StorageServices;

    class AnalyticsViewModel : StorageTypeViewModel
    {
        /// <summary>
        /// Sets Parent before adding folders and then adds 19 folders in total: 3 + 3 + 1 + 12.
        /// </summary>
        public AnalyticsViewModel(StorageViewModel vmStorage)
        {
            Parent = vmStorage;
            // One log view per service, in Blob, Queue, Table order.
            AddFolder(new LogsViewModel(vmStorage, StorageService.Blob));
            AddFolder(new LogsViewModel(vmStorage, StorageService.Queue));
            AddFolder(new LogsViewModel(vmStorage, StorageService.Table));
            // Log-record views follow, in the same service order as the log views.
            AddFolder(new LogRecordsViewModel(vmStorage, StorageService.Blob));
            AddFolder(new LogRecordsViewModel(vmStorage, StorageService.Queue));
            AddFolder(new LogRecordsViewModel(vmStorage, StorageService.Table));
            AddFolder(new CapacityTableViewModel(vmStorage));
            // The hourly metric views come first: Blob, Table and Queue on the primary location,
            // then the same three on the secondary location. 2 locations × 3 services gives 6
            // views.
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Blob, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Table, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Queue, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Blob, Location = StorageLocation.Secondary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Table, Location = StorageLocation.Secondary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = true, ServiceType = StorageService.Queue, Location = StorageLocation.Secondary });
            // The same six combinations again with IsHourly false, so each service and location
            // pair gets both kinds of metric view.
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Blob, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Table, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Queue, Location = StorageLocation.Primary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Blob, Location = StorageLocation.Secondary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Table, Location = StorageLocation.Secondary });
            AddFolder(new MetricViewModel(vmStorage) { IsHourly = false, ServiceType = StorageService.Queue, Location = StorageLocation.Secondary });
        }
        /// <summary>
        /// The getter always returns the fixed label. The setter still forwards to the base, but
        /// reading Name never shows the stored value.
        /// </summary>
        public override string Name { get => "Analytics"; set => base.Name = value; }
    }
}
