using System.Resources;
using GoogleServices;

namespace WLMConverterWizard
{
    // End-of-job texts of the template worker.
    public static class StringResources
    {
        /// <summary>
        /// Each property looks its text up again on every read, and nothing is cached.
        /// </summary>
        public static string messageTypeUnique { get { return StringTable.Get(39887); } }
        public static string messageTypeDup { get { return StringTable.Get(39848); } }
        public static string selectedAccount { get { return StringTable.Get(39973); } }
        public static string logPath { get { return StringTable.Get(40040); } }
        public static string duplicatesMessage { get { return StringTable.Get(40219); } }
    }

    public static class NCGeneralGlobal
    {
        /// <summary>
        /// The leading backslash lets this be appended directly to a folder path.
        /// </summary>
        public const string MIGRATION_PROCESS_LOG = "\\Migration.log";
    }

    public static class NCConstant
    {
        /// <summary>
        /// Used where a path separator is concatenated by hand.
        /// </summary>
        public const string FILE_BACK_SLASH = "\\";
    }

    public static class CNCDataMigrator
    {
        public const string BACK_SLASH = "\\";
        public const string THREE_DOTS = "...";
        public const string WINDOWS_EXPLORER = "explorer.exe";
    }

    public static class ParentTypes
    {
        // The code that the Thunderbird worker (providers 26 and 27) passes to ReadFolderStructure.
        public const int PRIMARY_INBOX = 26;
    }

    public partial class MainWindow
    {
        // Appended to the mail database's path to name the contacts database (Lotus Notes output).
        private const string DBSuffix = "_Contacts.nsf";

        // The Thunderbird worker's messages (src/Resources.resx, embedded as WLMConverterWizard.Resources).
        private static readonly ResourceManager resourceMan = new ResourceManager("WLMConverterWizard.Resources", typeof(MainWindow).Assembly);
    }
}
