// Stand-in for FolderSelect.FolderSelectDialog (a folder picker): it uses Windows Forms' own
// FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace FolderSelect
{
    public class FolderSelectDialog
    {
        readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string FileName => dialog.SelectedPath;

        public bool ShowDialog(IntPtr hWndOwner) => dialog.ShowDialog(Control.FromHandle(hWndOwner)) == DialogResult.OK;
    }
}
