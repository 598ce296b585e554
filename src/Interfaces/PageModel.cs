namespace AzureStorageManager.Interfaces
{
    /// <summary>
    /// One page of a list: the token that starts it, its number from 1 and how many items it holds.
    /// </summary>
    class PageModel<T>
    {
        public T ContinuationToken { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
