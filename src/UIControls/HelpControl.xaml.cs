/*
 * Displays one of several embedded RTF help documents in a RichTextBox, chosen by the HelpType
 * dependency property. The same LoadHelp method loads the document when the control loads and
 * again each time HelpType changes.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AzureStorageManager.UIControls
{
    /// <summary>
    /// Interaction logic for HelpControl.xaml
    /// </summary>
    public partial class HelpControl : UserControl
    {
        #region Dependency Property

        /// <summary>
        /// The default is Introduction, so a control with no HelpType set shows the introduction;
        /// the change callback reloads the text.
        /// </summary>
        public static readonly DependencyProperty HelpTypeProperty =
            DependencyProperty.Register("HelpType", typeof (HelpTypes), typeof (HelpControl),
                new PropertyMetadata(HelpTypes.Introduction, HelpTypeChanged)); 

        #endregion

        public HelpControl()
        {
            InitializeComponent();
        }

        #region Dependency properties

        public HelpTypes HelpType
        {
            get { return (HelpTypes) GetValue(HelpTypeProperty); }
            set { SetValue(HelpTypeProperty, value); }
        }

        #endregion

        #region Dependency property changes

        /// <summary>
        /// Static callback required by the property metadata; it acts only on HelpControl
        /// instances. Keeping the default value raises no change, and the Loaded handler covers
        /// that first load.
        /// </summary>
        public static void HelpTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as HelpControl;
            control?.LoadHelp();
        }

        #endregion

        #region Methods

        public void LoadHelp()
        {
            // Stays null for any HelpTypes value without a case, which leaves the current text in
            // place. For StorageAccount, the enum name is formatted into
            // AzureStorageManager.Documents.StorageAccount.rtf, the manifest resource name.
            string resourceName = null;

            switch (HelpType)
            {
                case HelpTypes.Introduction:
                    resourceName = string.Format("AzureStorageManager.Documents.{0}.rtf", HelpTypes.Introduction);
                    break;

                case HelpTypes.StorageAccount:
                    resourceName = string.Format("AzureStorageManager.Documents.{0}.rtf", HelpTypes.StorageAccount);
                    break;

                case HelpTypes.ServiceType:
                    resourceName = string.Format("AzureStorageManager.Documents.{0}.rtf", HelpTypes.ServiceType);
                    break;
            }

            if (!string.IsNullOrWhiteSpace(resourceName))
            {
                // The whole document is replaced, and the stream closed once it is read.
                using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Load(resourceStream, DataFormats.Rtf);
                }
            }
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadHelp();
        }
    }
}
