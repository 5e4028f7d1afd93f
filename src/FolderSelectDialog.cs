using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// Picks a folder (the WLM store) and hands back its path in FileName.
    /// </summary>
    public class FolderSelectDialog
    {
        public string FileName { get; private set; } = string.Empty;

        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(Control.FromHandle(hWndOwner)) != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath.Replace('/', '\\');
                return true;
            }
        }
    }
}
