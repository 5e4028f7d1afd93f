/*
 * Fills seven caller-supplied strings with folder and type names looked up in StringTable, using
 * one set of lookup keys for each value of folderLanguageIndex. The caller passes its variables by
 * ref and reads them back after the call. This part of MainWindow keeps no state of its own and
 * only reads folderLanguageIndex, so that field must be set before the call.
 */
using System.Windows.Forms;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Every parameter is ref, so any argument the chosen branch does not assign keeps whatever
        /// the caller passed in. If the index is outside 0 through 7, no branch matches and all
        /// seven arguments come back unchanged.
        /// </summary>
        private void LoadStandardFolderNames(ref string applicationPath, ref string converterPath, ref string sourcesFilePath, ref string destinationUserSettingsPath, ref string importType, ref string exportType, ref string source)
        {
            // Index 0 is the only branch that assigns importType, so for indices 1 through 7 the
            // caller's own importType survives the call.
            if (folderLanguageIndex == 0)
            {
                applicationPath = StringTable.GetString(26497);
                converterPath = StringTable.GetString(26532);
                sourcesFilePath = StringTable.GetString(26553);
                destinationUserSettingsPath = StringTable.GetString(26576);
                importType = StringTable.GetString(26595);
                exportType = StringTable.GetString(26626);
                source = StringTable.GetString(26639);
            }
            else if (folderLanguageIndex == 1)
            {
                applicationPath = StringTable.GetString(26670);
                converterPath = StringTable.GetString(26707);
                sourcesFilePath = StringTable.GetString(26744);
                destinationUserSettingsPath = StringTable.GetString(26771);
                // As in every branch after index 0, importType is not assigned here.
                exportType = StringTable.GetString(26792);
                source = StringTable.GetString(10896);
            }
            else if (folderLanguageIndex == 2)
            {
                applicationPath = StringTable.GetString(26813);
                converterPath = StringTable.GetString(26848);
                sourcesFilePath = StringTable.GetString(26871);
                destinationUserSettingsPath = StringTable.GetString(26894);
                exportType = StringTable.GetString(26911);
                source = StringTable.GetString(26928);
            }
            else if (folderLanguageIndex == 3)
            {
                applicationPath = StringTable.GetString(26945);
                converterPath = StringTable.GetString(26986);
                sourcesFilePath = StringTable.GetString(27023);
                destinationUserSettingsPath = StringTable.GetString(27058);
                exportType = StringTable.GetString(27075);
                source = StringTable.GetString(27096);
            }
            else if (folderLanguageIndex == 4)
            {
                applicationPath = StringTable.GetString(27115);
                converterPath = StringTable.GetString(27138);
                sourcesFilePath = StringTable.GetString(27151);
                destinationUserSettingsPath = StringTable.GetString(27164);
                // Branches 2, 4 and 5 look up exportType with the same key, and branches 4 and 5
                // also share the key for source. Editing one of those table entries changes the
                // result for every index that uses it.
                exportType = StringTable.GetString(26911);
                source = StringTable.GetString(27177);
            }
            else if (folderLanguageIndex == 5)
            {
                applicationPath = StringTable.GetString(27196);
                converterPath = StringTable.GetString(27233);
                sourcesFilePath = StringTable.GetString(27248);
                destinationUserSettingsPath = StringTable.GetString(27261);
                exportType = StringTable.GetString(26911);
                source = StringTable.GetString(27177);
            }
            else if (folderLanguageIndex == 6)
            {
                applicationPath = StringTable.GetString(27272);
                converterPath = StringTable.GetString(27287);
                sourcesFilePath = StringTable.GetString(27318);
                destinationUserSettingsPath = StringTable.GetString(27349);
                // Branch 6 uses the same exportType key as branch 3.
                exportType = StringTable.GetString(27075);
                source = StringTable.GetString(27360);
            }
            else if (folderLanguageIndex == 7)
            {
                // This is the last index that is handled. A new index needs its own branch and its
                // own keys, and must decide whether to set importType as branch 0 does.
                applicationPath = StringTable.GetString(27377);
                converterPath = StringTable.GetString(27396);
                sourcesFilePath = StringTable.GetString(27415);
                destinationUserSettingsPath = StringTable.GetString(27432);
                exportType = StringTable.GetString(27453);
                source = StringTable.GetString(27472);
            }
        }
    }
}
