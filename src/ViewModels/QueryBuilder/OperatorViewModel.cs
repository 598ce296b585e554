/*
 * Pairs an operator's filter keyword with the label shown to the user.
 */
namespace AzureStorageManager.ViewModels.QueryBuilder
{
    class OperatorViewModel
    {
        #region PropertyViewModel

        public string DisplayName { get; set; }
        public string Name { get; set; }

        #endregion
    }
}
