// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (the Windows API Code Pack), which no
// registry here serves: only the members the program calls, handing on to the Windows Forms
// folder and file dialogs.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public bool Multiselect { get; set; }

        public string FileName { get; private set; }

        public IEnumerable<string> FileNames { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    FileNames = new[] { FileName };
                }
            }
            else
            {
                using (var dialog = new OpenFileDialog { Multiselect = Multiselect })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.FileName;
                    FileNames = dialog.FileNames;
                }
            }
            return CommonFileDialogResult.Ok;
        }
    }
}
