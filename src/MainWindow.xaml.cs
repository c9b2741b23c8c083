/*
 * Hosts the main window and the start-up routine, and declares the plain data classes that the
 * views fill and bind to. The constructor builds the left-hand menu from tiles whose clicks each
 * create a fresh view and show it in the content area. It also forwards progress changes from
 * App.runningInfo to the status bar through the dispatcher. On load, AppStart creates the working
 * folders under C:\Data\office365checker, opens or creates the SQLite database, and then calls
 * view_Settings.getSettings and view_Setting_PS.checkLicense. The static install helpers download
 * PowerShell modules with Save-Module, report each result in the shared stb_Center text block and
 * append failures to a log file; the remaining classes are property bags plus ObservableCollection
 * subclasses that group them, some nested, such as policies holding their rules.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Data.Sqlite;

namespace Office365Checker
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml: main menu on the left, the views in mainContainer.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The status bar's centre text, static so that the views can reach it by the class name.
        /// </summary>
        public static TextBlock stb_Center;

        /// <summary>
        /// Order matters here: InitializeComponent must run first so that txt_stbCenter, the
        /// containers and StatusBar_Progress exist. stb_Center is published before any static
        /// helper can use it. Those helpers dereference stb_Center, so calling them before a
        /// MainWindow has been constructed ends in a NullReferenceException.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Only the most recently constructed window's text block is kept, so a second
            // MainWindow would take over every static status message.
            stb_Center = txt_stbCenter;
            // The collectors move Elapsed from their worker thread.
            App.runningInfo.PropertyChanged += (s, e) =>
            {
                // PropertyChanged fires for every property of App.runningInfo, and only Elapsed is
                // forwarded. BeginInvoke queues the update on the UI thread without blocking the
                // worker, because setting StatusBar_Progress from another thread throws
                // InvalidOperationException. The value is read when the queued action runs, so it
                // can already be newer than the value that raised the event.
                if (e.PropertyName == "Elapsed")
                    Dispatcher.BeginInvoke(new Action(() => StatusBar_Progress.Value = App.runningInfo.Elapsed));
            };
            // Tiles appear in menuContainer in the order they are added. Each click builds a new
            // view instance, so whatever the previous view held is dropped when the user switches,
            // even when the same tile is clicked again. Title and icon name are repeated so that
            // the header matches the tile.
            addTile(Properties.Language.btn_overview, "O365.png", (s, e) => showView(new view_Overview(), Properties.Language.btn_overview, "O365.png"));
            addTile(Properties.Language.btn_reports, "books.png", (s, e) => showView(new view_Reports(), Properties.Language.btn_reports, "books.png"));
            addTile(Properties.Language.btn_templates, "invoice.png", (s, e) => showView(new view_Templates(), Properties.Language.btn_templates, "invoice.png"));
            addTile(Properties.Language.btn_compare, "scan.png", (s, e) => showView(new view_Compare(), Properties.Language.btn_compare, "scan.png"));
            addTile(Properties.Language.btn_settings, "settings.png", (s, e) => showView(new view_Settings(), Properties.Language.btn_settings, "settings.png"));
            // The exit tile only calls Close on this window and shows no view.
            addTile(Properties.Language.btn_exit, "cancel.png", (s, e) => Close());
        }

        /// <summary>
        /// Runs after the window has loaded, so the database is open and settings are read before
        /// the first view is created. The overview is then shown the same way its tile would show
        /// it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AppStart();
            showView(new view_Overview(), Properties.Language.btn_overview, "O365.png");
        }

        /// <summary>
        /// Builds one cmdItem tile from a label, an icon loaded by bare file name from /Images/,
        /// and a click handler attached to its button. addTile and showView must be given the same
        /// file name for a tile and its header to show the same picture.
        /// </summary>
        private void addTile(string text, string image, RoutedEventHandler click)
        {
            cmdItem tile = new cmdItem();
            tile.tb_command.Text = text;
            tile.image.Source = new BitmapImage(new Uri("/Images/" + image, UriKind.Relative));
            tile.button1.Click += click;
            menuContainer.Children.Add(tile);
        }

        /// <summary>
        /// Replaces the whole content of mainContainer, so the previous view and its state are
        /// released. The header text and icon come from the arguments, not from the view itself.
        /// </summary>
        private void showView(UserControl view, string title, string image)
        {
            mainContainer.Content = view;
            areaTitle.Text = title;
            areaImage.Source = new BitmapImage(new Uri("/Images/" + image, UriKind.Relative));
        }

        /// <summary>
        /// Start of the program, and again after another database was chosen: creates the data
        /// folders and opens the database of Settings.DBPath, created from Office365Checker.sql when
        /// the file does not exist yet.
        /// </summary>
        public static void AppStart()
        {
            // CreateDirectory also creates missing parent folders and does nothing when the folder
            // already exists, so repeating these calls on every AppStart changes nothing.
            Directory.CreateDirectory(@"C:\Data\office365checker\certs");
            Directory.CreateDirectory(@"C:\Data\office365checker\PS");
            string dbPath = Properties.Settings.Default.DBPath;
            // Existence must be tested before Open: SqliteConnection.Open creates a missing file
            // in its default mode. Testing afterwards would always find a file, and the schema
            // script would never run.
            bool newDB = !File.Exists(dbPath);
            // Each call replaces the shared App.DBconn; code that reads App.DBconn after this
            // point gets the new connection.
            App.DBconn = new SqliteConnection("Data Source=" + dbPath);
            App.DBconn.Open();
            if (newDB)
            {
                // DBID and installDate are written only here: the trial counts from installDate.
                new SqliteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Office365Checker.sql")), App.DBconn).ExecuteNonQuery();
                // The UPDATE only changes rows that the script already inserted. If Settings has
                // no DBID or installDate row, it affects zero rows and raises no error.
                SqliteCommand cmd = new SqliteCommand("UPDATE Settings SET Value=@value WHERE Type=@type", App.DBconn);
                cmd.Parameters.AddWithValue("@type", "DBID");
                // A new GUID for each newly created database file, so two databases created on the
                // same machine still get different DBIDs.
                cmd.Parameters.AddWithValue("@value", Guid.NewGuid().ToString());
                cmd.ExecuteNonQuery();
                // The same command and parameter objects are reused with new values, so the second
                // ExecuteNonQuery writes installDate with the SQL text unchanged.
                cmd.Parameters["@type"].Value = "installDate";
                // yyyy-MM-dd gives a fixed-width, zero-padded date, so stored dates compare
                // correctly as plain text. DateTime.Now is local time, so the stored day is the
                // local calendar day.
                cmd.Parameters["@value"].Value = DateTime.Now.ToString("yyyy-MM-dd");
                cmd.ExecuteNonQuery();
            }
            // Copied only when absent, because File.Copy without the overwrite flag throws
            // IOException when the target exists. A copy already in the PS folder, edited or not,
            // is kept.
            if (!File.Exists(@"C:\Data\office365checker\PS\installNuGet.ps1"))
                File.Copy(Path.Combine(AppContext.BaseDirectory, "installNuGet.ps1"), @"C:\Data\office365checker\PS\installNuGet.ps1");
            // These two run last, after the connection is open and, for a new file, after the
            // schema and the two settings rows have been written.
            view_Settings.getSettings();
            view_Setting_PS.checkLicense();
        }

        /// <summary>
        /// Sets the status text before and after the download. saveModule blocks until Save-Module
        /// returns, so the caller waits for the whole download. The result is passed on so callers
        /// can react to a failure.
        /// </summary>
        public static bool installEXOV2()
        {
            stb_Center.Text = Properties.Language.str_installEXOv2;
            bool ok = saveModule("ExchangeOnlineManagement");
            stb_Center.Text = ok ? Properties.Language.str_installEXOv2Success : Properties.Language.str_installEXOv2Error;
            return ok;
        }

        /// <summary>
        /// Each wrapper fetches one named module through copyModule and returns whether Save-Module
        /// succeeded for it.
        /// </summary>
        public static bool copyADmodule() { return copyModule("AzureAD"); }
        public static bool copyTeamsModule() { return copyModule("MicrosoftTeams"); }
        public static bool copyMSCommerceModul() { return copyModule("MSCommerce"); }
        public static bool copyOrgSettingsModul() { return copyModule("O365Essentials"); }
        public static bool copyAADPreviewModul() { return copyModule("AzureADPreview"); }

        /// <summary>
        /// Uses &amp;= rather than &amp;&amp; so every module is attempted even after a failure.
        /// For example, if AzureAD fails, ok becomes false, but MicrosoftTeams, MSCommerce,
        /// O365Essentials and AzureADPreview are still saved. The result is true only when all five
        /// succeed, and the status bar ends up showing only the last module's message.
        /// </summary>
        public static bool copyPSmodules()
        {
            bool ok = copyADmodule();
            ok &= copyTeamsModule();
            ok &= copyMSCommerceModul();
            ok &= copyOrgSettingsModul();
            ok &= copyAADPreviewModul();
            return ok;
        }

        /// <summary>
        /// The status line is prefixed with the module name, for example "MicrosoftTeams: "
        /// followed by the localized success or failure text. Each call overwrites the previous
        /// message.
        /// </summary>
        private static bool copyModule(string module)
        {
            bool ok = saveModule(module);
            stb_Center.Text = module + ": " + (ok ? Properties.Language.str_psinstallationsuccess : Properties.Language.str_psinstallationfail);
            return ok;
        }

        /// <summary>
        /// Puts the module under C:\Data\Office365Checker\PS\&lt;Module&gt;\&lt;version&gt;\ with Save-Module,
        /// the layout that view_Setting_PS lists; a failure is logged and gives false.
        /// </summary>
        private static bool saveModule(string module)
        {
            // Any failure, whether thrown by Invoke or reported through the error stream, ends up
            // in the catch block. There it becomes a log entry and a false result.
            try
            {
                // A new PowerShell instance is created for each call and disposed by the using
                // block, so nothing such as imported modules or variables carries over between
                // downloads.
                using (PowerShell ps = PowerShell.Create())
                {
                    // -Force stops Save-Module from asking for confirmation, which nothing in this
                    // hosted instance could answer. Path is the folder under which the module's
                    // own subfolder is created.
                    ps.AddCommand("Save-Module").AddParameter("Name", module).AddParameter("Path", @"C:\Data\Office365Checker\PS").AddParameter("Force");
                    ps.Invoke();
                    // Invoke does not throw for non-terminating errors, so HadErrors is checked
                    // and the error records are joined, one per line, into the exception message.
                    // Terminating errors throw from Invoke and reach the same catch.
                    if (ps.HadErrors) throw new Exception(string.Join(Environment.NewLine, ps.Streams.Error));
                }
                return true;
            }
            catch (Exception ex)
            {
                // The log is opened in append mode and log.txt is created when missing. Each
                // failure adds a block framed by dashed lines, holding the local timestamp in the
                // current culture's format, the module name and the message.
                using (StreamWriter sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (PS Modul " + module + ") " + ex.Message + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                return false;
            }
        }
    }


    /// <summary>
    /// One registered application with its permission list. The setters assign only when the value
    /// differs. The class raises no change notification, so a bound control shows each value as it
    /// was when the binding read it.
    /// </summary>
    public class AAD_App
    {
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                }
            }
        }
        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }
        private string _owner;
        public string owner
        {
            get
            {
                return _owner;
            }
            set
            {
                if (value != _owner)
                {
                    _owner = value;
                }
            }
        }
        /// <summary>
        /// The class never creates this collection; it stays null until whoever fills the object
        /// assigns one.
        /// </summary>
        public AAD_AppPermissions permissions { get; set; }
    }
    /// <summary>
    /// Named, non-generic ObservableCollection subclass. Like the other collection classes below,
    /// it raises CollectionChanged on each add, remove or replace, so an ItemsControl bound to it
    /// updates as entries arrive.
    /// </summary>
    public class AAD_Apps : ObservableCollection<AAD_App> { }

    /// <summary>
    /// One permission of an application, carrying the roles granted under it. This gives the
    /// nesting application, then permissions, then roles.
    /// </summary>
    public class AAD_AppPermission
    {
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                }
            }
        }
        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }
        /// <summary>
        /// Null until assigned, like every nested collection property in these classes.
        /// </summary>
        public AAD_AppRoles roles { get; set; }
    }

    public class AAD_AppPermissions : ObservableCollection<AAD_AppPermission> { }

    /// <summary>
    /// type is a plain auto-property, while name, id and description use the compare-then-assign
    /// setters; readers see no difference between the two.
    /// </summary>
    public class AAD_AppRole
    {
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                }
            }
        }
        private string _id;
        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                if (value != _id)
                {
                    _id = value;
                }
            }
        }
        private string _description;
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                }
            }
        }
        public string type {  get; set; }
    }

    public class AAD_AppRoles : ObservableCollection<AAD_AppRole> { }

    /// <summary>
    /// Common user shape: role members, PIM assignment members, eDiscovery admins and members, DSR
    /// members, role group members and compliance boundary users are all collections of this class.
    /// </summary>
    public class AAD_User
    {
        public string displayName { get; set; }
        public string givenName { get; set; }
        public string surname { get; set; }
        public string email { get; set; }
    }

    public class AAD_RoleMembers : ObservableCollection<AAD_User> { }

    /// <summary>
    /// One directory role; members lists the users holding it, and objectId is kept as text.
    /// </summary>
    public class AAD_Role
    {
        public string displayName { get; set; }
        public string description { get; set; }
        public string objectId { get; set; }
        public AAD_RoleMembers members { get; set; }
    }
    public class AAD_Roles : ObservableCollection<AAD_Role> { }

    /// <summary>
    /// count and used are strings, so any arithmetic or numeric sort needs parsing first. Compared
    /// as text, "10" sorts before "9".
    /// </summary>
    public class AAD_License
    {
        public string name { get; set; }
        public string count { get; set; }
        public string used { get; set; }
    }

    public class AAD_Licenses : ObservableCollection<AAD_License> { }

    /// <summary>
    /// Every field, userCount included, is a string, so the values are shown as they were read.
    /// </summary>
    public class AAD_Info
    {
        public string displayName { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string countryLetterCode { get; set; }
        public string telephoneNumber { get; set; }
        public string privacyContact { get; set; }
        public string privacyUrl { get; set; }
        public string userCount { get; set; }
    }

    /// <summary>
    /// isMembershipRestricted is kept as a string rather than a bool, and list reuses the
    /// AAD_AppPermissions collection type.
    /// </summary>
    public class AAD_AdminUnit
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public string description { get; set; }
        public string membershipRule { get; set; }
        public string membershipType { get; set; }
        public string membershipRuleProcessingState { get; set; }
        public string isMembershipRestricted { get; set; }
        public AAD_AppPermissions list { get; set; }
    }
    public class AAD_AdminUnits : ObservableCollection<AAD_AdminUnit> { }

    /// <summary>
    /// A PIM role links to its assignments. Each assignment carries roleDefinitionId and subjectId
    /// plus its own members, so the tree goes from role to assignments to users.
    /// </summary>
    public class AAD_PIMRole
    {
        public string id { get; set; }
        public string displayName { get; set; }
        public AAD_PIMAssignments assignments { get; set; }
    }
    public class AAD_PIMRoles : ObservableCollection<AAD_PIMRole> { }

    /// <summary>
    /// startDateTime and endDateTime are strings, so ordering them compares text unless they are
    /// parsed first.
    /// </summary>
    public class AAD_PIMAssignment
    {
        public string id { get; set; }
        public string roleDefinitionId { get; set; }
        public string subjectId { get; set; }
        public string startDateTime { get; set; }
        public string endDateTime { get; set; }
        public string assignmentState { get; set; }
        public string memberType { get; set; }
        public AAD_RoleMembers members { get; set; }
    }
    public class AAD_PIMAssignments : ObservableCollection<AAD_PIMAssignment> { }

    /// <summary>
    /// Unlike most classes here, readTracking, lockbox and audit are bools, so they bind directly
    /// to check boxes without conversion.
    /// </summary>
    public class Ex_Info
    {
        public string displayName { get; set; }
        public string defaultRegion { get; set; }
        public bool readTracking { get; set; }
        public string sharepointURL { get; set; }
        public bool lockbox { get; set; }
        public bool audit { get; set; }
    }

    /// <summary>
    /// whenChanged is kept as text, so it is displayed exactly as it was read.
    /// </summary>
    public class EX_TrpRule
    {
        public string identity { get; set; }
        public string whenChanged { get; set; }
        public string state { get; set; }
        public string description { get; set; }
    }
    public class Ex_TrpRules : ObservableCollection<EX_TrpRule> { }

    /// <summary>
    /// One mailbox's litigation hold details, all held as text.
    /// </summary>
    public class Ex_Litigation
    {
        public string displayName { get; set; }
        public string userPrincipal { get; set; }
        public string retentionPolicy { get; set; }
        public string retentionComment { get; set; }
        public string litigationOwner { get; set; }
    }

    public class Ex_Litigations : ObservableCollection<Ex_Litigation> { }

    /// <summary>
    /// One policy with its mode and state; all four fields are strings.
    /// </summary>
    public class Ex_DLP
    {
        public string name { get; set; }
        public string description { get; set; }
        public string mode { get; set; }
        public string state { get; set; }
    }
    public class Ex_DLPs : ObservableCollection<Ex_DLP> { }

    /// <summary>
    /// WhenChanged starts with a capital letter, unlike the other members. Binding paths are
    /// case-sensitive, so they must match it exactly.
    /// </summary>
    public class Ex_Journal
    {
        public string name { get; set; }
        public string recipient { get; set; }
        public string email { get; set; }
        public string scope { get; set; }
        public bool enabled { get; set; }
        public string WhenChanged { get; set; }
    }
    public class Ex_Journals : ObservableCollection<Ex_Journal> { }

    /// <summary>
    /// allSources and inPlaceHold are bools; all other fields are strings.
    /// </summary>
    public class Ex_eDiscovery
    {
        public string name { get; set; }
        public string description { get; set; }
        public string createdBy { get; set; }
        public string source { get; set; }
        public bool allSources { get; set; }
        public string query { get; set; }
        public string lastRunBy { get; set; }
        public string lastStartTime { get; set; }
        public bool inPlaceHold { get; set; }
    }
    public class Ex_eDiscoveries : ObservableCollection<Ex_eDiscovery> { }

    /// <summary>
    /// Wraps a single text value.
    /// </summary>
    public class SC_Info
    {
        public string info { get; set; }
    }

    /// <summary>
    /// Wraps a single flag.
    /// </summary>
    public class SC_Adminlogging
    {
        public bool enabled { get; set; }
    }

    /// <summary>
    /// Each workload's location and exception is a single string, enabled is a string, and rules
    /// holds the policy's rules as a nested collection.
    /// </summary>
    public class SC_DLP
    {
        public string name { get; set; }
        public string type { get; set; }
        public string mode { get; set; }
        public string workload { get; set; }
        public string enabled { get; set; }
        public string comment { get; set; }
        public string SharePointLocation { get; set; }
        public string SharePointLocationException { get; set; }
        public string OneDriveLocation { get; set; }
        public string OneDriveLocationException { get; set; }
        public string ExceptIfOneDriveSharedBy { get; set; }
        public string ExceptIfOneDriveSharedByMemberOf { get; set; }
        public string ExchangeLocation { get; set; }
        public string ExchangeSenderException { get; set; }
        public string ExchangeSenderMemberOfException { get; set; }
        public string TeamsLocation { get; set; }
        public string TeamsLocationException { get; set; }
        public SC_DLPRules rules { get; set; }
    }
    public class SC_DLPs : ObservableCollection<SC_DLP> { }

    /// <summary>
    /// One rule of an SC_DLP policy; AdvancedRule is kept as a single string.
    /// </summary>
    public class SC_DLPRule
    {
        public string name { get; set; }
        public string workload { get; set; }
        public string accessScope { get; set; }
        public string incidentReport { get; set; }
        public string AdvancedRule { get; set; }
    }
    public class SC_DLPRules : ObservableCollection<SC_DLPRule> { }

    /// <summary>
    /// One audit policy with its nested rules; like SC_DLP, enabled is a string.
    /// </summary>
    public class SC_Audit
    {
        public string name { get; set; }
        public string mode { get; set; }
        public string enabled { get; set; }
        public string comment { get; set; }
        public SC_AuditRules rules { get; set; }
    }

    public class SC_AuditRule
    {
        public string name { get; set; }
        public string condition { get; set; }
        public string contentSources { get; set; }
        public string workload { get; set; }
        public string mode { get; set; }
        public string samplingRate { get; set; }
    }
    public class SC_AuditRules : ObservableCollection<SC_AuditRule> { }
    public class SC_Audits : ObservableCollection<SC_Audit> { }

    /// <summary>
    /// isDisabled is a string, so a check must compare text rather than test a bool.
    /// </summary>
    public class SC_ActivityAlert
    {
        public string name { get; set; }
        public string description { get; set; }
        public string notifyUser { get; set; }
        public string operation { get; set; }
        public string userID { get; set; }
        public string createdBy { get; set; }
        public string isDisabled { get; set; }
    }

    public class SC_ActivityAlerts : ObservableCollection<SC_ActivityAlert> { }

    /// <summary>
    /// Like SC_ActivityAlert but with a filter and an isSystem marker, both as strings.
    /// </summary>
    public class SC_ProtectionAlert
    {
        public string name { get; set; }
        public string operation { get; set; }
        public string notifyUser { get; set; }
        public string filter { get; set; }
        public string comment { get; set; }
        public string createdBy { get; set; }
        public string isSystem { get; set; }
        public string isDisabled { get; set; }
    }

    public class SC_ProtectionAlerts : ObservableCollection<SC_ProtectionAlert> { }

    /// <summary>
    /// Locations and exclusions are each kept as one string per field.
    /// </summary>
    public class SC_Search
    {
        public string name { get; set; }
        public string description { get; set; }
        public string status { get; set; }
        public string query { get; set; }
        public string lastModified { get; set; }
        public string createdBy { get; set; }
        public string runBy { get; set; }
        public string exchange { get; set; }
        public string publicFolder { get; set; }
        public string sharePoint { get; set; }
        public string oneDrive { get; set; }
        public string exExclusion {  get; set; }
        public string pfExclusion { get; set; }
        public string spExclusion { get; set; }
        public string odExclusion {  get; set; }
    }
    public class SC_Searches : ObservableCollection<SC_Search> { }

    /// <summary>
    /// One case together with its members collection of AAD_User.
    /// </summary>
    public class SC_eDiscovery
    {
        public SC_eDiscoveryMembers members { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string caseType { get; set; }
        public string status { get; set; }
        public string lastModified { get; set; }
        public string advanced { get; set; }
        public string created { get; set; }
    }
    /// <summary>
    /// The collection itself carries admins alongside its items, so one SC_eDiscoveries object
    /// holds the cases and, separately, the admin user list. Copying only the items leaves admins
    /// behind.
    /// </summary>
    public class SC_eDiscoveries : ObservableCollection<SC_eDiscovery>
    {
        public SC_eDiscoveryAdmins admins { get; set; }
    }
    public class SC_eDiscoveryAdmins : ObservableCollection<AAD_User> { }
    public class SC_eDiscoveryMembers : ObservableCollection<AAD_User> { }

    /// <summary>
    /// A case-like record with closing details and its own member list.
    /// </summary>
    public class SC_DSR
    {
        public string name { get; set; }
        public string description { get; set; }
        public string caseType { get; set; }
        public string status { get; set; }
        public string closingStatus { get; set; }
        public string created { get; set; }
        public string lastModified { get; set; }
        public string closedBy { get; set; }
        public SC_DSRmembers members { get; set; }
    }
    public class SC_DSRs : ObservableCollection<SC_DSR> { }
    public class SC_DSRmembers : ObservableCollection<AAD_User> { }

    /// <summary>
    /// roles is a single string, while members is a collection of AAD_User.
    /// </summary>
    public class SC_Role
    {
        public string name { get; set; }
        public string description { get; set; }
        public string ID { get; set; }
        public string roles { get; set; }
        public SC_Rolemembers members { get; set; }
    }
    public class SC_Roles : ObservableCollection<SC_Role> { }
    public class SC_Rolemembers : ObservableCollection<AAD_User> { }

    /// <summary>
    /// One retention policy with its nested rules; hold, teams and enabled are strings.
    /// </summary>
    public class SC_RetentionPolicy
    {
        public string name { get; set; }
        public string comment { get; set; }
        public string type { get; set; }
        public string hold { get; set; }
        public string teams { get; set; }
        public string workload { get; set; }
        public string enabled { get; set; }
        public string mode { get; set; }
        public string created { get; set; }
        public string creator { get; set; }
        public SC_RetentionRules rules { get; set; }
    }

    /// <summary>
    /// duration and durationHint are both strings, and neither is derived from the other here.
    /// </summary>
    public class SC_RetentionRule
    {
        public string name { get; set; }
        public string comment { get; set; }
        public string query { get; set; }
        public string durationHint { get; set; }
        public string duration { get; set; }
        public string action { get; set; }
        public string mode { get; set; }
        public string type { get; set; }
        public string workload { get; set; }
    }
    public class SC_RetentionRules : ObservableCollection<SC_RetentionRule> { }
    public class SC_RetentionPolicies : ObservableCollection<SC_RetentionPolicy> { }

    /// <summary>
    /// enabled is a bool; all other fields, including duration, are strings.
    /// </summary>
    public class SC_AuditLogRetention
    {
        public string name { get; set; }
        public string description { get; set; }
        public string useerIDs { get; set; }
        public string duration { get; set; }
        public string type { get; set; }
        public bool enabled { get; set; }
        public string created { get; set; }   
        public string creator { get; set; }   
        public string operations { get; set; }   
        public string recordTypes { get; set; }   
    }
    public class SC_AuditLogsRetentions : ObservableCollection<SC_AuditLogRetention> { }

    /// <summary>
    /// One label with its action, reviewer and duration, all as text.
    /// </summary>
    public class SC_ComplianceTag
    {
        public string name { get; set; }
        public string comment { get; set; }
        public string type { get; set; }
        public string action { get; set; }
        public string reviewer { get; set; }
        public string workload { get; set; }
        public string duration { get; set; }
    }
    public class SC_ComplianceTags : ObservableCollection<SC_ComplianceTag> { }
    /// <summary>
    /// guid is kept as a string, and rules holds the policy's nested rules.
    /// </summary>
    public class SC_CCPolicy
    {
        public string name { get; set; }
        public string policyStatus { get; set; }
        public string workload { get; set; }
        public string enabled { get; set; }
        public string comment { get; set; }
        public string createdBy { get; set; }
        public string type { get; set; }
        public string guid {  get; set; }
        public SC_CCRules rules { get; set; }
    }
    public class SC_CCPolicies : ObservableCollection<SC_CCPolicy> { }

    /// <summary>
    /// disabled and ocr are strings rather than bools.
    /// </summary>
    public class SC_CCRule
    {
        public string name { get; set; }
        public string comment { get; set; }
        public string condition { get; set; }
        public string samplingRate { get; set; }
        public string contentSources { get; set; }
        public string ocr { get; set; }
        public string mode { get; set; }
        public string disabled { get; set; }
        public string contentMatchesDataModel { get; set; }
    }
    public class SC_CCRules : ObservableCollection<SC_CCRule> { }


    #region irm

    /// <summary>
    /// enabled is a bool here, while SC_DLP, SC_Audit and SC_CCPolicy keep enabled as a string.
    /// </summary>
    public class SC_IRMPolicy
    {
        public string name { get; set; }
        public string scenario { get; set; }
        public string workload { get; set; }
        public string type { get; set; }
        public string comment { get; set; }
        public string createdBy { get; set; }
        public string modification { get; set; }
        public string Id { get; set; }
        public bool enabled { get; set; }
    }

    public class SC_IRMPolicies : ObservableCollection<SC_IRMPolicy> { }
    #endregion irm

    /// <summary>
    /// userlist is one string and users is a separate AAD_User collection; nothing in this class
    /// keeps the two in step.
    /// </summary>
    public class SC_ComplianceBoundary
    {
        public string name { get; set; }
        public string description { get; set; }
        public string action { get; set; }
        public string userlist { get; set; }
        public SC_CBmembers users { get; set; }
        public string filters { get; set; }
        public string regiom { get; set; }
    }

    public class SC_CBmembers : ObservableCollection<AAD_User> { }

    public class SC_ComplianceBoundaries : ObservableCollection<SC_ComplianceBoundary> { }

    /// <summary>
    /// Every field, State and WhenChanged included, is a string.
    /// </summary>
    public class SC_IBPolicy
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public string AssignedSegment { get; set; }
        public string SegmentsAllowed { get; set; }
        public string SegmentsBlocked { get; set; }
        public string SegmentAllowedFilter { get; set; }
        public string BlockVisibility { get; set; }
        public string BlockCommunication { get; set; }
        public string State { get; set; }
        public string UserAdministrativeUnitMembershipMap { get; set; }
        public string PolicyRulesMetaData { get; set; }
        public string WhenChanged { get; set; }
    }

    public class SC_IBPolicies : ObservableCollection<SC_IBPolicy> { }

    public class SC_IBSegment
    {
        public string Name { get; set; }
        public string Comment { get; set; }
        public string UserGroupFilter { get; set; }
        public string Type { get; set; }
        public string UserAdministrativeUnitMembershipMap { get; set; }
        public string PolicyRulesMetaData { get; set; }
        public string WhenChanged { get; set; }
    }

    public class SC_IBSegments : ObservableCollection<SC_IBSegment> { }

    /// <summary>
    /// Bundles the policy and segment lists; both are null until assigned.
    /// </summary>
    public class SC_InfoBarrier
    {
        public SC_IBPolicies policies { get; set; }
        public SC_IBSegments segments { get; set; }
    }

    #region teams

    /// <summary>
    /// The counts here are ints, unlike the string counts in AAD_Info.
    /// </summary>
    public class Tms_Info
    {
        public string name { get; set; }
        public int userCount { get; set; }
        public int teamsCount { get; set; }
    }

    /// <summary>
    /// Boolean is System.Boolean, the same type as bool. The two message modes are strings, and
    /// userCount is an int.
    /// </summary>
    public class Tms_MsgRule
    {
        public string identity { get; set; }
        public string description { get; set; }
        public Boolean AllowUrlPreviews { get; set; }
        public Boolean AllowOwnerDeleteMessage { get; set; }
        public Boolean AllowUserEditMessage { get; set; }
        public Boolean AllowUserDeleteMessage { get; set; }
        public Boolean AllowUserChat { get; set; }
        public Boolean AllowRemoveUser { get; set; }
        public Boolean AllowUserTranslation { get; set; }
        public string ReadReceiptsEnabledType { get; set; }
        public string AudioMessageEnabledType { get; set; }
        public Boolean AllowUserDeleteChat { get; set; }
        public Boolean AllowGiphys { get; set; }
        public Boolean AllowMemes { get; set; }
        public Boolean AllowStickers { get; set; }
        public Boolean AllowFluidCollaborate { get; set; }
        public int userCount { get; set; }
    }
    public class Tms_MsgRules : ObservableCollection<Tms_MsgRule> { }

    /// <summary>
    /// The first twenty settings are bools; the rest, MeetingRecordingExpirationDays included, are
    /// strings.
    /// </summary>
    public class Tms_MeetingRule
    {
        public string identity { get; set; }
        public string description { get; set; }
        public Boolean AllowAnonymousUsersToDialOut { get; set; }
        public Boolean AllowAnonymousUsersToStartMeeting { get; set; }
        public Boolean AllowChannelMeetingScheduling { get; set; }
        public Boolean AllowCloudRecording { get; set; }
        public Boolean AllowCloudRecordingForCalls { get; set; }
        public Boolean AllowExternalParticipantGiveRequestControl { get; set; }
        public Boolean AllowIPVideo { get; set; }
        public Boolean AllowMeetNow { get; set; }
        public Boolean AllowOrganizersToOverrideLobbySettings { get; set; }
        public Boolean AllowOutlookAddIn { get; set; }
        public Boolean AllowParticipantGiveRequestControl { get; set; }
        public Boolean AllowPowerPointSharing { get; set; }
        public Boolean AllowPrivateMeetingScheduling { get; set; }
        public Boolean AllowPrivateMeetNow { get; set; }
        public Boolean AllowPSTNUsersToBypassLobby { get; set; }
        public Boolean AllowSharedNotes { get; set; }
        public Boolean AllowTranscription { get; set; }
        public Boolean AllowWhiteboard { get; set; }
        public Boolean AllowMeetingReactions { get; set; }
        public Boolean AllowMeetingRegistration { get; set; }
        public string AutoAdmittedUsers { get; set; }
        public string ScreenSharingMode { get; set; }
        public string AllowEngagementReport { get; set; }
        public string RecordingStorageMode { get; set; }
        public string VideoFiltersMode { get; set; }
        public string MeetingRecordingExpirationDays { get; set; }
        public string LiveCaptionsEnabledType { get; set; }
        public string MeetingChatEnabledType { get; set; }
        public string AllowNDIStreaming { get; set; }
        public string AllowBreakoutRooms { get; set; }
        public string AllowMeetingCoach { get; set; }
        public string ChannelRecordingDownload { get; set; }
        public string AllowTasksFromTranscript { get; set; }
        public string InfoShownInReportMode { get; set; }
        public string QnAEngagementMode { get; set; }
        public string AllowAvatarsInGallery { get; set; }
        public string AllowWatermarkForScreenSharing { get; set; }
        public string AllowWatermarkForCameraVideo { get; set; }
        public string IPAudioMode { get; set; }
        public string IPVideoMode { get; set; }
        public string ExplicitRecordingConsent { get; set; }
        public string AudibleRecordingNotification { get; set; }
        public string SpeakerAttributionMode { get; set; }
        public string CopyRestriction { get; set; }
        public string RoomPeopleNameUserOverride { get; set; }
        public string CopilotWithoutTranscript { get; set; }
        public string Copilot { get; set; }
        public string AutomaticallyStartCopilot { get; set; }
        public string VoiceIsolation { get; set; }
        public string EnrollUserOverride { get; set; }
        public string RoomAttributeUserOverride { get; set; }
        public int userCount { get; set; }
    }
    public class Tms_MeetingRules : ObservableCollection<Tms_MeetingRule> { }

    /// <summary>
    /// Two bools for scheduling and transcription, and two mode strings.
    /// </summary>
    public class Tms_EventRule
    {
        public string identity { get; set; }
        public string description { get; set; }
        public Boolean AllowBroadcastScheduling { get; set; }
        public Boolean AllowBroadcastTranscription { get; set; }
        public string BroadcastAttendeeVisibilityMode { get; set; }
        public string BroadcastRecordingMode { get; set; }
        public float userCount { get; set; }
    }
    public class Tms_EventRules : ObservableCollection<Tms_EventRule> { }

    /// <summary>
    /// Each catalog has an apps string and a matching Type string.
    /// </summary>
    public class Tms_AppPermission
    {
        public string identity { get; set; }
        public string description { get; set; }
        public string DefaultCatalogApps { get; set; }
        public string GlobalCatalogApps { get; set; }
        public string PrivateCatalogApps { get; set; }
        public string DefaultCatalogAppsType { get; set; }
        public string GlobalCatalogAppsType { get; set; }
        public string PrivateCatalogAppsType { get; set; }
        public int userCount { get; set; }
    }
    public class Tms_AppPermissions : ObservableCollection<Tms_AppPermission> { }

    /// <summary>
    /// enabled and warnUser are bools, while applications is one string.
    /// </summary>
    public class Tms_CompRecording
    {
        public string identity { get; set; }
        public string applications { get; set; }
        public Boolean enabled { get; set; }
        public Boolean warnUser { get; set; }
        public string description { get; set; }
    }
    public class Tms_CompRecordings : ObservableCollection<Tms_CompRecording> { }

    /// <summary>
    /// All fields, key and dataSource included, are strings.
    /// </summary>
    public class Tms_EventPolicy
    {
        public string identity { get; set; }
        public string allowWebinars { get; set; }
        public string eventAccessType { get; set; }
        public string allowTownHalls { get; set; }
        public string allowEmailEditing { get; set; }
        public string description { get; set; }
        public string dataSource { get; set; }
        public string key { get; set; }
    }
    public class Tms_EventPolicies : ObservableCollection<Tms_EventPolicy> { }

    /// <summary>
    /// Holds two enrolment settings as strings next to the policy identity.
    /// </summary>
    public class Tms_AIPolicy
    {
        public string identity { get; set; }
        public string enrollFace { get; set; }
        public string enrollVoice { get; set; }
    }
    public class Tms_AIPolicies : ObservableCollection<Tms_AIPolicy> { }

    /// <summary>
    /// Holds a single setting as a string next to the policy identity.
    /// </summary>
    public class Tms_WPPolicy
    {
        public string identity { get; set; }
        public string EnableWorkLocationDetection { get; set; }
    }
    public class Tms_WPPolicies : ObservableCollection<Tms_WPPolicy> { }

    #region viva
    public class Viva_Info
    {
        public string name { get; set; }
    }
    /// <summary>
    /// A collection of Records.UsersTeams.Viva_Role items.
    /// </summary>
    public class Viva_Roles : ObservableCollection<Records.UsersTeams.Viva_Role> { }
    #endregion viva

    #endregion teams

    #region audit

    /// <summary>
    /// Flat shape: one name with a Count and the Group it belongs to.
    /// </summary>
    public class AuditLog
    {
        public string name { get; set; }
        public int Count { get; set; }
        public string Group { get; set; }
    }
    public class AuditLogs : ObservableCollection<AuditLog> { }

    public class AuditOperation
    {
        public string Operation { get; set; }
        public int Count { get; set; }
        public string Details { get; set; }
    }
    public class AuditOperations : ObservableCollection<AuditOperation> { }


    /// <summary>
    /// Nested shape: one RecordType with its operations, each carrying its own Count and Details;
    /// AuditLogNew is the list of these records.
    /// </summary>
    public class AuditLogRecord
    {
        public string RecordType { get; set; }
        public AuditOperations Operations { get; set; }
    }
    public class AuditLogNew : ObservableCollection<AuditLogRecord> { }

    #endregion audit

    #region commerce
    /// <summary>
    /// One product with its setting, as three strings.
    /// </summary>
    public class SSP_Policy
    {
        public string product { get; set; }
        public string productID { get; set; }
        public string setting { get; set; }
    }
    public class SSP_Policies : ObservableCollection<SSP_Policy> { }
    #endregion commerce

    #region org settings
    /// <summary>
    /// Generic name/value row. Each Org_ list class below from Org_GraphDataConnect onward is a
    /// collection of it, so each of those settings areas is shown as rows rather than fixed
    /// properties.
    /// </summary>
    public class KeyValue
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class Org_Info
    {
        public string displayname { get; set; }
        public string notificationLanguage { get; set; }
        public string technicalContact { get; set; }
        public string globalPrivacyContact { get; set; }
        public string privacyStatementURL { get; set; }
    }

    /// <summary>
    /// Each service is a display name paired with a data location. The two isDataLocation flags are
    /// strings.
    /// </summary>
    public class Org_Location
    {
        public string exoDisplayName { get; set; }
        public string exoDataLocation { get; set; }
        public string spoDisplayName { get; set; }
        public string spoDataLocation { get; set; }
        public string teamsDisplayName { get; set; }
        public string teamsDataLocation { get; set; }
        public string EOPDisplayName { get; set; }
        public string EOPDataLocation { get; set; }
        public string VivaTopicDisplayName { get; set; }
        public string VivaTopicDataLocation { get; set; }
        public string VivaConnDisplayName { get; set; }
        public string VivaConnDataLocation { get; set; }
        public string OneDriveDisplayName { get; set; }
        public string OneDriveDataLocation { get; set; }
        public string isDataLocationPartial { get; set; }
        public string isDataLocationEmpty { get; set; }
    }

    /// <summary>
    /// The unit counts are ints; this class does not compute availableUnits from the other two.
    /// </summary>
    public class Org_License
    {
        public string name { get; set; }
        public string accountSkuId { get; set; }
        public int totalUnits { get; set; }
        public int consumedUnits { get; set; }
        public int availableUnits { get; set; }
    }
    public class Org_Licenses : ObservableCollection<Org_License> { }
    public class Org_GraphDataConnect : ObservableCollection<KeyValue> { }
    public class Org_Reports : ObservableCollection<KeyValue> { }
    public class Org_Analytics : ObservableCollection<KeyValue> { }
    public class Org_Bookings : ObservableCollection<KeyValue> { }
    public class Org_Forms : ObservableCollection<KeyValue> { }
    public class Org_Cortana : ObservableCollection<KeyValue> { }
    public class Org_ItemInsights : ObservableCollection<KeyValue> { }
    public class Org_MeetingInsights : ObservableCollection<KeyValue> { }
    public class Org_Lockbox : ObservableCollection<KeyValue> { }
    public class Org_Productivity : ObservableCollection<KeyValue> { }
    #endregion org settings
}
