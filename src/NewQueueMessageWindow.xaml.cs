using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace AzureStorageManager
{
    /// <summary>
    /// Asks for the content of a new queue message: text, or the bytes of a chosen file.
    /// </summary>
    public partial class NewQueueMessageWindow : Window
    {
        public NewQueueMessageWindow()
        {
            InitializeComponent();
        }

        public string Text => txtMessage.Text;

        /// <summary>
        /// Null unless a file was chosen, so that the text is sent.
        /// </summary>
        public byte[] Bytes { get; private set; }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) == true)
            {
                Bytes = File.ReadAllBytes(dialog.FileName);
                txtFile.Text = dialog.FileName;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
