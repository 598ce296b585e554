/*
 * Wraps MessageBox.Show in the program's few prompts. Each confirmation returns true only when the
 * user clicks Yes, so choosing No or closing the box counts as a refusal.
 */
using System.Windows;

namespace AzureStorageManager.Helpers
{
    /// <summary>
    /// The questions and warnings the windows ask the user.
    /// </summary>
    static class MessageBoxHelper
    {
        public static bool DeleteConfirmed(string message)
        {
            return MessageBox.Show(message, "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Fills the single {0} placeholder of a format with the item's name with string.Format,
        /// then asks as above. For example, a format ending in '{0}'? with name logs gives 'logs'?.
        /// </summary>
        public static bool DeleteConfirmed(string messageFormat, string name)
        {
            return DeleteConfirmed(string.Format(messageFormat, name));
        }

        public static void Invalid(string message)
        {
            MessageBox.Show(message, "Invalid", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static bool CloseConfirmed()
        {
            return MessageBox.Show("Jobs are still running. Close anyway?", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }
    }
}
