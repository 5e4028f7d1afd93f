/*
 * Maps a folder name between per-language names and one shared set of canonical names, all fetched
 * by number from StringTable, for the language chosen by the folderLanguageIndex field.
 * LocalizeStandardFolderName runs two if/else chains in the selected branch. The first rewrites
 * the caller's string in place to a canonical entry when it ends with that language's entry. The
 * second reads the possibly rewritten string and returns the language's entry for the canonical
 * entry it ends with. Apart from its ref argument, the method writes no state.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow
    {
        /// <summary>
        /// Takes s by ref, so a first-chain match replaces the caller's own variable with the
        /// canonical entry. The return value is separate: it is the language entry, or empty when
        /// nothing matched. For indexes 0 to 7 a null s throws at the first EndsWith call. For any
        /// other index s is never read and the method returns empty.
        /// </summary>
        private string LocalizeStandardFolderName(ref string s)
        {
            // Stays empty unless a second-chain line matches. An empty result therefore means
            // either folderLanguageIndex is outside 0 to 7, or s ends with none of the canonical
            // entries (nor 27638) after the first chain.
            string new_s = string.Empty;

            // Every branch uses the same nine canonical entries (27497, 23522, 27524, 27537,
            // 27550, 4272, 27571, 27599, 27627) in the same order and differs only in its
            // per-language entries. Adding a folder means adding one line to both chains of all
            // eight branches, with matching pairs.
            if (folderLanguageIndex == 0)
            {
                // First chain: the test is a case-sensitive suffix match, so a longer path ending
                // in the language entry collapses to the bare canonical entry. Only the first
                // matching line fires, so if one language entry is a suffix of another, the
                // earlier line wins.
                if (s.EndsWith(StringTable.Get(26497))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(26532))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(26553))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(26576))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(26595))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(26639))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(26626))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27588))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27610))) s = StringTable.Get(27627);

                // Runs on s as the first chain left it, lowercased with the current culture. The
                // result is compared with the entry exactly as StringTable.Get returns it, so a
                // match also depends on that entry's own case. The fifth line also accepts 27638
                // as a suffix; the first chain never produces 27638, so that form only arrives
                // when the caller passes it in.
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(26497);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(26532);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(26553);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(26576);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(26595);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(26639);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(26626);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27588);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27610);
            }
            else if (folderLanguageIndex == 1)
            {
                // Example for index 1: if s ends with Get(26670), s becomes Get(27497). The second
                // chain then tests Get(27497).ToLower() against Get(27497), which matches only if
                // lowercasing leaves that entry as it is; on a match it returns Get(26670).
                if (s.EndsWith(StringTable.Get(26670))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(26707))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(26744))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(26771))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27647))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(10896))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(26792))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27680))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27693))) s = StringTable.Get(27627);

                // When the first chain did not match, s is unchanged and this chain still runs. An
                // s that already ends with a canonical entry therefore maps straight to this
                // language's entry; for example, s ending in Get(27571) returns Get(26792).
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(26670);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(26707);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(26744);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(26771);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27647);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(10896);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(26792);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27680);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27693);
            }
            else if (folderLanguageIndex == 2)
            {
                // For the 27571 group this branch uses entry 26911, which indexes 4 and 5 also
                // use. Editing table entry 26911 therefore changes three branches at once.
                if (s.EndsWith(StringTable.Get(27704))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(26848))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(26871))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(26894))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27741))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(26928))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(26911))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27778))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27795))) s = StringTable.Get(27627);

                // Each line here reverses one first-chain line of this branch, pairing 27704,
                // 26848, 26871, 26894, 27741, 26928, 26911, 27778 and 27795 with their canonical
                // entries. Keeping both chains in step preserves that symmetry.
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(27704);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(26848);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(26871);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(26894);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27741);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(26928);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(26911);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27778);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27795);
            }
            else if (folderLanguageIndex == 3)
            {
                // For the 27571 group, index 3 uses entry 27075, which index 6 uses as well.
                if (s.EndsWith(StringTable.Get(26945))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(26986))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(27023))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(27058))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27810))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(27096))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(27075))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27847))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27860))) s = StringTable.Get(27627);

                // Example for index 3: if s ends with Get(27638) and with none of this branch's
                // first-chain entries, s stays as passed. The fifth line then returns Get(27810),
                // the same entry the first chain maps to Get(27550).
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(26945);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(26986);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(27023);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(27058);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27810);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(27096);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(27075);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27847);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27860);
            }
            else if (folderLanguageIndex == 4)
            {
                // Index 4 shares 26911 (27571 group) with indexes 2 and 5, and 27177 (4272 group)
                // with index 5. For those groups these branches rewrite s to the same canonical
                // entry.
                if (s.EndsWith(StringTable.Get(27115))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(27138))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(27151))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(27164))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27871))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(27177))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(26911))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27886))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27905))) s = StringTable.Get(27627);

                // The 4272 and 27571 lines return 27177 and 26911, the same strings the matching
                // lines of index 5 return. A round trip through either language gives identical
                // results for those two groups.
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(27115);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(27138);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(27151);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(27164);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27871);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(27177);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(26911);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27886);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27905);
            }
            else if (folderLanguageIndex == 5)
            {
                // Example for index 5: s ending in Get(27196) becomes Get(27497), and s ending in
                // Get(27963) becomes Get(27599). The 4272 and 27571 lines test 27177 and 26911,
                // which are shared with index 4.
                if (s.EndsWith(StringTable.Get(27196))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(27233))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(27248))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(27261))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27930))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(27177))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(26911))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(27963))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(27980))) s = StringTable.Get(27627);

                // Mirrors the first chain of index 5 line for line. The 27550 group returns
                // Get(27930) whether s ends with Get(27550) or with Get(27638).
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(27196);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(27233);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(27248);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(27261);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27930);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(27177);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(26911);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(27963);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(27980);
            }
            else if (folderLanguageIndex == 6)
            {
                // Index 6 shares 27075 with index 3 for the 27571 group. Its other eight
                // first-chain entries appear in no other branch.
                if (s.EndsWith(StringTable.Get(27272))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(27287))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(27318))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(27349))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(27995))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(27360))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(27075))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(28022))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(28039))) s = StringTable.Get(27627);

                // Return side for index 6. The 4272 group returns Get(27360) and the 27571 group
                // returns Get(27075), matching the first chain above.
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(27272);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(27287);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(27318);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(27349);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(27995);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(27360);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(27075);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(28022);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(28039);
            }
            else if (folderLanguageIndex == 7)
            {
                // Index 7 is the last value handled; no else branch follows, so any larger or
                // negative index falls through with s untouched. None of this branch's nine
                // first-chain entries appears in another branch.
                if (s.EndsWith(StringTable.Get(27377))) s = StringTable.Get(27497);
                else if (s.EndsWith(StringTable.Get(27396))) s = StringTable.Get(23522);
                else if (s.EndsWith(StringTable.Get(27415))) s = StringTable.Get(27524);
                else if (s.EndsWith(StringTable.Get(27432))) s = StringTable.Get(27537);
                else if (s.EndsWith(StringTable.Get(28048))) s = StringTable.Get(27550);
                else if (s.EndsWith(StringTable.Get(27472))) s = StringTable.Get(4272);
                else if (s.EndsWith(StringTable.Get(27453))) s = StringTable.Get(27571);
                else if (s.EndsWith(StringTable.Get(28067))) s = StringTable.Get(27599);
                else if (s.EndsWith(StringTable.Get(28084))) s = StringTable.Get(27627);

                // Last return chain. It follows the same canonical order, so a canonical suffix
                // that matches an earlier line here wins even if a later one also matches.
                if (s.ToLower().EndsWith(StringTable.Get(27497))) new_s = StringTable.Get(27377);
                else if (s.ToLower().EndsWith(StringTable.Get(23522))) new_s = StringTable.Get(27396);
                else if (s.ToLower().EndsWith(StringTable.Get(27524))) new_s = StringTable.Get(27415);
                else if (s.ToLower().EndsWith(StringTable.Get(27537))) new_s = StringTable.Get(27432);
                else if (s.ToLower().EndsWith(StringTable.Get(27550)) || s.ToLower().EndsWith(StringTable.Get(27638))) new_s = StringTable.Get(28048);
                else if (s.ToLower().EndsWith(StringTable.Get(4272))) new_s = StringTable.Get(27472);
                else if (s.ToLower().EndsWith(StringTable.Get(27571))) new_s = StringTable.Get(27453);
                else if (s.ToLower().EndsWith(StringTable.Get(27599))) new_s = StringTable.Get(28067);
                else if (s.ToLower().EndsWith(StringTable.Get(27627))) new_s = StringTable.Get(28084);
            }

            // When the first chain matched, s already holds the canonical form. A caller needing
            // both forms reads the ref argument for the canonical entry and this return value for
            // the language entry.
            return new_s;

        }

    }
}
