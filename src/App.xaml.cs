using System.Windows;

namespace AzureStorageManager
{
    /// <summary>
    /// The program's start: opens MainWindow, which sets up the dispatcher and the view model.
    /// </summary>
    public partial class App : Application
    {
    }
}
