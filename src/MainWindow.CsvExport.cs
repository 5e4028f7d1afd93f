using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using MailBee.Mime;
using MailBee.ImapMail;
using System.Resources;
using Domino;
using EseView;
using System.Runtime.CompilerServices;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        public async void ExportToCsvFiles()
        {
            try
            {
                int basefolderlen = strSourceDirectory.Length;
                string lastdbname = string.Empty;
                int parentfoldernumberseq = 0;
                int j = 0;
                while (j < srcMboxFiles.Count)
                {
                    try
                    {
                        if (isExporting == true) break;
                        try
                        {
                            if (rootPath.Length == 0)
                            {
                                int linuxwin = srcMboxFiles[j].ToString().IndexOf(StringTable.Get(1144), 3);
                                if (linuxwin != -1)
                                {
                                    strSourceDirectory = srcMboxFiles[j].ToString().Substring(0, linuxwin);
                                    basefolderlen = strSourceDirectory.Length;
                                }
                                else
                                {
                                    strSourceDirectory = srcMboxFiles[j].ToString().Substring(0, 3);
                                    basefolderlen = strSourceDirectory.Length;
                                }
                            }
                        }
                        catch
                        {
                        }
                        string dbname = string.Empty;
                        int lastdbnameindex = srcMboxFiles[j].ToString().LastIndexOf('\\');
                        if (lastdbnameindex != -1)
                        {
                            dbname = srcMboxFiles[j].ToString().Substring(lastdbnameindex + 1);
                            errorContext = srcMboxFiles[j].ToString().Substring(0, lastdbnameindex);
                            string usrdb = errorContext;
                            if (usrdb.Length > 40)
                            {
                                usrdb = usrdb.Remove(0, usrdb.Length - 40);
                                usrdb = StringTable.Get(4265) + usrdb;
                            }
                            errorContext = usrdb;
                            lastdbnameindex = dbname.ToString().LastIndexOf('.');
                            if (lastdbnameindex != -1) dbname = dbname.ToString().Substring(0, lastdbnameindex);
                            usrdb = null;
                        }
                        string destfolderpath = string.Empty;
                        string destfoldersubpath = string.Empty;
                        lastdbnameindex = strSourceDirectory.ToString().LastIndexOf('\\');
                        if (lastdbnameindex != -1)
                        {
                            destfoldersubpath = strSourceDirectory.ToString().Substring(lastdbnameindex + 1);
                            destfolderpath = destfoldersubpath;
                            try
                            {
                                destfolderpath = folderTextBox.Text + StringTable.Get(1144) + destfolderpath;
                                if (!Directory.Exists(destfolderpath))
                                {
                                    Directory.CreateDirectory(destfolderpath);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            destfolderpath = folderTextBox.Text;
                        }
                        if (basefolderlen == 3) basefolderlen = 2;
                        if (basefolderlen + 1 < srcMboxFiles[j].ToString().Length)
                        {
                            string foldername = srcMboxFiles[j].ToString().Substring(basefolderlen + 1);
                            lastdbnameindex = strSourceDirectory.ToString().LastIndexOf('\\');
                            if (lastdbnameindex != -1)
                            {
                                while (lastdbnameindex != -1)
                                {
                                    lastdbnameindex = foldername.IndexOf('\\');
                                    if (lastdbnameindex != -1)
                                    {
                                        string orgdatapath = foldername.Substring(0, lastdbnameindex);
                                        if (!Directory.Exists(destfolderpath + StringTable.Get(1144) + orgdatapath))
                                        {
                                            destfolderpath = destfolderpath + StringTable.Get(1144) + orgdatapath;
                                            Directory.CreateDirectory(destfolderpath);
                                        }
                                        else destfolderpath = destfolderpath + StringTable.Get(1144) + orgdatapath;
                                        foldername = foldername.Remove(0, lastdbnameindex + 1);
                                        orgdatapath = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            foldername = null;
                        }
                        string rootfolder = string.Empty;
                        int srcmbox = srcMboxFiles[j].ToString().LastIndexOf('\\');
                        if (srcmbox != -1)
                        {
                            rootfolder = srcMboxFiles[j].ToString().Substring(0, srcmbox);
                            if (rootfolder == lastdbname || lastdbname.Length == 0)
                            {
                                parentfoldernumberseq = parentfoldernumberseq + 1;
                            }
                            else parentfoldernumberseq = 1;
                            lastdbname = rootfolder;
                        }
                        else parentfoldernumberseq = j;
                        await ReadFolderStructure(parentfoldernumberseq, 18, null, destfolderpath, srcFoldersList[j].ToString(), "", null, null, null, null, srcMboxFiles[j].ToString());
                        dbname = null;
                        destfolderpath = null;
                        destfoldersubpath = null;
                        rootfolder = null;
                    }
                    catch
                    {
                    }
                    j = j + 1;
                }
                string finalsideMsg;
                if (isExporting == true) finalsideMsg = StringTable.Get(39848);
                else finalsideMsg = StringTable.Get(39887);
                finalsideMsg = finalsideMsg + StringTable.Get(39973) + folderTextBox.Text.Trim();
                try
                {
                    string exportdetails = StringTable.Get(40040) + folderTextBox.Text.Trim();
                    AppendLogLine(exportdetails);
                    if (isExporting == true) AppendLogLine(StringTable.Get(40079));
                    else AppendLogLine(StringTable.Get(40134));
                    exportdetails = null;
                }
                catch
                {
                }
                string finalfolder = folderTextBox.Text;
                ResetControls();
                TopMostMessageBox.Show(finalsideMsg, messageBoxCaption);
                if (useDefaultSettings == true)
                {
                    finalsideMsg = StringTable.Get(40219);
                    TopMostMessageBox.Show(finalsideMsg, messageBoxCaption);
                }
                string textfilepath = LogFolder + StringTable.Get(1781);
                if (File.Exists(textfilepath))
                {
                    Process.Start(StringTable.Get(40495), textfilepath);
                }
                if (Directory.Exists(finalfolder)) Process.Start(StringTable.Get(40495), finalfolder);
                lastdbname = null;
                finalsideMsg = null;
                finalfolder = null;
                textfilepath = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
