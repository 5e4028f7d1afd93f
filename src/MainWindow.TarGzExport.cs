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
        int numEmailAccountName = 0;
        string strFolderName = string.Empty;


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
                pos = srcMboxFiles[i].ToString().IndexOf(@"\", 3);
                if (pos != -1)
                {
                  string strSourceDirecory;
                  strSourceDirecory = srcMboxFiles[i].ToString().Substring(0, pos);
                  strSourceDirectory = strSourceDirecory;
                  srcFolderSize = strSourceDirectory.Length;
                  strSourceDirecory = null;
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





            string strEmail = string.Empty;
            int Pos = srcMboxFiles[i].ToString().LastIndexOf('\\');
            if (Pos != -1)
            {
              strEmail = srcMboxFiles[i].ToString().Substring(Pos + 1);
              errorContext = srcMboxFiles[i].ToString().Substring(0, Pos);

              string sStrEmailAccountsName = errorContext;

              if (sStrEmailAccountsName.Length > 40)
              {
                sStrEmailAccountsName = sStrEmailAccountsName.Remove(0, sStrEmailAccountsName.Length - 40);
                sStrEmailAccountsName = "data received from old email\n\n" + sStrEmailAccountsName;
              }

              errorContext = sStrEmailAccountsName;


              Pos = strEmail.ToString().LastIndexOf('.');
              if (Pos != -1) strEmail = strEmail.ToString().Substring(0, Pos);

              sStrEmailAccountsName = null;
            }

            string strFolderNames = string.Empty;


            string strFolderStartName = string.Empty;


            Pos = strSourceDirectory.ToString().LastIndexOf('\\');
            if (Pos != -1)
            {

              strFolderStartName = strSourceDirectory.ToString().Substring(Pos + 1);
              strFolderNames = strFolderStartName;

              try
              {

                strFolderNames = folderTextBox.Text + @"\" + strFolderNames;

                if (!Directory.Exists(strFolderNames))
                {
                  var directory = Directory.CreateDirectory(strFolderNames);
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


            if (srcFolderSize == 3) srcFolderSize = 2;


            if ((srcFolderSize + 1) < srcMboxFiles[i].ToString().Length)
            {


              string test = srcMboxFiles[i].ToString().Substring(srcFolderSize + 1);

              bool AddInbox = false;
              if (test.ToLower().Contains(@"\mail\inbox"))
              {
                AddInbox = true;
                strFolderNames = folderTextBox.Text + @"\Inbox\";
              }

              Pos = strSourceDirectory.ToString().LastIndexOf('\\');
              if (Pos != -1)
              {
                while (Pos != -1)
                {
                  Pos = test.IndexOf('\\');
                  if (Pos != -1)
                  {
                    string strnewFolderName = test.Substring(0, Pos);

                    if (!Directory.Exists(strFolderNames + @"\" + strnewFolderName))
                    {
                      strFolderNames = strFolderNames + @"\" + strnewFolderName;
                      var directory = Directory.CreateDirectory(strFolderNames);
                    }
                    else strFolderNames = strFolderNames + @"\" + strnewFolderName;

                    test = test.Remove(0, Pos + 1);

                  }
                  else break;
                }
              }
              test = null;
            }


            string lastFolderName = string.Empty;
            int Pos1 = srcMboxFiles[i].ToString().LastIndexOf('\\');

            if (Pos1 != -1)
            {
              lastFolderName = srcMboxFiles[i].ToString().Substring(0, Pos1);

              if (lastFolderName == strFolderName || strFolderName.Length == 0)
              {
                numEmailAccountName++;
              }
              else
                numEmailAccountName = 1;

              strFolderName = lastFolderName;
            }
            else
              numEmailAccountName = i;


            await ReadFolderStructure(numEmailAccountName, 9, null, strFolderNames, srcFoldersList[i].ToString(), "", null, null, null, null, srcMboxFiles[i].ToString());

            strEmail = null;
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

            ShowErrorStatus(-1);

            Chilkat.Tar tar = new Chilkat.Tar();

            bool success = tar.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            if (success)
            {

              tar.WriteFormat = "tar.gz";

              success = tar.AddDirRoot(strArch);

              if (success)
              {
                success = tar.WriteTarGz(lastFolderPath);
                if (success)
                {
                  ShowErrorStatus(-2);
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
        DialogResult res = TopMostMessageBox.Show(strMes, messageBoxCaption);
        if (useDefaultSettings)
        {
          strMes = "Open Folder with result?";
          DialogResult res1 = TopMostMessageBox.Show(strMes, messageBoxCaption);
        }

        string strDir = LogFolder + @"\GenersateCSV.bat";

        if (File.Exists(strDir))
        {
          Process proc2 = Process.Start("explorer.exe", strDir);
        }

        if (Directory.Exists(strOutputDir))
        {
          Process proc3 = Process.Start("explorer.exe", strOutputDir);
        }

        strFolderName = null;
        strMes = null;
        strOutputDir = null;
        strDir = null;
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }
  }
}
