/*
 * Declares the main wizard window's fields and controls, builds the window, and reads stored
 * settings from the registry to choose its mode flags, navigation buttons and title. The
 * constructor creates the ESE view model, builds the controls, loads an RTF string into the log
 * box, runs LoadRegistrySettings, shows the current wizard step and adds the mapping grid's
 * columns. LoadRegistrySettings turns a table string into a registry key name through GetBytes,
 * then reads folder paths and mode values under that key. Controls must exist before the settings
 * are loaded, because that method hides buttons and sets the window text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Domino;
using Aspose.Email.Clients.Imap;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.PersonalInfo;
using Aspose.Email.Storage.Mbox;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using GoogleServices;

namespace WLMConverterWizard
{
    public partial class MainWindow : Form
    {
        #region Declaration Section
        int folderLanguageIndex;

        TreeNode lastAddedNode;

        EseView.MainViewModel viewModel;

        /// <summary>Google sign-in credential.</summary>
        private UserCredential credential;
        private Contact[] contacts;

        /// <summary>
        /// Two IMAP client fields from different libraries; both default to null.
        /// </summary>
        Chilkat.Imap chilkatImap;
        ImapClient imapClient;

        /// <summary>
        /// Domino session plus three database handles, all null by default.
        /// </summary>
        NotesSession notesSession;
        NotesDatabase notesDatabase;
        NotesDatabase notesArchive;
        NotesDatabase notesTarget;

        string mailboxName;
        string userEmail;
        string outputPath;

        /// <summary>
        /// The EWS client is also exposed through the Client property, which reads and writes this
        /// same field.
        /// </summary>
        IEWSClient ewsClient;
        ExchangeMailboxInfo MailboxInfo;
        ExchangeMailboxInfo targetMailbox;

        // currently selected folder
        ExchangeFolderInfo selectedFolder;

        /// <summary>
        /// Public and not initialised, so it is null until something assigns a list.
        /// </summary>
        public List<String> ListSelectedPath;

        int fileNamingIndex;
        int providerIndex;

        public string strSourceDirectory;

        bool isExporting;

        /// <summary>
        /// Thread fields are null by default; check them before calling Join or Abort.
        /// </summary>
        Thread exportThread;
        string errorContext;
        Thread backgroundThread;
        TreeNode currentNode;

        bool useDefaultSettings;
        bool extendedMode;

        private TabControl mainTabs;
        private TabPage pageSetup;
        private Button browseButton;
        private ImageList treeIcons;
        private RichTextBox logBox;
        private Button startButton;
        private Panel sourcePanel;
        private Label sourceLabel;
        private Panel optionsPanel;
        private Panel folderPanel;
        private Label folderLabel;
        private Panel mailboxPanel;
        private Label mailboxLabel;
        private Panel destinationPanel;
        private Label destinationLabel;
        private Button convertButton;
        private Label statusLabel;
        private Panel bottomPanel;
        private ToolStripMenuItem openMenuItem;
        private ToolStripSeparator menuSeparator1;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripSeparator menuSeparator2;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private ToolStripSeparator menuSeparator3;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem settingsMenuItem;
        private ContextMenuStrip treeContextMenu;
        private TabPage pageAbout;
        private Label versionLabel;
        private LinkLabel websiteLink;
        private Label licenseLabel;
        private LinkLabel supportLink;
        private Label copyrightLabel;
        private Label productLabel;
        private Label authorLabel;
        private Label emailLabel;
        private LinkLabel donateLink;
        private FolderBrowserDialog folderDialog;
        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;
        private System.ComponentModel.BackgroundWorker mainWorker;
        private Panel formPanel;
        private ComboBox fileNamingCombo;
        private Label formatLabel;
        private Label userNameLabel;
        private TextBox UserNameBox;
        private Label pathLabel;
        private TextBox PasswordBox;
        private Button destinationBrowseButton;
        private Label destinationPathLabel;
        private Label providerLabel;
        private ComboBox providerCombo;
        private TextBox folderTextBox;
        private Label progressLabel;
        private ProgressBar progressBar;
        private Panel treePanel;
        private Panel startPanel;
        private TextBox sourcePathBox;
        private TreeView folderTree;
        private Label sourcePathLabel;
        private Label searchLabel;
        private Button nextButton;
        private Button backButton;
        private Button selectFolderButton;
        private Button selectFilesButton;
        private Label hintLabel;
        private GroupBox scanGroup;
        private Button stopScanButton;
        private Label elapsedLabel;
        private ProgressBar secondaryProgress;
        private OpenFileDialog messageFilesDialog;
        private System.ComponentModel.BackgroundWorker scanWorker;
        private ImageList listIcons;
        private TextBox portBox;
        private Label portLabel;
        private TextBox hostBox;
        private Label hostLabel;
        private CheckBox alternativeImapCheck;
        private TabPage pageMapping;
        private DataGridViewTextBoxColumn accountColumn;
        private DataGridViewTextBoxColumn mailboxColumn;
        private DataGridViewButtonColumn selectColumn;
        private ContextMenuStrip contextMenu;
        private Panel gridPanel;
        private Panel gridButtonPanel;
        private Button mappingStartButton;
        private Button mappingCancelButton;
        private GroupBox folderGroup;
        private DataGridView mappingGrid;
        private CheckBox mergeFoldersCheck;
        private Label selectionLabel;
        private CheckBox adminAccountCheck;
        private ComboBox folderLanguageCombo;
        private CheckBox translateFoldersCheck;
        private Label optionsLabel;
        private RadioButton customSourceRadio;
        private RadioButton defaultSourceRadio;
        private Label defaultSourceLabel;
        private ImageList gridIcons;
        private CheckBox onePerAccountCheck;
        private TabPage pageAdvanced;
        private CheckBox advancedSettingsCheck;
        private Panel advancedPanel;
        private CheckBox compressCheck;
        private CheckBox encryptCheck;
        private CheckBox flattenCheck;
        private CheckBox overwriteCheck;
        private Button browseOutputButton;
        private Button clearButton;
        private TextBox customNameBox;
        private CheckBox customFileNameCheck;
        private Label outputLabel;
        private TextBox extensionBox;
        private CheckBox extensionCheck;
        private Label extensionLabel;
        private Button testButton;
        private TextBox timeoutBox;
        private CheckBox timeoutCheck;
        private Label startDateLabel;
        private CheckBox FilterBySender;
        private Label endDateLabel;
        private TextBox SenderFilterBox;
        private CheckBox FilterByDate;
        private TextBox RecipientFilterBox;
        private DateTimePicker EndDatePicker;
        private TextBox SubjectFilterBox;
        private DateTimePicker StartDatePicker;
        private CheckBox FilterBySubject;
        private CheckBox FilterByRecipient;
        private Label dateFormatLabel;
        private ComboBox dateFormatCombo;
        private Label detailLabel;
        private PictureBox logoBox;
        private Label bodyLabel;
        private Label attachmentLabel;
        private CheckBox gmailApiCheck;
        private Label modeLabel;

        private string lastMessage = string.Empty;
        private bool isCancelled = false;
        /// <summary>
        /// Field initialisers run before the constructor body, so StringTable must already be
        /// usable when this object is created.
        /// </summary>
        private string baseFileName = StringTable.Get(1282);
        private int connectionState = 0;
        /// <summary>
        /// Starts as the application folder with forward slashes turned into backslashes.
        /// LoadRegistrySettings may replace it with a registry value.
        /// </summary>
        private string LogFolder = Application.StartupPath.Replace('/', '\\');
        private bool autoSave = true;
        private Random random = new Random();
        private bool folderCreated = false;
        /// <summary>
        /// Same starting value as LogFolder. LoadRegistrySettings replaces it only when the
        /// registry value is non-empty, and LogFolder falls back to it.
        /// </summary>
        private string dataDirectory = Application.StartupPath.Replace('/', '\\');
        private bool folderSelected = false;
        private string sourceLocation = string.Empty;
        private bool anyAttachmentSaved = false;
        private string outputRoot = string.Empty;
        private NetworkCredential Credential = null;
        private string defaultCaption = string.Empty;
        private Microsoft.Identity.Client.IPublicClientApplication AuthApp = null;
        private string ServiceUrl = StringTable.Get(32643);
        private int dateFormatIndex = 0;
        private GmailService gmailService = null;
        private string accessToken = string.Empty;
        private string clientSecret2 = string.Empty;
        private string applicationName = string.Empty;
        private string defaultSignature = string.Empty;
        private string clientId = string.Empty;
        private List<string> accountNames = new List<string>();
        private List<string> excludedFolders = new List<string>();
        private bool isRunning = false;
        /// <summary>
        /// 993 is the standard port for IMAP over TLS.
        /// </summary>
        private int imapPort = 993;
        private string imapUserName = string.Empty;
        private string imapPassword = string.Empty;
        private string host = string.Empty;
        private List<string> addedAccounts = new List<string>();
        private string clientSecret = string.Empty;
        private string domainName = string.Empty;
        /// <summary>
        /// A linked list, so items can be added or removed at either end in constant time.
        /// </summary>
        private LinkedList<DateRangeInfo> queuedItems = new LinkedList<DateRangeInfo>();
        private string exportFilePath = string.Empty;

        /// <summary>
        /// Untyped public lists; callers must cast each element they read.
        /// </summary>
        public ArrayList srcMboxFiles = new ArrayList();
        public ArrayList srcFoldersList = new ArrayList();

        private bool isBusy = false;
        private string lastOutputPath = string.Empty;
        private string lastFolderPath = string.Empty;
        public bool blNsfURL = false;
        private string mboxFileName = string.Empty;
        private string rootPath = string.Empty;
        private MboxrdStorageWriter mboxWriter = null;
        private string copyDestination = string.Empty;
        private bool isFirstRun = false;
        private bool scanStopped = false;
        private string tokenFile = string.Empty;
        private string helperArguments = string.Empty;
        private string messageBoxCaption = string.Empty;
        /// <summary>
        /// Passed to ShowStep in the constructor, so the wizard opens on step 1 unless this value
        /// changes.
        /// </summary>
        private int wizardStep = 1;
        private Stopwatch elapsedTimer = new Stopwatch();
        private System.ComponentModel.IContainer components = null;
        private bool isImapMode = false;
        private bool isExchangeMode = false;
        private bool isGmailMode = false;
        private bool isNotesMode = false;
        private bool isDebugMode = false;
        private bool isDirty = false;
        private string lastLogLine = string.Empty;
        private string searchText = string.Empty;
        private string errorText = string.Empty;
        #endregion

        #region Form1 Full Constructor
        /// <summary>
        /// Builds the window in a fixed order. The view model is created before
        /// InitializeComponent, and the controls are built before LoadRegistrySettings and ShowStep
        /// touch them.
        /// </summary>
        public MainWindow()
        {
            // Initialize ESE View Model
            viewModel = new EseView.MainViewModel();

            InitializeComponent();
            // Assigning to Rtf parses the string as rich text, so it must be valid RTF or the
            // control throws.
            logBox.Rtf = StringTable.Get(32738);
            // The return value is ignored here; the method always returns true.
            LoadRegistrySettings();
            ShowStep(wizardStep);
            // AddRange keeps array order, so the grid shows account, mailbox and select columns
            // from left to right unless DisplayIndex is changed.
            mappingGrid.Columns.AddRange(new DataGridViewColumn[] { accountColumn, mailboxColumn, selectColumn });
        }
        #endregion

        public IEWSClient Client
        {
            get { return ewsClient; }
            set { ewsClient = value; }
        }

        #region Registry Updation.
        /// <summary>
        /// Starts with all three flags true. It clears them only when the registry key exists and
        /// its activation value is non-empty. Any exception is swallowed, so a missing key, denied
        /// access or bad value leaves the defaults, or whatever was set before the failure. It
        /// always returns true.
        /// </summary>
        bool LoadRegistrySettings()
        {
            useDefaultSettings = true;
            extendedMode = true;
            isFirstRun = true;
            // Each byte of the table string is XORed with 10 and decoded as UTF-8 to form the
            // subkey name under HKEY_CLASSES_ROOT.
            string cert_key = StringTable.Get(1);
            byte[] buffer = Encoding.UTF8.GetBytes(cert_key);
            byte[] real_part = GetBytes(buffer, 10);
            helperArguments = Encoding.UTF8.GetString(real_part);
            try
            {
                // OpenSubKey opens the key read-only and returns null when it is absent. In that
                // case none of the fields below change and the default title path is used.
                RegistryKey cone = Registry.ClassesRoot.OpenSubKey(helperArguments);
                if (cone != null)
                {
                    object key;
                    try
                    {
                        // Each value is read in its own try block, so a failure on one value does
                        // not skip the others.
                        object key0 = cone.GetValue(StringTable.Get(18));
                        if (key0 != null)
                        {
                            if (key0.ToString() != "")
                            {
                                dataDirectory = key0.ToString();
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        object key1 = cone.GetValue(StringTable.Get(35));
                        if (key1 != null)
                        {
                            if (key1.ToString() != "")
                            {
                                LogFolder = key1.ToString();
                                // CreateDirectory would also create missing parent folders. If it
                                // throws, LogFolder still keeps the new path.
                                if (!Directory.Exists(LogFolder))
                                {
                                    System.IO.DirectoryInfo di = Directory.CreateDirectory(LogFolder);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Fallback for an empty log path, which uses the data directory instead.
                        if (LogFolder.Length == 0)
                        {
                            LogFolder = dataDirectory;
                        }
                    }
                    catch
                    {
                    }
                    // This read is outside the inner try blocks, so an exception here ends at the
                    // outer catch and skips the mode values below.
                    key = cone.GetValue(StringTable.Get(50));
                    if (key != null)
                    {
                        if (key.ToString() != "")
                        {
                            // A non-empty value here switches to the non-default path. All three
                            // flags are cleared before the mode value is checked.
                            useDefaultSettings = false;
                            extendedMode = false;
                            isFirstRun = false;

                            key = cone.GetValue(StringTable.Get(77));
                            if (key != null && key.ToString() != "")
                            {
                                string registry_system_mode = key.ToString();
                                // Three recognised mode strings. The first leaves extendedMode
                                // false, the second sets it, and the third sets both extendedMode
                                // and isFirstRun. Any other string keeps all three flags false.
                                if (registry_system_mode == StringTable.Get(86))
                                    extendedMode = false;
                                else if (registry_system_mode == StringTable.Get(89))
                                    extendedMode = true;
                                else if (registry_system_mode == StringTable.Get(92))
                                {
                                    // With this mode, extendedMode and isFirstRun are both true.
                                    // The title branch below then picks entry 303.
                                    extendedMode = true;
                                    isFirstRun = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Both branches use the same caption. Only the title string differs, chosen from four
            // table entries by the flags.
            if (useDefaultSettings)
            {
                messageBoxCaption = StringTable.Get(95);
                tokenFile = StringTable.Get(186);
            }
            else
            {
                messageBoxCaption = StringTable.Get(95);
                // Flags true and true give 303, only extended gives 445, and neither gives 575.
                if (extendedMode && isFirstRun)
                    tokenFile = StringTable.Get(303);
                else if (extendedMode)
                    tokenFile = StringTable.Get(445);
                else
                    tokenFile = StringTable.Get(575);
                // Hiding the wizard's navigation buttons on the non-default path stops the user
                // from moving between steps with them.
                nextButton.Visible = false;
                backButton.Visible = false;
            }
            // The chosen table string becomes the form's title bar text.
            Text = tokenFile;
            return true;
        }
        /// <summary>
        /// Returns a new array the same length as the input, where each byte is XORed with iValue.
        /// Applying it twice with the same value gives back the input. For example, 65 ^ 10 = 75
        /// and 75 ^ 10 = 65.
        /// </summary>
        public byte[] GetBytes(byte[] szData, int iValue)
        {
            byte[] provInfo = new byte[szData.Length];

            for (int i = 0; i < szData.Length; i++)
            {
                // byte ^ int gives an int. Convert.ToByte throws OverflowException if the result
                // falls outside 0 to 255, which can happen when iValue is negative or above 255.
                provInfo[i] = System.Convert.ToByte(szData[i] ^ iValue);
            }
            return provInfo;
        }
        #endregion
    }
}
