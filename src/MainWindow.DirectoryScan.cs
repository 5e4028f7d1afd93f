/*
 * Builds a folder tree of the places under a root directory that hold .pst files. The method lists
 * the root's own files, then walks its subdirectories and calls itself on each one that has a .pst
 * somewhere beneath it. Nodes are added on the tree's UI thread through Invoke. Each added node is
 * then read back from lastAddedNode and given its folder path as Tag. The shared scanStopped flag
 * ends every loop early, and errors are written with AppendLogLine.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Security.Principal;
using EseView;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Identity.Client;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using Google.Apis.Http;
using Google.Apis.Util.Store;
using Google.Apis.Upload;
using Google.Apis.Requests;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Always returns 1. Failures are logged, never thrown, so the returned value carries no
        /// success information.
        /// </summary>
        private async Task<int> ScanDirectoryAsync(string RootPath, TreeNode ParentNode)
        {
            try
            {
                string currentPath2 = string.Empty;
                // Only the root's own files are checked here. Subdirectories are handled by the
                // loop further down.
                string[] fileList = Directory.GetFiles(RootPath, "*", SearchOption.TopDirectoryOnly);
                if (fileList.Length > 0)
                {
                    //check if pst files are there
                    //no need to read subfolder
                    string candidateFile = string.Empty;
                    bool foundPstFile = false;
                    // Stops at the first .pst name. If none is found, candidateFile is left
                    // holding the last file in the list.
                    for (int fileIndex = 0; fileIndex < fileList.Length; fileIndex++)
                    {
                        if (scanStopped)
                        {
                            break;
                        }
                        // Slashes are normalised so the LastIndexOf('\\') below finds the file
                        // name.
                        candidateFile = fileList[fileIndex].Replace('/', '\\');
                        if (candidateFile.ToLower().EndsWith(".pst"))
                        {
                            foundPstFile = true;
                            break;
                        }
                    }

                    string currentPath = string.Empty;
                    // Gets the file name after the last backslash. For example,
                    // "C:\\Data\\yahoo.pst" gives "yahoo.pst".
                    int separatorIndex = candidateFile.ToString().LastIndexOf('\\');
                    if (separatorIndex != -1)
                    {
                        currentPath = candidateFile.ToString().Substring(separatorIndex + 1);
                    }
                    if (foundPstFile)
                    {
                        TreeNode childNode = null;

                        // The comparison is case-insensitive. A yahoo.pst gets image 3 and a
                        // "Mail" child. Any other .pst gets image 2 and an "Inbox" child.
                        if (currentPath.ToLower() == "yahoo.pst")
                        {
                            // Invoke is synchronous, so lastAddedNode is read only after the
                            // UI-thread call returns. Keep each Invoke directly before its read.
                            this.folderTree.Invoke(new Add(AddTreeNode), ParentNode, currentPath, 3, 3);
                            childNode = this.lastAddedNode;

                            // The .pst node's Tag is the root folder with a trailing backslash.
                            // The child's Tag is the root plus the child name, with no trailing
                            // backslash.
                            childNode.Tag = RootPath + "\\";
                            this.folderTree.Invoke(new Add(AddTreeNode), childNode, "Mail", 3, 3);
                            childNode = this.lastAddedNode;
                            childNode.Tag = RootPath + "\\" + "Mail";
                        }
                        else
                        {
                            this.folderTree.Invoke(new Add(AddTreeNode), ParentNode, currentPath, 2, 2);
                            childNode = this.lastAddedNode;

                            childNode.Tag = RootPath + "\\";
                            this.folderTree.Invoke(new Add(AddTreeNode), childNode, "Inbox", 2, 2);
                            childNode = this.lastAddedNode;
                            childNode.Tag = RootPath + "\\" + "Inbox";
                        }

                        childNode = null;
                    }
                    candidateFile = null;
                    currentPath = null;
                }


                TreeNode dirNode = null;
                currentPath2 = string.Empty;
                // Subdirectories are walked even when the root already held a .pst.
                string[] folderEntries = Directory.GetDirectories(RootPath, "*", SearchOption.TopDirectoryOnly);

                for (int dirIndex = 0; dirIndex < folderEntries.Length; dirIndex++)
                {
                    if (scanStopped)
                    {
                        break;
                    }
                    currentPath2 = folderEntries[dirIndex].Replace('/', '\\');
                    string dirName = string.Empty;
                    int dirSeparatorIndex = currentPath2.ToString().LastIndexOf('\\');
                    if (dirSeparatorIndex != -1)
                    {
                        dirName = currentPath2.ToString().Substring(dirSeparatorIndex + 1);
                    }

                    bool hasFiles = true;//alow labels only
                    // Any directory name containing a dot is skipped entirely. For example,
                    // "Backup.old" is skipped.
                    if (dirName.Contains("."))
                    {
                        hasFiles = false;
                    }


                    if (hasFiles)
                    {

                        try
                        {
                            // Searches the whole subtree, so one .pst at any depth makes this
                            // directory show up.
                            fileList = Directory.GetFiles(currentPath2, "*", SearchOption.AllDirectories);
                        }
                        catch (Exception ex)
                        {
                            // An access or IO error on one subdirectory is logged and skipped. The
                            // remaining siblings are still scanned.
                            AppendLogLine(currentPath2 + " : " + ex.Message);
                            continue;
                        }
                        if (fileList.Length > 0)
                        {
                            string filePath = string.Empty;
                            bool hasPstFile = false;
                            for (int depth = 0; depth < fileList.Length; depth++)
                            {
                                if (scanStopped)
                                {
                                    break;
                                }
                                filePath = fileList[depth];
                                if (filePath.ToLower().EndsWith(".pst"))
                                {
                                    hasPstFile = true;
                                    break;
                                }
                            }
                            if (hasPstFile)
                            {

                                // Image 6 is the default. A name containing "yij" gives image 2
                                // and one containing "rcn" gives image 3. Otherwise the node
                                // inherits the parent's image when that image is 2 or 3. For
                                // example, "myYijBox" under any parent gets image 2.
                                int imageIndex = 6;
                                if (dirName.ToLower().Trim().Contains("yij"))
                                {
                                    imageIndex = 2;
                                }
                                else if (dirName.ToLower().Trim().Contains("rcn"))
                                {
                                    imageIndex = 3;
                                }
                                else
                                {
                                    if (ParentNode.ImageIndex == 2) imageIndex = 2;
                                    else if (ParentNode.ImageIndex == 3) imageIndex = 3;
                                }


                                this.folderTree.Invoke(new Add(AddTreeNode), ParentNode, dirName, imageIndex, imageIndex);
                                dirNode = this.lastAddedNode;

                                dirNode.Tag = currentPath2 + "\\";
                                // The method contains no await, so this call runs the whole
                                // sub-scan before returning. Child nodes are therefore added
                                // before the next sibling.
                                Task<int> task = ScanDirectoryAsync(currentPath2, dirNode);
                                dirNode = null;

                            }
                            filePath = null;//free mbox variable

                        }
                    }

                }

                currentPath2 = null;
                fileList = null;
                folderEntries = null;
            }
            catch (Exception ex)
            {
                // Catches failures listing the root itself, logging the root path with the
                // message.
                AppendLogLine(RootPath + " : " + ex.Message);
            }

            return 1;
        }
    }
}
