/*
 * A contract for a pager over items of type T: its state properties match those PagingControl
 * exposes, and the loaded pages are kept in Pages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AzureStorageManager.Interfaces
{
    interface IPaging<T>
    {
        int FromItemIndex { get; set; }
        int ToItemIndex { get; set; }
        int ItemsTotal { get; set; }
        int CurrentPageIndex { get; set; }
        bool HasMoreItems { get; set; }
        bool CanChangePage { get; set; }
        bool CanPreviousPage { get; set; }
        bool CanNextPage { get; set; }

        List<PageModel<T>> Pages { get; }

        /// <summary>
        /// Each move comes in a blocking form and a Task-returning form.
        /// </summary>
        void NextPage();
        void PreviousPage();
        void FirstPage();

        Task NextPageAsync();
        Task PreviousPageAsync();
        Task FirstPageAsync();
    }
}
