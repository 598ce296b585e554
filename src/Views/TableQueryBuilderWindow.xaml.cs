/*
 * Adds and removes clauses of the QueryBuilderViewModel held in DataContext. OK only closes the
 * dialog with true.
 */
using System.Windows;
using AzureStorageManager.ViewModels.QueryBuilder;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Builds a table query from clauses; OK hands it to the table.
    /// </summary>
    public partial class TableQueryBuilderWindow : Window
    {
        public TableQueryBuilderWindow()
        {
            InitializeComponent();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ((QueryBuilderViewModel)DataContext).AddClause();
        }

        /// <summary>
        /// The clicked button's DataContext is cast to the clause it belongs to, which then removes
        /// itself.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            ((ClauseViewModel)((FrameworkElement)sender).DataContext).Remove();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
