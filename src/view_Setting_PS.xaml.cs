/*
 * Builds a settings page that shows which PowerShell modules are in the app's module folder and
 * can install missing ones. The constructor fills the navigation tiles, reloads the license, lists
 * module versions and then checks NuGet, reading and updating flags held in App.Settings and the
 * Settings database table. getStatusNew reads version subfolders on disk.
 * StpModules_SelectionChanged and Btn_installPS_Click call MainWindow install routines and then
 * redraw the list. The older getStatus asks PowerShell for available modules instead and is
 * reached only through _timer_Elapsed. NuGet is checked and installed through in-process
 * runspaces, or through an elevated external powershell.exe when it is missing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Microsoft.Data.Sqlite;
using System.Security.Principal;
using System.Windows.Media;
using System.Timers;
using System.Windows.Threading;
using System.Reflection;
using System.Security.Policy;
using System.Security.Permissions;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Management.Automation.Host;
using System.Management;
using System.Linq;
using System.Globalization;



namespace Office365Checker
{
    public partial class view_Setting_PS : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Runs the whole page setup on construction, so every navigation back to this view
        /// (ps_Click included) repeats the license check, the disk scan and, while PSinstalled is
        /// "0", a NuGet probe in a new runspace.
        /// </summary>
        public view_Setting_PS()
        {
            this.InitializeComponent();
            
            // txt_message and txt_Message are two distinct controls, since C# names are case
            // sensitive; the second one holds the search hint that getStatus clears once it
            // finishes.
            txt_message.Text = Properties.Language.str_psmessage;

            txt_Message.Text = Properties.Language.str_pssearch;
            fillCommands();
            checkLicense();

            // Must run before the PSupdate reset below, because getStatusNew reads PSupdate to
            // mark modules in coral as needing an update; after the reset the markers show only
            // this one time.
            getStatusNew();

            // A non-zero PSupdate is a pending-update code. It is cleared to "0" in both memory
            // and the database, while PSinstalled is set to "1" only in memory, so the NuGet probe
            // below is skipped for this visit.
            if (App.Settings["PSupdate"] != "0")
            {
                SqliteCommand sqlUpdate = new SqliteCommand("", App.DBconn);
                App.DBconn.Open();
                App.Settings["PSupdate"] = "0";
                sqlUpdate.CommandText = "Update Settings SET Value= '0' WHERE Type='PSupdate'";
                sqlUpdate.ExecuteNonQuery();
                App.Settings["PSinstalled"] = "1";
            }


            // Only probes NuGet while the install flag is "0"; once NuGet is found, the flag is
            // written to the database so later visits skip the runspace work and hide the install
            // button.
            if (App.Settings["PSinstalled"] == "0")
            {
                if (checkNuGet())
                {
                    SqliteCommand sqlUpdate = new SqliteCommand("", App.DBconn);
                    App.DBconn.Open();
                    App.Settings["PSinstalled"] = "1";
                    sqlUpdate.CommandText = "Update Settings SET Value= '1' WHERE Type='PSinstalled'";
                    sqlUpdate.ExecuteNonQuery();
                    btn_installModules.Visibility = Visibility.Collapsed;
                }
                else
                {
                    btn_installModules.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Adds six tiles in a fixed order. Each sets a display text, a Tag string, an icon from a
        /// relative image path and a Click handler. The three Tags Allgemein, Datenbank and Lizenz
        /// are literal and do not depend on the localized text.
        /// </summary>
        public void fillCommands()
        {
            cmdItem mb = new cmdItem();
            mb.tb_command.Text = Properties.Language.btn_general;
            mb.tb_command.Tag = "Allgemein";
            mb.image.Source = new BitmapImage(new Uri("images/settings.png", UriKind.Relative));
            // The general tile goes to button2_Click and the database tile to button1_Click, so
            // the handler numbers do not follow the tile order.
            mb.button1.Click += new RoutedEventHandler(button2_Click);
            cmdContainer.Children.Add(mb);

            cmdItem mb1 = new cmdItem();
            mb1.tb_command.Text = Properties.Language.btn_data;
            mb1.tb_command.Tag = "Datenbank";
            mb1.image.Source = new BitmapImage(new Uri("images/db.png", UriKind.Relative));
            mb1.button1.Click += new RoutedEventHandler(button1_Click);

            cmdContainer.Children.Add(mb1);

            cmdItem kategorieButton2 = new cmdItem();
            kategorieButton2.tb_command.Text = "PS";
            kategorieButton2.tb_command.Tag = "PowerShell";
            kategorieButton2.image.Source = new BitmapImage(new Uri("images/electricity.png", UriKind.Relative));
            kategorieButton2.button1.Click += new RoutedEventHandler(ps_Click);
            cmdContainer.Children.Add(kategorieButton2);

            cmdItem kategorieButton3 = new cmdItem();
            kategorieButton3.tb_command.Text = "Graph";
            kategorieButton3.tb_command.Tag = "Graph";
            kategorieButton3.image.Source = new BitmapImage(new Uri("images/graph.png", UriKind.Relative));
            kategorieButton3.button1.Click += new RoutedEventHandler(graph_Click);
            cmdContainer.Children.Add(kategorieButton3);

            cmdItem kategorieButton5 = new cmdItem();
            kategorieButton5.tb_command.Text = "Cert";
            kategorieButton5.tb_command.Tag = "Cert";
            kategorieButton5.image.Source = new BitmapImage(new Uri("images/cert1.png", UriKind.Relative));
            kategorieButton5.button1.Click += new RoutedEventHandler(cert_Click);
            cmdContainer.Children.Add(kategorieButton5);
            cmdItem kategorieButton4 = new cmdItem();
            kategorieButton4.tb_command.Text = Properties.Language.btn_license;
            kategorieButton4.tb_command.Tag = "Lizenz";
            kategorieButton4.image.Source = new BitmapImage(new Uri("images/lizenz.png", UriKind.Relative));
            kategorieButton4.button1.Click += new RoutedEventHandler(lic_Click);

            cmdContainer.Children.Add(kategorieButton4);


        }
        /// <summary>
        /// Puts a new instance of this same view into the main window. That reruns the constructor,
        /// which acts as a full refresh of module status and license.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_PS viewerPS = new view_Setting_PS();

            // The handlers here all assume the application's MainWindow is of type MainWindow; the
            // as-cast gives null otherwise, and the next line would then throw.
            var mainWindow = Application.Current.MainWindow as MainWindow;

            mainWindow.mainContainer.Content = viewerPS;
        }

        private void graph_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_Graph viewerGraph= new view_Setting_Graph();

            var mainWindow = Application.Current.MainWindow as MainWindow;

            mainWindow.mainContainer.Content = viewerGraph;
        }
        private void lic_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_Lic viewerLic = new view_Settings_Lic();

            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.mainContainer.Content = viewerLic;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_DB view = new view_Settings_DB();

            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.mainContainer.Content = view;
        }
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            view_Settings view = new view_Settings();

            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.mainContainer.Content = view;
        }
        private void cert_Click(object sender, RoutedEventArgs e)
        {
            view_SettingsCert view = new view_SettingsCert();

            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.mainContainer.Content = view;
        }

        /// <summary>
        /// Lists the modules PowerShell can see after adding the app's PS folder to PSModulePath,
        /// then builds five fixed rows from that list. Rows show "installiert" or "fehlt", and any
        /// missing module reveals the install button.
        /// </summary>
        private void getStatus()
        {
            string strSlots = "";

            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            PowerShell ps = PowerShell.Create();
            ps.Runspace = runspace;
            // The scripts share the runspace session, so $p set by the first script carries
            // through the next two; SetEnvironmentVariable without a target changes only the
            // process environment, which Get-Module -ListAvailable then searches.
            ps.Runspace.SessionStateProxy.SetVariable("p", "");
            ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            ps.AddScript("$p += '; C:\\Data\\Office365Checker\\PS\\'");
            ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            ps.AddScript("Get-Module -ListAvailable |Select-Object Name");

            Collection<PSObject> PSOutput = ps.Invoke();

            bool check = false;

            // Any error record counts as failure: a German error box is shown, the error stream is
            // appended to log.txt, and strSlots stays empty so every row below shows as missing.
            if (ps.Streams.Error.Count > 0)
            {
                runspace.Close();
                ps.Dispose();
                runspace.Dispose();

                MessageBox.Show("Die Liste der PowerShell Module konnte nicht geladen werden.", "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);

                using (StreamWriter outputFile = new StreamWriter(@"C:\Data\Office365Checker\log.txt", true))
                {

                    outputFile.WriteLine(DateTime.Now.ToString() + ": (PS Moduls) Konnte Liste der Module nicht laden\n" + ps.Streams.Error + Environment.NewLine);
                    outputFile.Close();

                }
            }
            else
            {
                runspace.Close();
                ps.Dispose();
                runspace.Dispose();
                // Joins module names with a trailing "#", e.g. AzureAD and MicrosoftTeams give
                // "AzureAD#MicrosoftTeams#". A module whose Name is null still adds a bare "#".
                foreach (var outputItem in PSOutput)
                {
                    strSlots += ((outputItem.Properties["Name"].Value != null) ? outputItem.Properties["Name"].Value.ToString() : "");

                    strSlots += "#";
                }

            }

            view_Settings_PSItem psitem = new view_Settings_PSItem();
            psitem.lbl_Modul.Text = "AzureAD";
            // The checks use substring search on the joined list, so any name containing the text
            // matches; "AzureADPreview" would also count as AzureAD here.
            if (strSlots.IndexOf("AzureAD") >= 0)
            {
                psitem.lbl_Status.Text = "installiert";
                psitem.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
            }
            else
            {
                psitem.lbl_Status.Text = "fehlt";
                psitem.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                check = true;
            }
            stpModules.Items.Add(psitem);

            view_Settings_PSItem psitem1 = new view_Settings_PSItem();
            psitem1.lbl_Modul.Text = "SharePoint";
            if (strSlots.IndexOf("SharePoint") >= 0)
            {
                psitem1.lbl_Status.Text = "installiert";
                psitem1.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
            }
            else
            {
                psitem1.lbl_Status.Text = "fehlt";
                psitem1.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                check = true;
            }
            stpModules.Items.Add(psitem1);

            view_Settings_PSItem psitem2 = new view_Settings_PSItem();
            psitem2.lbl_Modul.Text = "Microsoft Teams";
            if (strSlots.IndexOf("MicrosoftTeams") >= 0)
            {
                psitem2.lbl_Status.Text = "installiert";
                psitem2.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
            }
            else
            {
                psitem2.lbl_Status.Text = "fehlt";
                psitem2.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                check = true;
            }
            stpModules.Items.Add(psitem2);

            view_Settings_PSItem psitem3 = new view_Settings_PSItem();
            psitem3.lbl_Modul.Text = "Skype for Business";
            if (strSlots.IndexOf("SkypeOnlineConnector") >= 0)
            {
                psitem3.lbl_Status.Text = "installiert";
                psitem3.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
            }
            else
            {
                psitem3.lbl_Status.Text = "fehlt";
                psitem3.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                check = true;
            }
            stpModules.Items.Add(psitem3);

            view_Settings_PSItem psitem4 = new view_Settings_PSItem();
            psitem4.lbl_Modul.Text = "Exchange V2";
            // When ExchangeOnlineManagement is found, EXOV2 is set to "1" in memory and in the
            // database. The connection is opened only if it is not already open, and nothing is
            // written when the module is missing.
            if (strSlots.IndexOf("ExchangeOnlineManagement") >= 0)
            {
                psitem4.lbl_Status.Text = "installiert";
                psitem4.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                App.Settings["EXOV2"] = "1";
                SqliteCommand sqlUpdate = new SqliteCommand("Update Settings SET Value= '1' WHERE Type='EXOV2'", App.DBconn);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                sqlUpdate.ExecuteNonQuery();
            }
            else
            {
                psitem4.lbl_Status.Text = "fehlt";
                psitem4.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                check = true;
            }
            stpModules.Items.Add(psitem4);

            txt_Message.Text = "";
            if (check)
            {
                btn_installModules.Visibility = Visibility.Visible;
            }


        }

        /// <summary>
        /// Rebuilds the module list from the folder layout root\Module\Version. It first adds six
        /// rows as "missing" with fixed background colors, then upgrades a row to "Version: x" with
        /// an okay icon for each module folder that has at least one subfolder.
        /// </summary>
        private void getStatusNew()
        {
            // Clearing first lets this method be called again after an install without duplicating
            // rows; the rows are recreated, so earlier selection state is lost.
            stpModules.Items.Clear();
            // Throws if the folder does not exist, and that exception reaches the constructor or
            // the install handlers that call this method.
            string[] dirs = Directory.GetDirectories(@"c:\Data\Office365Checker\PS\");

            view_Settings_PSItem psitem = new view_Settings_PSItem();
            psitem.border1.Background = Brushes.LightGray;
            psitem.lbl_Modul.Text = "AzureAD";
            psitem.lbl_Status.Text = "missing";
            psitem.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitem);

            view_Settings_PSItem psitem1 = new view_Settings_PSItem();
            psitem1.border1.Background = Brushes.LightCyan;
            psitem1.lbl_Modul.Text = "AzureAD Preview";
            psitem1.lbl_Status.Text = "missing";
            psitem1.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitem1);


            view_Settings_PSItem psitem2 = new view_Settings_PSItem();
            psitem2.border1.Background = Brushes.LightGray;
            psitem2.lbl_Modul.Text = "ExchangeOnlineManagement";
            psitem2.lbl_Status.Text = "missing";
            psitem2.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitem2);

            view_Settings_PSItem psitem3 = new view_Settings_PSItem();
            psitem3.border1.Background = Brushes.LightGray;
            psitem3.lbl_Modul.Text = "MicrosoftTeams";
            psitem3.lbl_Status.Text = "missing";
            psitem3.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitem3);

            view_Settings_PSItem psitemMS = new view_Settings_PSItem();
            psitemMS.border1.Background = Brushes.Tan;
            psitemMS.lbl_Modul.Text = "MSCommerce";
            psitemMS.lbl_Status.Text = "missing";
            psitemMS.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitemMS);

            view_Settings_PSItem psitemOrg = new view_Settings_PSItem();
            psitemOrg.border1.Background = Brushes.Tan;
            psitemOrg.lbl_Modul.Text = "O365Essentials";
            psitemOrg.lbl_Status.Text = "missing";
            psitemOrg.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
            stpModules.Items.Add(psitemOrg);


            foreach (string dir in dirs)
            {
                string[] mods = Directory.GetDirectories(dir);
                // Module folders with no version subfolder are skipped and keep their "missing"
                // row.
                if (mods.Length > 0)
                {

                    // Version folders are sorted by their version number, so "10.0.0" comes after
                    // "9.0.0". The last entry is the one shown as the installed version.
                    Array.Sort(mods);
                    // OrderBy is stable, so names that do not parse as a Version all map to 0.0,
                    // sort first and keep the ordinal order from Array.Sort; a parseable folder
                    // therefore always wins the last slot over an unparseable one.
                    mods = mods.OrderBy(m => Version.TryParse(Path.GetFileName(m), out Version v) ? v : new Version()).ToArray();
                    string lastItem = mods.Last();
                    // Takes the text after the last backslash, e.g.
                    // "c:\Data\Office365Checker\PS\MicrosoftTeams\5.1.0" gives "5.1.0".
                    string version = lastItem.Substring(lastItem.LastIndexOf("\\") + 1, lastItem.Length - (lastItem.LastIndexOf("\\") + 1));

                    // Exact comparison, because a Contains test for AzureAD would also match the
                    // AzureADPreview folder. It works because dir comes from GetDirectories on the
                    // same lower-case "c:\" root, so the prefix text matches.
                    if (dir == @"c:\Data\Office365Checker\PS\AzureAD")
                    {
                        if (version.Length > 0)
                        {
                            psitem.lbl_Status.Text = "Version: " + version;
                            psitem.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            // PSupdate codes flag rows for update. AzureAD is flagged by 1, 5 or
                            // 7, ExchangeOnlineManagement by 2, 6 or 7, MicrosoftTeams by 3, 5 or
                            // 7, AzureAD Preview by 11, MSCommerce by 8 and O365Essentials by 9;
                            // so "7" marks three rows at once.
                            if (App.Settings["PSupdate"] == "1" || App.Settings["PSupdate"] == "5" || App.Settings["PSupdate"] == "7")
                            {
                                psitem.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitem.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }

                    if (dir == @"c:\Data\Office365Checker\PS\AzureADPreview")
                    {
                        if (version.Length > 0)
                        {
                            psitem1.lbl_Status.Text = "Version: " + version;
                            psitem1.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            if (App.Settings["PSupdate"] == "11")
                            {
                                psitem1.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitem1.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }

                    if (dir.Contains(@"ExchangeOnlineManagement"))
                    {
                        if (version.Length > 0)
                        {
                            psitem2.lbl_Status.Text = "Version: " + version;
                            psitem2.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            if (App.Settings["PSupdate"] == "2" || App.Settings["PSupdate"] == "6" || App.Settings["PSupdate"] == "7")
                            {
                                psitem2.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitem2.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }

                    if (dir.Contains("MicrosoftTeams"))
                    {
                        if (version.Length > 0)
                        {
                            psitem3.lbl_Status.Text = "Version: " + version;
                            psitem3.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            // Reads only the first character of the version as a number, e.g.
                            // "1.4.0" gives 1 < 2, so the row keeps its text but switches back to
                            // the cancel icon and shows the update-required text. A version
                            // starting with a non-digit makes Convert.ToInt32 throw.
                            if (Convert.ToInt32(version.Substring(0, 1)) < 2)
                            {
                                psitem3.image.Source = new BitmapImage(new Uri("/Images/cancel.png", UriKind.Relative));
                                psitem3.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                            }
                            // This check runs after the major-version test, so a PSupdate code can
                            // also add the coral background to a row the version test has already
                            // marked.
                            if (App.Settings["PSupdate"] == "3" || App.Settings["PSupdate"] == "5" || App.Settings["PSupdate"] == "7")
                            {
                                psitem3.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitem3.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }

                    if (dir.Contains("MSCommerce"))
                    {
                        if (version.Length > 0)
                        {
                            psitemMS.lbl_Status.Text = "Version: " + version;
                            psitemMS.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            if (App.Settings["PSupdate"] == "8")
                            {
                                psitemMS.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitemMS.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }

                    if (dir.Contains("O365Essentials"))
                    {
                        if (version.Length > 0)
                        {
                            psitemOrg.lbl_Status.Text = "Version: " + version;
                            psitemOrg.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
                            if (App.Settings["PSupdate"] == "9")
                            {
                                psitemOrg.lbl_Status.Text = Properties.Language.str_UpdateRequired;
                                psitemOrg.border1.Background = Brushes.LightCoral;
                            }
                        }
                    }


                }
            }

        }


        /// <summary>
        /// Selecting a row asks whether to install that module and, on OK, picks the MainWindow
        /// routine by the row's label text. The labels must therefore match the literals set in
        /// getStatusNew exactly, or nothing is installed.
        /// </summary>
        private void StpModules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Cancel leaves the row selected. Because getStatusNew is not called in that case,
                // selecting the same row again does not raise this event until another row is
                // chosen.
                if (MessageBox.Show(Properties.Language.str_QuestionInstall, (e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // Mouse.SetCursor sets the cursor only until the next mouse move, and the
                    // install calls run on the UI thread, so the wait cursor is best-effort.
                    Mouse.SetCursor(Cursors.Wait);
                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "ExchangeOnlineManagement")
                    {
                        MainWindow.installEXOV2();
                    }

                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "AzureAD")
                    {
                        MainWindow.copyADmodule();
                    }

                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "MicrosoftTeams")
                    {
                        MainWindow.copyTeamsModule();
                    }

                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "MSCommerce")
                    {
                        MainWindow.copyMSCommerceModul();
                    }

                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "O365Essentials")
                    {
                        MainWindow.copyOrgSettingsModul();
                    }

                    if ((e.AddedItems[0] as view_Settings_PSItem).lbl_Modul.Text == "AzureAD Preview")
                    {
                        MainWindow.copyAADPreviewModul();
                    }

                    Mouse.SetCursor(Cursors.Arrow);

                    // The list is rebuilt whether or not the install succeeded, so the new status
                    // comes only from what is now on disk.
                    getStatusNew();
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so getStatus is queued to the UI dispatcher
        /// at Background priority, because it creates and changes WPF controls.
        /// </summary>
        public void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            App.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                getStatus();
            }));
        }

        /// <summary>
        /// Installs in a fixed order. NuGet must be present first; then Exchange Online and the
        /// other modules are installed, and only if both report true is PSinstalled persisted as
        /// "1". A failed NuGet step shows an error and changes nothing else.
        /// </summary>
        private void Btn_installPS_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Properties.Language.str_QuestionInstall, "PowerShell", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                SqliteCommand sqlUpdate = new SqliteCommand("", App.DBconn);
                // Opens the shared connection before any install runs so the later UPDATE can
                // execute; the command text is set only on the success path.
                App.DBconn.Open();
                Mouse.SetCursor(Cursors.Wait);
                if (installNuget())
                {
                    bool rEXO2 = MainWindow.installEXOV2();
                    bool rAZREG = MainWindow.copyPSmodules();


                    if (rEXO2 && rAZREG != false)
                    {
                        MessageBox.Show(Properties.Language.str_PSinstall, Properties.Language.str_success, MessageBoxButton.OK, MessageBoxImage.Information);
                        App.Settings["PSinstalled"] = "1";
                        sqlUpdate.CommandText = "Update Settings SET Value= '1' WHERE Type='PSinstalled'";
                        sqlUpdate.ExecuteNonQuery();
                    }
                    else
                    {
                        MessageBox.Show(Properties.Language.str_PSinstallError, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);

                    }

                    getStatusNew();
                    Mouse.SetCursor(Cursors.Arrow);
                    // The install button is hidden whenever NuGet succeeded, even if a module
                    // install reported failure.
                    btn_installModules.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MessageBox.Show(Properties.Language.str_NuGet, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
        }

        /// <summary>
        /// Returns whether the NuGet package provider is present, installing it through an elevated
        /// script if needed. It first sets the CurrentUser execution policy to RemoteSigned, then
        /// lists providers, and rechecks after the script finishes.
        /// </summary>
        private bool installNuget()
        {
            bool exists = false;

            using Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();

            using PowerShell ps = PowerShell.Create();
            ps.Runspace = runspace;

            PSCommand psCommand = new PSCommand();
            psCommand.AddCommand("Set-ExecutionPolicy");
            psCommand.AddParameter("ExecutionPolicy", "RemoteSigned");
            psCommand.AddParameter("Scope", "CurrentUser");
            ps.Commands = psCommand;
            try
            {
                ps.Invoke();
                psCommand.Clear();
                psCommand.AddCommand("get-PackageProvider");
                ps.Commands = psCommand;
                Collection<PSObject> output = ps.Invoke();
                foreach (var outputItem in output)
                {
                    // Assumes every provider object has a non-null Name; a null would throw and
                    // land in the catch below.
                    if (outputItem.Properties["Name"].Value.ToString() == "NuGet")
                    {
                        exists = true;
                    }
                }
                if (!exists)
                {
                    // Starts a separate 32-bit Windows PowerShell with the runas verb, which
                    // triggers an elevation prompt, because the in-process runspace is not
                    // elevated. If the prompt is refused, Process.Start throws and the catch logs
                    // it and returns false.
                    ProcessStartInfo proc = new ProcessStartInfo();
                    proc.FileName = @"C:\Windows\SysWOW64\WindowsPowerShell\v1.0\powershell.exe";
                    proc.UseShellExecute = true;
                    proc.Verb = "runas";
                    proc.Arguments = "-ExecutionPolicy unrestricted";

                    proc.Arguments = @"C:\Data\Office365Checker\PS\installNuGet.ps1";
                    var id = Process.Start(proc).Id;

                    var isRunning = true;
                    // Polls by process id until GetProcessById throws, which happens once the
                    // process has exited. The loop has no delay, so it keeps a core busy while the
                    // script runs.
                    while (isRunning)
                    {
                        try
                        {
                            var processes = Process.GetProcessById(id);
                        }
                        catch (InvalidOperationException)
                        {
                            isRunning = false;
                        }
                        catch (ArgumentException)
                        {
                            isRunning = false;
                        }
                    }

                    psCommand.Clear();
                    psCommand.AddCommand("get-PackageProvider");
                    ps.Commands = psCommand;

                    // The check runs again in the same in-process runspace after the external
                    // script ends, and exists is reset so only this second listing decides the
                    // result.
                    Collection<PSObject> psOutput = ps.Invoke();
                    ps.Dispose();
                    runspace.Close();
                    runspace.Dispose();
                    exists = false;
                    foreach (var outputItem in psOutput)
                    {
                        if (outputItem.Properties["Name"].Value.ToString() == "NuGet")
                        {
                            exists = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                using (StreamWriter outputFile = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    outputFile.WriteLine("-------------------------------------------------------");
                    outputFile.WriteLine(DateTime.Now.ToString() + ": (NuGet Installation) NuGet could not be installed. " + ex.Message + Environment.NewLine);
                    outputFile.WriteLine("-------------------------------------------------------");
                    outputFile.Close();
                    MessageBox.Show(Properties.Language.str_NugetError, Properties.Language.str_NugetErrorHeader, MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }

            return exists;
        }

        /// <summary>
        /// Read-only check used by the constructor. It applies the same execution-policy step as
        /// installNuget, lists package providers and returns true only when one is named NuGet.
        /// Errors in the stream return false with a log entry, and exceptions return false with a
        /// log entry and a message box.
        /// </summary>
        private bool checkNuGet()
        {
            try
            {
                using Runspace runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();

                using PowerShell ps = PowerShell.Create();
                ps.Runspace = runspace;

                PSCommand psCommand = new PSCommand();
                psCommand.AddCommand("Set-ExecutionPolicy");
                psCommand.AddParameter("ExecutionPolicy", "RemoteSigned");
                psCommand.AddParameter("Scope", "CurrentUser");
                ps.Commands = psCommand;
                ps.Invoke();
                psCommand.Clear();
                psCommand.AddCommand("get-PackageProvider");
                ps.Commands = psCommand;

                Collection<PSObject> output = ps.Invoke();
                bool exists = false;

                // HadErrors covers non-terminating errors from either invocation on this
                // PowerShell object, so a failed Set-ExecutionPolicy also makes the check report
                // false.
                if (ps.HadErrors)
                {
                    exists = false;
                    using (StreamWriter outputFile = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        outputFile.WriteLine("-------------------------------------------------------");
                        outputFile.WriteLine(DateTime.Now.ToString() + ": (NuGet Check) NuGet could not be checked " + Environment.NewLine);
                        outputFile.WriteLine("-------------------------------------------------------");
                        outputFile.Close();
                    }
                   
                }
                else
                {
                    foreach (var outputItem in output)
                    {
                        if (outputItem.Properties["Name"].Value.ToString() == "NuGet")
                        {
                            exists = true;
                        }
                    }
                }

                return exists;


            }
            catch (Exception ex)
            {
                // Adds the inner exception message on a new line when one exists; otherwise a
                // fixed German note is appended, so the log line is never just the outer message.
                string msg = ex.Message + ((ex.InnerException != null) ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                using (StreamWriter outputFile = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    outputFile.WriteLine("-------------------------------------------------------");
                    outputFile.WriteLine(DateTime.Now.ToString() + ": NuGet " + App.debugKey + " " + msg + Environment.NewLine);
                    outputFile.WriteLine("-------------------------------------------------------");
                    outputFile.Close();
                }
                MessageBox.Show(Properties.Language.str_NugetError, Properties.Language.str_NugetErrorHeader, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Static and working only on App.license and App.Settings, so it can be called without a
        /// view instance. A license file sets the fields from its first line; without one a 30-day
        /// demo starts from installDate. Either way, enabled is finally set from the expiry date
        /// alone.
        /// </summary>
        public static void checkLicense()
        {

            if (File.Exists(@"c:\data\office365checker\office365checker.lic"))
            {
                CultureInfo provider = new CultureInfo("de-DE");
                string[] licLines = File.ReadAllLines(@"c:\data\office365checker\office365checker.lic");
                int noLines = licLines.Count();
                // Only the first line is used. An empty file makes licLines[0] throw, and noLines
                // is not used afterwards.
                string line1Crypt = licLines[0];
                string line1 = Encrypt.DecryptString(line1Crypt, Properties.Settings.Default.TempDir);
                // After decryption the line must hold at least four '#'-separated fields: product
                // name, type, expiry date and domain. Fewer fields throw when indexed, and a
                // different first field leaves App.license unchanged.
                string[] lic = line1.Split('#');
                if (lic[0] == "Office365Checker")
                {
                    App.license.Software = lic[0];
                    App.license.Type = lic[1];
                    // Parsed with the de-DE culture, so the date text is read in day.month.year
                    // order whatever the machine's culture is.
                    App.license.expiresOn = DateTime.Parse(lic[2], provider);
                    App.license.Domain = lic[3];
                    App.license.enabled = true;
                }
            }
            else
            {
                App.license.Software = "Office365Checker";
                App.license.Type = "Demo";
                try
                {
                    // installDate is converted with the current culture; an install date plus 30
                    // days sets the expiry. If the value is missing or cannot be parsed, expiry is
                    // set to yesterday so the demo counts as expired.
                    App.license.expiresOn = Convert.ToDateTime(App.Settings["installDate"]).AddDays(30);
                }
                catch
                {
                    App.license.expiresOn = DateTime.Now.AddDays(-1);
                }
                App.license.Domain = "";
            }

            // Runs for both branches and overrides the enabled = true set above, so a valid
            // license file with a past expiry still ends up disabled.
            if (App.license.expiresOn < DateTime.Now)
            {
                App.license.enabled = false;
            }
            else
            {
                App.license.enabled = true;
            }
        }

    }

}
