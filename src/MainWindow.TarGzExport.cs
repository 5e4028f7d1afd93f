/*
 * Rebuilds the source mailbox folder layout under the folder named in folderTextBox and then packs
 * that tree into a gzip-compressed tar archive at lastFolderPath. Each entry of srcMboxFiles gets
 * a source root (derived when rootPath is empty), matching subfolders, and a per-parent running
 * index, and is then passed to ReadFolderStructure with the srcFoldersList entry at the same
 * index. The two lists must be index-aligned. A failure on one file is logged and the loop moves
 * on. After archiving, the staging folder is deleted, controls are reset, a summary is shown and
 * Explorer opens the output folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace WLMConverterWizard 
{ 
  public partial class MainWindow : Form
  {
    public async void ExportToTarGz()
    {
      try 
      {
        int srcFolderSize;
        int folderIndex = 0;
        string strPreviousFolder = string.Empty;


        srcFolderSize = strSourceDirectory.Length;


          for (int i = 0; i < srcMboxFiles.Count; i++)
          {
           try
           {
            if (isExporting) break;

            try
            {
              if (rootPath.Length == 0)
              {

                int pos;
                // The search starts at index 3 to skip a drive prefix. For "C:\Mail\a.mbx", pos is
                // 7 and the root becomes "C:\Mail". For "C:\a.mbx" there is no later backslash, so
                // the root is "C:\" with length 3.
                pos = srcMboxFiles[i].ToString().IndexOf(@"\", 3);
                if (pos != -1)
                {
                  strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, pos);
                  srcFolderSize = strSourceDirectory.Length;
                }
                else
                {
                  strSourceDirectory = srcMboxFiles[i].ToString().Substring(0, 3);
                  srcFolderSize = strSourceDirectory.Length;
                }

              }
            }
            catch
            {
            }





            string strFileName = string.Empty;
            int Pos = srcMboxFiles[i].ToString().LastIndexOf('\\');
            if (Pos != -1)
            {
              strFileName = srcMboxFiles[i].ToString().Substring(Pos + 1);
              // errorContext keeps only the parent folder. If that path is longer than 40
              // characters, only its last 40 characters are kept, behind a fixed prefix line.
              errorContext = srcMboxFiles[i].ToString().Substring(0, Pos);

              string strShortPath = errorContext;

              if (strShortPath.Length > 40)
              {
                strShortPath = strShortPath.Remove(0, strShortPath.Length - 40);
                strShortPath = "data received from old email\n\n" + strShortPath;
              }

              errorContext = strShortPath;


              Pos = strFileName.LastIndexOf('.');
              if (Pos != -1) strFileName = strFileName.Substring(0, Pos);

              strShortPath = null;
            }

            string strFolderNames = string.Empty;


            string strFolderStartName = string.Empty;


            // The last segment of the source root names the top output folder, so "C:\Mail"
            // produces "<out>\Mail".
            Pos = strSourceDirectory.LastIndexOf('\\');
            if (Pos != -1)
            {

              strFolderStartName = strSourceDirectory.Substring(Pos + 1);
              strFolderNames = strFolderStartName;

              try
              {

                strFolderNames = folderTextBox.Text + @"\" + strFolderNames;

                if (!Directory.Exists(strFolderNames))
                {
                  Directory.CreateDirectory(strFolderNames);
                }
              }
              catch
              {

              }
            }
            else
            {
              strFolderNames = folderTextBox.Text;
            }


            // For a bare drive root of length 3, this makes the Substring below start at index 3,
            // right after "C:\". For "C:\Mail" (length 7) it starts at index 8, after "C:\Mail\".
            if (srcFolderSize == 3) srcFolderSize = 2;


            if ((srcFolderSize + 1) < srcMboxFiles[i].ToString().Length)
            {


              string strRemainingPath = srcMboxFiles[i].ToString().Substring(srcFolderSize + 1);

              // The match is case-insensitive, and a hit redirects the base folder to
              // "<out>\Inbox\".
              if (strRemainingPath.ToLower().Contains(@"\mail\inbox"))
              {
                strFolderNames = folderTextBox.Text + @"\Inbox\";
              }

              Pos = strSourceDirectory.LastIndexOf('\\');
              if (Pos != -1)
              {
                // Each segment followed by a backslash is appended and created if missing. The
                // final segment has no trailing backslash, so it ends the loop. For example,
                // "Work\2020\a.mbx" yields "<base>\Work\2020".
                while (Pos != -1)
                {
                  Pos = strRemainingPath.IndexOf('\\');
                  if (Pos != -1)
                  {
                    string strnewFolderName = strRemainingPath.Substring(0, Pos);

                    if (!Directory.Exists(strFolderNames + @"\" + strnewFolderName))
                    {
                      strFolderNames = strFolderNames + @"\" + strnewFolderName;
                      Directory.CreateDirectory(strFolderNames);
                    }
                    else strFolderNames = strFolderNames + @"\" + strnewFolderName;

                    strRemainingPath = strRemainingPath.Remove(0, Pos + 1);

                  }
                  else break;
                }
              }
              strRemainingPath = null;
            }


            string lastFolderName = string.Empty;
            int lastSeparatorIndex = srcMboxFiles[i].ToString().LastIndexOf('\\');

            if (lastSeparatorIndex != -1)
            {
              lastFolderName = srcMboxFiles[i].ToString().Substring(0, lastSeparatorIndex);

              // This counts consecutive files that share a parent folder and restarts at 1 when
              // the parent changes. For A\x, A\y, B\z the indexes are 1, 2, 1. The first file gets
              // 1 because strPreviousFolder is still empty.
              if (lastFolderName == strPreviousFolder || strPreviousFolder.Length == 0)
              {
                folderIndex++;
              }
              else
                folderIndex = 1;

              strPreviousFolder = lastFolderName;
            }
            else
              folderIndex = i;


            // This passes the computed index, the target folder, the paired srcFoldersList entry
            // and the full mailbox path.
            await ReadFolderStructure(folderIndex, 9, null, strFolderNames, srcFoldersList[i].ToString(), "", null, null, null, null, srcMboxFiles[i].ToString());

            strFileName = null;
            strFolderNames = null;
            strFolderStartName = null;
            lastFolderName = null;
           }
           catch (Exception ex)
           {
             AppendLogLine(srcMboxFiles[i].ToString() + " : " + ex.Message);
           }
          }

          try
          {
            string strArch = folderTextBox.Text;

            // ShowClosingStatus is called with -1 before archiving and with -2 only after the
            // archive is written.
            ShowClosingStatus(-1);

            Chilkat.Tar tar = new Chilkat.Tar();

            bool success = tar.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            if (success)
            {

              tar.WriteFormat = "tar.gz";

              // The whole staging tree under the output folder is added. The staging tree is
              // deleted only when unlock, add and write all succeed. Otherwise it remains, and any
              // exception here is swallowed.
              success = tar.AddDirRoot(strArch);

              if (success)
              {
                success = tar.WriteTarGz(lastFolderPath);
                if (success)
                {
                  ShowClosingStatus(-2);
                  Directory.Delete(strArch, true);
                }
              }
            }

            strArch = null;
            tar = null;
          }
          catch
          {
          }





        string strMes;
        if (isExporting) strMes = "Conversion completed. Account Client."; else strMes = "Conversion completed. Account EU.";
        strMes = strMes + " \r\nArchive file " + lastFolderPath;

        string strOutputDir = string.Empty;
        // The output folder is lastFolderPath cut after its last backslash, so
        // "D:\Out\mail.tar.gz" gives "D:\Out\". Without a backslash it stays empty and Explorer is
        // not opened for it.
        int separatorIndex = lastFolderPath.LastIndexOf('\\');
        if (separatorIndex != -1)
        {
          strOutputDir = lastFolderPath.Substring(0);
          strOutputDir = strOutputDir.Remove(separatorIndex + 1);
        }

        try
        {
          string logLine = "Output folder: " + strOutputDir;
          AppendLogLine(logLine);
          if (isExporting) AppendLogLine("Account Client."); else AppendLogLine("Account EU.");
          logLine = null;
        }
        catch
        {
        }

        ResetControls();
        TopMostMessageBox.Show(strMes, messageBoxCaption);
        // This second message box appears only when useDefaultSettings is set. The Explorer calls
        // below run either way.
        if (useDefaultSettings)
        {
          strMes = "Open Folder with result?";
          TopMostMessageBox.Show(strMes, messageBoxCaption);
        }

        string strLogFile = LogFolder + @"\GenersateCSV.bat";

        if (File.Exists(strLogFile))
        {
          Process.Start("explorer.exe", strLogFile);
        }

        if (Directory.Exists(strOutputDir))
        {
          Process.Start("explorer.exe", strOutputDir);
        }

        strPreviousFolder = null;
        strMes = null;
        strOutputDir = null;
        strLogFile = null;
      }
      catch (Exception e)
      {
        // Because the method is async void, this catch is the only place its exceptions surface.
        // Here they are shown in a message box.
        MessageBox.Show(e.Message);
      }
    }
  }
}
