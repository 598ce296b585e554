/*
 * Data holder for one storage analytics log entry, with one property per field. Every setter is
 * internal, so only code in this assembly fills a record, and the UI reads it. Numeric, time, GUID
 * and date fields are nullable, so a field with no value can stay null instead of holding zero.
 * Text-like fields such as the status code, operation type and MD5 values are kept as strings.
 */
namespace AzureStorageManager.ViewModels
{
    using System;

    class LogRecordViewModel
    {
        #region Properties
        // https://docs.microsoft.com/en-us/azure/storage/common/storage-analytics-log-format
        public string AuthenticationType { get; internal set; }
        public string ClientRequestId { get; internal set; }
        public string ConditionsUsed { get; internal set; }
        /// <summary>
        /// Latencies are durations, not raw counts.
        /// </summary>
        public TimeSpan? EndToEndLatency { get; internal set; }
        public string ETagIdentifier { get; internal set; }
        public string HttpStatusCode { get; internal set; }
        public DateTimeOffset? LastModifiedTime { get; internal set; }
        /// <summary>
        /// Null when the entry holds no count.
        /// </summary>
        public int? OperationCount { get; internal set; }
        public string OperationType { get; internal set; }
        public string OwnerAccountName { get; internal set; }
        public string ReferrerHeader { get; internal set; }
        public long? RequestContentLength { get; internal set; }
        public string RequestedObjectKey { get; internal set; }
        public string RequesterAccountName { get; internal set; }
        public string RequesterIPAddress { get; internal set; }
        public long? RequestHeaderSize { get; internal set; }
        /// <summary>
        /// Kept as a Guid, so only a value in GUID form can be stored here.
        /// </summary>
        public Guid? RequestIdHeader { get; internal set; }
        public string RequestMD5 { get; internal set; }
        public long? RequestPacketSize { get; internal set; }
        public DateTimeOffset? RequestStartTime { get; internal set; }
        public string RequestStatus { get; internal set; }
        /// <summary>
        /// Kept as a Uri, not as text.
        /// </summary>
        public Uri RequestUrl { get; internal set; }
        public string RequestVersionHeader { get; internal set; }
        public long? ResponseHeaderSize { get; internal set; }
        public long? ResponsePacketSize { get; internal set; }
        /// <summary>
        /// Duration like EndToEndLatency above.
        /// </summary>
        public TimeSpan? ServerLatency { get; internal set; }
        public string ServerMD5 { get; internal set; }
        public string ServiceType { get; internal set; }
        public string UserAgentHeader { get; internal set; }
        public string VersionNumber { get; internal set; }
        #endregion
    }
}
