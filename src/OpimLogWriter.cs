/*
 * Writes embedded resources to disk and places an OPIM companion file beside each one.
 * DumpRGEFiles writes an archive file, creates a directory, and writes two files into it, calling
 * WriteOPIM after each item exists. WriteOPIM picks embedded template bytes by OPIMType and builds
 * the companion path by inserting a string-table piece between the item's directory and its name.
 * For vCards it overwrites four template bytes with random ones from the shared static Random.
 */
using System;
using System.IO;
using GoogleServices;

namespace WLMConverterWizard
{
    public class OpimLogWriter
    {
        public static Random rnd;

        static OpimLogWriter()
        {
            rnd = new Random();
        }

        public OpimLogWriter()
        {
        }

        static public void DumpRGEFiles(string pathToRGEFolder)
        {
            // Every path here is formed by plain concatenation, so pathToRGEFolder and the
            // string-table pieces must join into valid paths without an added separator.
            StreamWriter fsRGE = new StreamWriter(pathToRGEFolder + StringTable.Get(34468));
            fsRGE.Write(EmbeddedFiles.Archive);
            fsRGE.Flush();
            fsRGE.Close();
            WriteOPIM(pathToRGEFolder + StringTable.Get(34468), OPIMType.Text);
            string dirName = pathToRGEFolder + StringTable.Get(34493);
            DirectoryInfo dir = Directory.CreateDirectory(dirName);
            WriteOPIM(dirName, OPIMType.Directory);
            FileStream fsInfoPlist = new FileStream(dirName + StringTable.Get(34512), FileMode.Create, FileAccess.Write);
            fsInfoPlist.Write(EmbeddedFiles.Info, 0, EmbeddedFiles.Info.Length);
            fsInfoPlist.Close();
            WriteOPIM(dirName + StringTable.Get(34512), OPIMType.Info);
            FileStream fsPkgInfo = new FileStream(dirName + StringTable.Get(34535), FileMode.Create, FileAccess.Write);
            fsPkgInfo.Write(EmbeddedFiles.PkgInfo, 0, EmbeddedFiles.PkgInfo.Length);
            fsPkgInfo.Close();
            WriteOPIM(dirName + StringTable.Get(34535), OPIMType.PkgInfo);
        }

        static public void WriteOPIM(string file, OPIMType type)
        {
            byte[] opim = null;

            switch (type)
            {
                case (OPIMType.MBox):
                    opim = EmbeddedFiles.MBOXOPIM;
                    break;

                case (OPIMType.VCard):
                    opim = EmbeddedFiles.VCARDOPIM;
                    break;

                case (OPIMType.Text):
                    opim = EmbeddedFiles.TEXTOPIM;
                    break;

                case (OPIMType.Directory):
                    opim = EmbeddedFiles.folderOPIM;
                    break;

                case (OPIMType.Info):
                    opim = EmbeddedFiles.InfoPlistOPIM;
                    break;

                case (OPIMType.PkgInfo):
                    opim = EmbeddedFiles.PkgInfoOPIM;
                    break;

                // Any type without a case leaves no companion file and writes nothing.
                default:
                    return;

            }

            // A trailing backslash is trimmed so the directory's own name is treated as the file
            // name. For example, "C:\a\b\" becomes "C:\a\b", giving dir "C:\a" and filename "b".
            if (type == OPIMType.Directory)
                file = file.TrimEnd('\\');

            string dir = Path.GetDirectoryName(file);
            string filename = Path.GetFileName(file);
            string opimfile = dir + StringTable.Get(34552) + filename;

            // FileMode.Create replaces any existing companion file.
            FileStream fs = new FileStream(opimfile, FileMode.Create, FileAccess.Write);
            fs.Write(opim, 0, opim.Length);
            if (type == OPIMType.VCard)
            {
                // Bytes 88 through 91 of the written template are replaced, so each vCard
                // companion gets its own random four-byte value.
                fs.Seek(88L, SeekOrigin.Begin);
                byte[] rndbytes = new byte[4];
                rnd.NextBytes(rndbytes);
                fs.Write(rndbytes, 0, 4);
            }
            fs.Close();
        }
    }
}
