/*
 * Toggles the main window's option controls depending on the Gmail API checkbox, opens a web page,
 * fills the folder tree, and offers a helper that shows message boxes above other windows. All
 * overloads of the helper call the three-argument Show. That overload creates a 1x1 owner form,
 * makes it topmost, shows the message box over it modally, then disposes it.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        #region Designer Info


        /// <summary>
        /// When checked, hides the path, password and browse controls and shows only the mode
        /// label. When unchecked, shows them again, resets their captions and picks the attachment
        /// caption from providerIndex.
        /// </summary>
        private void OnGmailApiChanged(object sender, EventArgs e)
        {
            if (gmailApiCheck.Checked == true)
            {

                alternativeImapCheck.Visible = false;
                pathLabel.Visible = false;
                PasswordBox.Visible = false;
                bodyLabel.Visible = false;
                attachmentLabel.Visible = false;
                modeLabel.Visible = true;

            }
            else
            {

                modeLabel.Visible = false;
                alternativeImapCheck.Visible = true;
                pathLabel.Visible = true;
                PasswordBox.Visible = true;
                pathLabel.Text = "Export Folder";
                attachmentLabel.Visible = true;
                bodyLabel.Visible = true;

                if (providerIndex == 34)
                    attachmentLabel.Text = "prodMSG";
                else
                    attachmentLabel.Text = "Browse";
                bodyLabel.Visible = true;
                bodyLabel.Text = "Browse";
            }

        }

        private void OpenWebsite(object sender, EventArgs e)
        {
            Process.Start(@"https://www.vendor.example/contact/");
        }

        private void InitializeTree()
        {
            // Adds the stored currentNode as the single root. The second Expand requires that root
            // to have at least one child, or indexing Nodes[0] throws.
            folderTree.Nodes.Add(currentNode);
            folderTree.Nodes[0].Expand();
            folderTree.Nodes[0].Nodes[0].Expand();
        }
        #endregion 

        /// <summary>
        /// Plain holder of a title with a start and end date. Nothing checks that StartDate
        /// precedes EndDate.
        /// </summary>
        private class DateRangeInfo
        {
            public string Title;
            public DateTime StartDate;
            public DateTime EndDate;
        }

        public static class TopMostMessageBox
        {
            /// <summary>
            /// Uses an empty title and an OK button only.
            /// </summary>
            public static DialogResult Show(string message)
            {
                return Show(message, string.Empty, MessageBoxButtons.OK);
            }

            public static DialogResult Show(string message, string title)
            {
                return Show(message, title, MessageBoxButtons.OK);
            }


            /// <summary>
            /// 显示顶级消息
            /// </summary>
            public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
            {

                // This throwaway form exists only to act as the message box's owner, so the dialog
                // is shown above the topmost owner.
                Form topmostForm = new Form();

                // 设置最顶层窗体的大小为1*1
                topmostForm.Size = new Size(1, 1);

                // 设置最顶层窗体的启动位置为手动
                topmostForm.StartPosition = FormStartPosition.Manual;

                // 将最顶层窗体的位置设置到屏幕外
                Rectangle rect = SystemInformation.VirtualScreen;
                topmostForm.Location = new Point(rect.Bottom + 10, rect.Right + 10);
                topmostForm.Show(); // 显示顶级窗体

                // 激活最顶层窗体
                bool buleret = topmostForm.Focus();
                topmostForm.BringToFront();
                topmostForm.TopMost = true;  // 设置为最上层窗体

                // 显示消息框
                DialogResult diaRes = MessageBox.Show(topmostForm, message, title, buttons);   // 窗口显示在最顶层窗体的中间

                // MessageBox.Show is modal and returns only after the user closes it, so the owner
                // form can be disposed right away.
                topmostForm.Dispose();
                return diaRes;
            }
        }
    }
}
