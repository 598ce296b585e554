/*
 * Exposes the name and version as dependency properties, so bindings in the window's XAML can read
 * them and update when the caller sets them after construction.
 */
using System.Windows;

namespace AzureStorageManager.Views
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Registered without metadata, so both properties stay null until they are set.
        /// </summary>
        public static readonly DependencyProperty AppNameProperty =
            DependencyProperty.Register("AppName", typeof(string), typeof(AboutWindow));

        public static readonly DependencyProperty AppVersionProperty =
            DependencyProperty.Register("AppVersion", typeof(string), typeof(AboutWindow));

        public AboutWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a plain wrapper. WPF bindings use AppNameProperty directly, so logic added here
        /// would be skipped by them.
        /// </summary>
        public string AppName
        {
            get { return (string)GetValue(AppNameProperty); }
            set { SetValue(AppNameProperty, value); }
        }

        public string AppVersion
        {
            get { return (string)GetValue(AppVersionProperty); }
            set { SetValue(AppVersionProperty, value); }
        }
    }
}
