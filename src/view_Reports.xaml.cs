/*
 * Lists stored reports from the SQLite database in a data grid and handles the commands around
 * them: starting a report run, opening or filtering a report's details, importing an exported
 * report file, and deleting reports. To start a run, newReport gathers the services linked to the
 * chosen template into the shared getReport field and passes that field to runReport on a worker
 * thread. showResult then writes the outcome row and puts a fresh list view into the main window.
 * An import checks a SHA-256 hex line against the encrypted payload line before it decrypts the
 * payload and inserts template, report and data rows. All database work goes through the shared
 * App.DBconn, which is opened whenever it is found closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Threading.Tasks;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.Identity.Client;
using Microsoft.Win32;
using System.Timers;
using Microsoft.Data.Sqlite;
using Office365Checker.Properties;


namespace Office365Checker
{
    public partial class view_Reports : UserControl
    {
        /// <summary>
        /// In-memory list behind the grid. getReports appends to it and deleteReport removes from
        /// it, so it must be cleared before a reload or rows would appear twice.
        /// </summary>
        ReportList reportList = new ReportList();
        /// <summary>
        /// Single Report that newReport fills and runReport and showResult then read. Every run in
        /// this view reuses this same object rather than a new one.
        /// </summary>
        Report getReport = new Report();
        /// <summary>
        /// German culture used to parse the RunDate text. showResult writes dates as text with this
        /// same culture, so the stored day.month.year form parses back correctly.
        /// </summary>
        System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("de-DE");

        /// <summary>
        /// Sets the localized headers by column index 0 to 4, so the XAML column order must match
        /// this order. It then builds the command buttons and loads the grid.
        /// </summary>
        public view_Reports()
        {
           
            InitializeComponent();
            dataGrid.Columns[0].Header = Properties.Language.str_dateTime;
            dataGrid.Columns[1].Header = Properties.Language.str_template;
            dataGrid.Columns[2].Header = Properties.Language.str_result;
            dataGrid.Columns[3].Header = Properties.Language.str_comment;
            dataGrid.Columns[4].Header = Properties.Language.str_comp;
            fillCommands();
 
            getReports();
        }

        /// <summary>
        /// Adds the command buttons in a fixed order: new, view, filter, import, delete. The loaded
        /// handler disables Children[0], so the new-report button must stay first.
        /// </summary>
        public void fillCommands() //Menübuttons befüllen    
        {
            cmdItem item1 = new cmdItem();
            item1.tb_command.Text = Properties.Language.btn_new;
            item1.image.Source = new BitmapImage(new Uri("/Images/plus.png", UriKind.Relative));
            item1.button1.Click += newReport;
            cmdContainer.Children.Add(item1);
            // A setting of "0" disables only the new-report command. The other commands stay
            // usable.
            if (App.Settings["PSinstalled"] == "0")
            {
                item1.button1.IsEnabled = false;
            }

            cmdItem item2 = new cmdItem();
            item2.tb_command.Text = Properties.Language.btn_view;
            item2.image.Source = new BitmapImage(new Uri("/Images/view.png", UriKind.Relative));
            item2.button1.Click += changeReport;
            cmdContainer.Children.Add(item2);

            cmdItem item6 = new cmdItem();
            item6.tb_command.Text = Properties.Language.str_filter;
            item6.image.Source = new BitmapImage(new Uri("/Images/viewfilter.png", UriKind.Relative));
            item6.button1.Click += filterReport;
            cmdContainer.Children.Add(item6);

            cmdItem item3 = new cmdItem();
            // The only button label here that is a literal and not a localized string.
            item3.tb_command.Text = "Import";
            item3.image.Source = new BitmapImage(new Uri("/Images/import.png", UriKind.Relative));
            item3.button1.Click += importReport;
            cmdContainer.Children.Add(item3);

            cmdItem item5 = new cmdItem();
            item5.tb_command.Text = Properties.Language.btn_delete;
            item5.image.Source = new BitmapImage(new Uri("/Images/delete.png", UriKind.Relative));
            item5.button1.Click += deleteReport;
            cmdContainer.Children.Add(item5);

        }

        /// <summary>
        /// Reads every report joined to its template name, fills reportList and binds the grid to
        /// it sorted by run date, newest first. The shown code only ever returns true.
        /// </summary>
        public bool getReports()//Reports auslesen und datagrid füllen
        {
                
            // The inner join hides any report whose TemplateId has no matching Templates row. The
            // SQL ORDER BY sorts the text column, and the real date order is set again in LINQ
            // below.
            SqliteCommand cmd = new SqliteCommand("SELECT Reports.*, Templates.Name FROM Reports INNER JOIN Templates ON Reports.TemplateId = Templates.Id ORDER BY RunDate desc", App.DBconn);

            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }

            SqliteDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                Report report = new Report();

                // Columns are read by ordinal position. Reports.* must supply GUID, TemplateId,
                // RunDate, Result, Comment, Export, Print and Baseline in that order, and the
                // template name lands at index 8. Each NULL becomes an empty string, zero or
                // false.
                report.GUID = !reader.IsDBNull(0) ? reader.GetString(0) : "";
                report.template = !reader.IsDBNull(1) ? reader.GetInt32(1) : 0;
                // A NULL run date becomes the current time, so such a report sorts to the top of
                // the grid.
                report.runDate = !reader.IsDBNull(2) ? DateTime.Parse(reader.GetString(2), cultureinfo) : DateTime.Now;
                report.result = !reader.IsDBNull(3) ? reader.GetString(3) : "";
                report.comment = !reader.IsDBNull(4) ? reader.GetString(4) : "";
                report.export = !reader.IsDBNull(5) ? reader.GetInt32(5) : 0;
                report.print = !reader.IsDBNull(6) ? reader.GetInt32(6) : 0;
                report.baseline = !reader.IsDBNull(7) ? reader.GetBoolean(7) : false;
                report.templateName = !reader.IsDBNull(8) ? reader.GetString(8) : "";

                reportList.Add(report);
              
            }

            // This LINQ query is deferred: the grid enumerates reportList each time it reads the
            // DataContext, and the sort by the parsed DateTime runs at that point.
            var sortedList = from x in reportList
                         orderby x.runDate descending
                         select x;
            // The reader is closed before the method returns, so later commands can use the shared
            // connection.
            reader.Close();
            dataGrid.DataContext = sortedList;


            return true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Without an enabled license, the new-report button (first child) is disabled and a
        /// message shows the expiry date in short date form.
        /// </summary>
        private void loaded(object sender, RoutedEventArgs e)
        {
            if (!App.license.enabled)
            {
                cmdContainer.Children[0].IsEnabled = false;
                MessageBox.Show(Properties.Language.str_lic1 + App.license.expiresOn.ToShortDateString() + Properties.Language.str_lic2,Properties.Language.str_lic3,MessageBoxButton.OK,MessageBoxImage.Hand);
            }


        }


    

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {



        }



        /// <summary>
        /// Holding the left Shift key while clicking opens the user-and-password dialog. A plain
        /// click opens the certificate dialog. Both paths fill getReport, run runReport on a
        /// background task and finish in showResult.
        /// </summary>
        private async void newReport(object sender, RoutedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                Window_newReport NewReport = new Window_newReport();
                // In MFA mode the password fields are hidden and the saved audit user is filled
                // in, because the password is not collected here.
                if (App.Settings["useMFA"] == "1")
                {
                    NewReport.txt_password.Visibility = Visibility.Hidden;
                    NewReport.txt_pw.Visibility = Visibility.Hidden;
                    NewReport.txt_pw_1.Visibility = Visibility.Hidden;
                    NewReport.txt_userName.Text = App.Settings["AuditUser"];
                    NewReport.Title = NewReport.Title + " (MFA)";
                    NewReport.Background = new SolidColorBrush(Colors.SkyBlue);

                }
                else //If a programm report file created by the programm exists then load special mode
                    if (File.Exists(@"c:\data\office365checker\office365checker.o3c"))
                {
                    NewReport.Title = Properties.Language.str_newReportLocked;
                    NewReport.Background = new SolidColorBrush(Colors.Crimson);
                    NewReport.lockedMode = true;
                    NewReport.txt_password.Visibility = Visibility.Hidden;
                    NewReport.txt_pw.Visibility = Visibility.Visible;
                    NewReport.txt_pw_1.Visibility = Visibility.Visible;

                }
                else
                {
                    NewReport.txt_userName.Text = App.Settings["AuditUser"];
                }
                NewReport.Owner = Application.Current.MainWindow;
                NewReport.ShowDialog();
                // Nothing happens if the dialog was cancelled. An empty user name, or a missing
                // password outside locked and MFA mode, shows the same warning text as both the
                // message and the caption.
                if (!NewReport.cancel)
                {
                    if (NewReport.txt_userName.Text.Length > 0)
                    {
                        if (NewReport.txt_pw_1.Text.Length > 0 || NewReport.lockedMode == true || App.Settings["useMFA"] == "1")
                        {
                            if (!NewReport.lockedMode)
                            {
                                // The user name is stored globally only outside locked mode. In
                                // plain mode, without MFA, the typed password is also converted
                                // into App.password through getPW.
                                App.userName = NewReport.txt_userName.Text;
                                if (App.Settings["useMFA"] == "0")
                                {
                                    getPW(NewReport.txt_pw_1.Text);
                                }

                            }

                            // Resets the shared running counter before the new run begins.
                            App.runningInfo.Elapsed = 0; //Reset Report Counter
                            // GetRandomFileName returns a random name such as eight characters, a
                            // dot and three characters. Dropping the extension leaves an
                            // eight-character report id.
                            getReport.GUID = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                            getReport.comment = NewReport.txt_ReportComment.Text.Length > 0 ? NewReport.txt_ReportComment.Text : "";

                            // A restricted run records its filter in the comment. For example,
                            // comment "Test", field "Department" and value "Sales" give "Test# "
                            // followed by the localized text and "Department = Sales".
                            if (App.isRestricted)
                            {
                                getReport.comment += "# " + Properties.Language.str_RestrictResults + " " + App.restrictionField + " = " + App.restrictionValue;

                            }

                            getReport.result = "running";
                            getReport.runDate = DateTime.Now;
                            getReport.template = NewReport.templateId;
                            // Takes the visible text of the selected ComboBoxItem. This needs a
                            // selected item that is a ComboBoxItem, or the cast gives null.
                            getReport.templateName = (((NewReport.drp_Template.SelectedItem as ComboBoxItem).Content)).ToString();
                            getReport.export = (NewReport.chk_Export.IsChecked == true) ? 1 : 0;
                            getReport.print = (NewReport.chk_Export.IsChecked == true) ? 1 : 0;


                            // Loads the services configured for the chosen template. Their key
                            // decides which collector in runReport handles them, and the subkey
                            // names the single check.
                            SqliteCommand getServices = new SqliteCommand("SELECT Services.[key], Services.subkey, Services.name, Services.GraphEnabled FROM   Template_config INNER JOIN Services ON Template_config.ServiceId = Services.Id WHERE (Template_config.TemplateId = @templateId)", App.DBconn);
                            getServices.Parameters.AddWithValue("@templateId", NewReport.templateId);

                            if (App.DBconn.State != ConnectionState.Open)
                            {
                                App.DBconn.Open();
                            }

                            SqliteDataReader rd = getServices.ExecuteReader();
                            while (rd.Read())
                            {
                                Service service = new Service();
                                service.key = rd.GetInt32(0);
                                service.subKey = rd.GetInt32(1);
                                service.name = rd.GetString(2);
                                service.graphEnabled = rd.GetInt32(3);

                                getReport.services.Add(service);
                            }
                            rd.Close();

                            // The service count sets the maximum of the progress bar shown while
                            // the run is busy.
                            App.runningInfo.serviceCount = getReport.services.Count(); 
                            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                            // Swaps the busy view into the main window and shows the background
                            // status text before the long run starts.
                            Office365Checker.view_busy view_Busy = new view_busy();
                            mainWindow.mainContainer.Content = view_Busy;
                            MainWindow.stb_Center.Text = Properties.Language.str_Backgroud;
                            mainWindow.StatusBar_Progress.Maximum = App.runningInfo.serviceCount;
                            mainWindow.StatusBar_Progress.Visibility = Visibility.Visible;

                            // runReport runs on a thread-pool thread so the window stays
                            // responsive. The await returns on the UI thread, which lets
                            // showResult update controls. The value is true when any collector
                            // failed.
                            bool theResult = await Task.Run(() => runReport(getReport));


              

                            showResult(theResult);
                           
                        }
                        else
                        {
                            MessageBox.Show(Properties.Language.str_missing1, Properties.Language.str_missing1, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                    }

                    else
                    {

                        MessageBox.Show(Properties.Language.str_missing1, Properties.Language.str_missing1, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                }
            }
            else //create NewReport with certificate login
            {


                // Certificate path. The tenant, client and secret settings are captured first and
                // written back after the run, so these stored settings end with the values they
                // had before.
                Window_newReportCerts NewReport1 = new Window_newReportCerts();
            
             string tID = App.Settings["TenantId"];
             string sID = App.Settings["ClientId"];
             string sSec = App.Settings["ClientSecret"];

                NewReport1.Owner = Application.Current.MainWindow;
                NewReport1.txt_userName.Text = App.Settings["AuditUser"];
                NewReport1.ShowDialog();
                if (!NewReport1.cancel)
                {
                    // Without a certificate, the dialog's user name is used and MFA is turned on
                    // for this run.
                    if (!App.useCertificate)
                    {
                        App.userName = NewReport1.txt_userName.Text;
                        App.Settings["useMFA"] = "1";
                    }

                    // Non-demo licenses must pass a tenant license check before anything runs. A
                    // failed check shows an error and returns before getReport is changed.
                    if (App.license.Type != "Demo")
                    {
                        bool tenantLicensed = await GraphHelper.checkLicense();

                        if (!tenantLicensed)
                        {
                            MessageBox.Show(Properties.Language.str_NotLicensedDomain, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                    }

                    App.runningInfo.Elapsed = 0; //Reset Report Counter
                    getReport.GUID = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
                    getReport.comment = NewReport1.txt_ReportComment.Text.Length > 0 ? NewReport1.txt_ReportComment.Text : "";

                    if (App.isRestricted)
                    {
                        getReport.comment += "# " + Properties.Language.str_RestrictResults + " " + App.restrictionField + " = " + App.restrictionValue;

                    }

                    getReport.result = "running";
                    getReport.runDate = DateTime.Now;
                    getReport.template = NewReport1.templateId;
                    // Unlike the Shift path, this path does not set export or print, so getReport
                    // keeps any values left from an earlier run.
                    getReport.templateName = (((NewReport1.drp_Template.SelectedItem as ComboBoxItem).Content)).ToString();

                    SqliteCommand getServices = new SqliteCommand("SELECT Services.[key], Services.subkey, Services.name, Services.GraphEnabled FROM   Template_config INNER JOIN Services ON Template_config.ServiceId = Services.Id WHERE (Template_config.TemplateId = @templateId)", App.DBconn);
                    getServices.Parameters.AddWithValue("@templateId", NewReport1.templateId);

                    if (App.DBconn.State != ConnectionState.Open)
                    {
                        App.DBconn.Open();

                    }

                    SqliteDataReader rd = getServices.ExecuteReader();
                        while (rd.Read())
                        {
                            Service service = new Service();
                            service.key = rd.GetInt32(0);
                            service.subKey = rd.GetInt32(1);
                            service.name = rd.GetString(2);
                            service.graphEnabled = rd.GetInt32(3);
                            getReport.services.Add(service);
                        }
                    rd.Close();

                    App.runningInfo.serviceCount = getReport.services.Count();

                    MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                    Office365Checker.view_busy view_Busy = new view_busy();
                    mainWindow.mainContainer.Content = view_Busy;
                    MainWindow.stb_Center.Text = Properties.Language.str_Backgroud;
                    mainWindow.StatusBar_Progress.Maximum = App.runningInfo.serviceCount;
                    mainWindow.StatusBar_Progress.Visibility = Visibility.Visible;

                    bool theResult = await Task.Run(() => runReport(getReport));


                    App.Settings["TenantId"] = tID;
                    App.Settings["ClientId"] = sID;
                    App.Settings["ClientSecret"] = sSec;

                    // After the run the cached bearer token is cleared and certificate use is
                    // switched off, so the next run authenticates again.
                    App.bearerToken = ""; //reset Bearertoken
                    App.useCertificate = false;


                    showResult(theResult);

                }

            }

            }

        /// <summary>
        /// Stores the finished run as a new Reports row and then reloads the list. The parameter is
        /// true when the run failed; in that case the result and comment are replaced by the
        /// localized failure texts before the insert.
        /// </summary>
        public void showResult(bool error)
        {
            // The run date stored is the moment of saving, not getReport.runDate. It is written as
            // de-DE text so the field in getReports can parse it back.
            System.Globalization.CultureInfo cultureinfo = new System.Globalization.CultureInfo("de-DE");

            string runDate = DateTime.Now.ToString(cultureinfo);

            try
            {
                if (!error)
                {
                    getReport.result = Properties.Language.str_success;
                    // Parameters keep the comment and other values as data and not SQL text. A
                    // null GUID, result or comment is stored as an empty string.
                    SqliteCommand cmd2 = new SqliteCommand("INSERT INTO Reports(GUID, TemplateId, RunDate, Result, Comment, Export,[Print]) VALUES(@guid, @templateId, @runDate, @result, @comment, @export, @print)", App.DBconn);
                    cmd2.Parameters.AddWithValue("@guid", getReport.GUID ?? "");
                    cmd2.Parameters.AddWithValue("@templateId", getReport.template);
                    cmd2.Parameters.AddWithValue("@runDate", runDate);
                    cmd2.Parameters.AddWithValue("@result", getReport.result ?? "");
                    cmd2.Parameters.AddWithValue("@comment", getReport.comment ?? "");
                    cmd2.Parameters.AddWithValue("@export", getReport.export);
                    cmd2.Parameters.AddWithValue("@print", getReport.print);
                    if (App.DBconn.State != ConnectionState.Open)
                    {
                        App.DBconn.Open();
                    }
                    cmd2.ExecuteNonQuery();
                }
                else
                {
                    getReport.result = Properties.Language.str_failed;
                    getReport.comment = Properties.Language.str_failedcomment;
                    SqliteCommand cmd2 = new SqliteCommand("INSERT INTO Reports(GUID, TemplateId, RunDate, Result, Comment, Export,[Print]) VALUES(@guid, @templateId, @runDate, @result, @comment, @export, @print)", App.DBconn);
                    cmd2.Parameters.AddWithValue("@guid", getReport.GUID ?? "");
                    cmd2.Parameters.AddWithValue("@templateId", getReport.template);
                    cmd2.Parameters.AddWithValue("@runDate", runDate);
                    cmd2.Parameters.AddWithValue("@result", getReport.result ?? "");
                    cmd2.Parameters.AddWithValue("@comment", getReport.comment ?? "");
                    cmd2.Parameters.AddWithValue("@export", getReport.export);
                    cmd2.Parameters.AddWithValue("@print", getReport.print);
                    if (App.DBconn.State != ConnectionState.Open)
                    {
                        App.DBconn.Open();
                    }
                    cmd2.ExecuteNonQuery();
                }

            }
            catch (Exception e)
            {
                // A failed insert is appended to the log file and shown to the user. The list is
                // still rebuilt afterwards.
                using (StreamWriter w = new StreamWriter(@"C:\Data\Office365Checker\log.txt", true))
                {
                    w.WriteLine(DateTime.Now.ToString() + ": (saveReport) " + e.Message + Environment.NewLine);
                    w.Close();
                }
                MessageBox.Show(e.Message, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);

            }


            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // A new view_Reports instance reloads all reports from the database in its
            // constructor, so the saved row appears. The progress bar and status text are cleared.
            Office365Checker.view_Reports view_Reports = new view_Reports();
            mainWindow.mainContainer.Content = view_Reports;
            mainWindow.StatusBar_Progress.Visibility = Visibility.Hidden;
            MainWindow.stb_Center.Text = "";

        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }


         
       /// <summary>
       /// Runs the report for getReport on the UI thread at Background priority. Its returned task
       /// and result are ignored, so nothing is saved from here.
       /// </summary>
       public void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
            () =>
                {
                    runReport(getReport);
                }

            ));
        }

        

    

        /// <summary>
        /// Copies the password one character at a time into a SecureString kept in App.password. An
        /// empty string gives an empty SecureString.
        /// </summary>
        public static void getPW(string loginPassword)//Read password
        {           
            SecureString readpassword = new SecureString();
            foreach (var c in loginPassword)
            {
                readpassword.AppendChar(c);

            }

            App.password = readpassword;
        }

        /// <summary>
        /// Opens the details view for the selected report by passing its GUID. With no selection,
        /// an information message is shown instead.
        /// </summary>
        private void changeReport(object sender, RoutedEventArgs e)
        {

            if (dataGrid.SelectedItem != null)
            {

                // The wait cursor is set on this control just before it is replaced in the main
                // window.
                Cursor = Cursors.Wait;

                view_ReportDetails newElement = new view_ReportDetails();
                MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                newElement.reportUID = (dataGrid.SelectedItem as Report).GUID;
                mainWindow.mainContainer.Content = newElement;

            }
            else
            {
                MessageBox.Show(Properties.Language.str_selection1, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }


        /// <summary>
        /// Same as changeReport, but the details view is told to filter its results.
        /// </summary>
        private void filterReport(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItem != null)
            {

                Cursor = Cursors.Wait;

                view_ReportDetails newElement = new view_ReportDetails();
                MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
                newElement.reportUID = (dataGrid.SelectedItem as Report).GUID;
                newElement.filterResults = true;

                mainWindow.mainContainer.Content = newElement;

            }
            else
            {
                MessageBox.Show(Properties.Language.str_selection1, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }



        /// <summary>
        /// Asks for confirmation, then deletes every selected report and its data rows, and rebinds
        /// the grid to what remains.
        /// </summary>
        private void deleteReport(object sender, RoutedEventArgs e)
        {

            if (dataGrid.SelectedItem != null)
            {
                MessageBoxResult resMess;

                // One selection shows that report's run date in the question. Several selections
                // show their count.
                if (dataGrid.SelectedItems.Count == 1)
                {
                    string runDate = (dataGrid.SelectedItem as Report).runDate.ToString();

                    resMess = MessageBox.Show(Properties.Language.str_delete1 + "\n" + runDate + "\n" + Properties.Language.str_delete2, Properties.Language.str_question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                }
                else
                {
                    resMess = MessageBox.Show(Properties.Language.str_delete3 + " " + dataGrid.SelectedItems.Count.ToString() + " " +Properties.Language.str_report +"\n" + Properties.Language.str_delete2, Properties.Language.str_question, MessageBoxButton.YesNo, MessageBoxImage.Question);
                }


                if (resMess == MessageBoxResult.Yes)
                {
                    // For each report the Data rows are deleted before the Reports row, so no data
                    // is left pointing at a removed report. Both commands use the connection
                    // opened just before.
                    foreach (Report delRep in dataGrid.SelectedItems)
                    {
                        string UID = delRep.GUID;
                        SqliteCommand cmd = new SqliteCommand("DELETE FROM Data Where reportUID=@uid", App.DBconn);
                        cmd.Parameters.AddWithValue("@uid", UID ?? "");
                        if (App.DBconn.State != ConnectionState.Open)
                        {
                            App.DBconn.Open();
                        }

                        cmd.ExecuteNonQuery();

                        SqliteCommand cmd1 = new SqliteCommand("DELETE FROM Reports WHERE GUID=@uid", App.DBconn);
                        cmd1.Parameters.AddWithValue("@uid", UID ?? "");
                        cmd1.ExecuteNonQuery();

                        // Removing from reportList keeps the in-memory list in step with the
                        // database without reloading it.
                        reportList.Remove(delRep);

                    }

                    // The sorted query is bound again so the grid reflects the removals.
                    var sortedList = from x in reportList
                                     orderby x.runDate descending
                                     select x;

                    dataGrid.DataContext = sortedList;
                    dataGrid.Refresh();
                }

            }
            else
            {
                MessageBox.Show(Properties.Language.str_select, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        /// <summary>
        /// Lets the user pick a .tra export file. The import itself runs in od_FileOk when the
        /// dialog confirms a file.
        /// </summary>
        private void importReport(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = "Exportpfad wählen",
                Filter = "Export |*.tra",
                FileName = "Export"

            };
            openFileDialog.FileOk += od_FileOk;
            openFileDialog.ShowDialog();



        }

        /// <summary>
        /// Imports one exported report. Line one of the file is a hex SHA-256 hash and line two is
        /// the encrypted payload. The payload is decrypted to JSON, checked against existing
        /// reports and this database's id, and then written as template, report and data rows.
        /// </summary>
        private void od_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {

            using (System.IO.StreamReader sr = new System.IO.StreamReader((sender as OpenFileDialog).FileName, false))
            {
                string hash = sr.ReadLine();
                string filestring = sr.ReadLine();

                using (var sha256Hash = SHA256.Create())
                {

                    // The hash is checked against the encrypted text before any decryption, so an
                    // altered payload is rejected with the bad-import message.
                    if (VerifyHash(sha256Hash, filestring, hash))
                    {

                        // Settings.Default.TempDir is passed as the second argument of the decrypt
                        // call.
                        string filecontent = Encrypt.DecryptString(filestring, Settings.Default.TempDir);

                        ExportReport inReport = JsonConvert.DeserializeObject<ExportReport>(filecontent);

                        // The comment is prefixed so imported reports can be told apart in the
                        // grid.
                        inReport.comment = "[IMPORT] " + inReport.comment;
                        string sqlCommand = "SELECT GUID FROM Reports WHERE GUID=@guid";
                        SqliteCommand cmd = new SqliteCommand(sqlCommand, App.DBconn);
                        cmd.Parameters.AddWithValue("@guid", inReport.GUID ?? "");

                        if (App.DBconn.State != ConnectionState.Open)
                        {
                            App.DBconn.Open();
                        }

                        SqliteDataReader reader = cmd.ExecuteReader();
                            reader.Read();
                            // A report with the same GUID already exists, so the import stops
                            // without changing anything.
                            if (reader.HasRows)
                            {
                            reader.Close();
                                MessageBox.Show(Properties.Language.str_ReportExists, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        reader.Close();

                        // An export whose DBID equals this database's own id came from here and is
                        // refused.
                        if (App.Settings["DBID"] == inReport.DBID)
                        {
                            MessageBox.Show(Properties.Language.str_noImport, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;

                        }

                        // An imported template is found again by the source database id plus the
                        // template id it had there, so repeat imports from one source share one
                        // template.
                        sqlCommand = "SELECT Id FROM Templates WHERE (ImportGUID=@dbid AND ImportID=@importId)"; //Überprüfen ob Template schon in der Reportdatenbank vorhanden ist.

                        cmd = new SqliteCommand(sqlCommand, App.DBconn);
                        cmd.Parameters.AddWithValue("@dbid", inReport.DBID ?? "");
                        cmd.Parameters.AddWithValue("@importId", inReport.template);
                        if (App.DBconn.State != ConnectionState.Open)
                        {
                            App.DBconn.Open();
                        }
                        reader = cmd.ExecuteReader();
                        int templateID;

                            reader.Read();
                            if (reader.HasRows) //Template ist vorhanden
                            {
                                templateID = reader.GetInt32(0);
                            }
                            else //Füge Template als Import Template ein
                            {
                                // No match, so a new active template named "[IMPORT] " plus the
                                // source name is inserted. Its new id is then read back as the
                                // largest Id.
                                reader.Close();
                                SqliteCommand cmd2 = new SqliteCommand("INSERT INTO Templates(Name, Description,Active,ImportGUID, ImportID) Values(@name, 'Import',1,@dbid,@importId)", App.DBconn); //Template erstellen
                                cmd2.Parameters.AddWithValue("@name", "[IMPORT] " + inReport.templateName);
                                cmd2.Parameters.AddWithValue("@dbid", inReport.DBID ?? "");
                                cmd2.Parameters.AddWithValue("@importId", inReport.template);
                                if (App.DBconn.State != ConnectionState.Open)
                                {
                                    App.DBconn.Open();
                                }
                                cmd2.ExecuteNonQuery();

                                sqlCommand = "SELECT MAX(Id) FROM Templates";
                                cmd = new SqliteCommand(sqlCommand, App.DBconn);
                                reader = cmd.ExecuteReader();
                                reader.Read();
                                templateID = reader.GetInt32(0);
                                reader.Close();

                            
                            // Grouping by key and subkey keeps one dataset per service. Each
                            // service id is looked up and linked to the new template once. For
                            // example, three datasets with pairs (200,1), (200,1) and (400,2) give
                            // two Template_config rows.
                            foreach (Dataset data in inReport.datasets.GroupBy(d => new { d.key, d.subkey }).Select(g => g.First()))
                                {
                                    sqlCommand = "SELECT ID FROM Services WHERE [key]=@key AND subkey=@subkey";
                                    cmd.CommandText = sqlCommand;
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@key", data.key);
                                    cmd.Parameters.AddWithValue("@subkey", data.subkey);
                                    reader = cmd.ExecuteReader();
                                    reader.Read();
                                    int serviceID = reader.GetInt32(0);
                                    reader.Close();
                                    sqlCommand = "INSERT INTO Template_config(TemplateID, ServiceId) VALUES(@templateId,@serviceId)";
                                    cmd.CommandText = sqlCommand;
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@templateId", templateID);
                                    cmd.Parameters.AddWithValue("@serviceId", serviceID);
                                    cmd.ExecuteNonQuery();
                                }
                        }
                            // Closes whichever reader is still open: in the found-template branch
                            // it was only read, not closed.
                            reader.Close();                   
                        // Imported reports are always stored with Export set to 1, and Print is
                        // not given a value.
                        sqlCommand = "INSERT INTO Reports(GUID, TemplateID,RunDate,Result,Comment,Export) VALUES(@guid,@templateId,@runDate,@result,@comment,1)";
                        cmd.CommandText = sqlCommand;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@guid", inReport.GUID ?? "");
                        cmd.Parameters.AddWithValue("@templateId", templateID);
                        // The concatenation with an empty string stores the imported run date as
                        // text.
                        cmd.Parameters.AddWithValue("@runDate", "" + inReport.runDate);
                        cmd.Parameters.AddWithValue("@result", inReport.result ?? "");
                        cmd.Parameters.AddWithValue("@comment", inReport.comment ?? "");
                        cmd.ExecuteNonQuery();

                        // Every dataset is stored under the imported GUID, including those dropped
                        // by the grouping above.
                        foreach (Dataset data in inReport.datasets)
                        {

                            sqlCommand = "INSERT INTO DATA(reportUID, [key], subkey,objectType,JSON) VALUES(@guid, @key,@subkey,@objectType, @json)";
                            cmd.CommandText = sqlCommand;
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@guid", inReport.GUID ?? "");
                            cmd.Parameters.AddWithValue("@key", data.key);
                            cmd.Parameters.AddWithValue("@subkey", data.subkey);
                            cmd.Parameters.AddWithValue("@objectType", data.objectType ?? "");
                            cmd.Parameters.AddWithValue("@json", data.json ?? "");
                            cmd.ExecuteNonQuery();
                        }

                        // The list is cleared before reloading, because getReports appends to it.
                        reportList.Clear();
                        getReports();



                    }
                    else //no valid import file
                    {
                        MessageBox.Show(Properties.Language.str_badImport, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                }

             
            }
        }

        /// <summary>
        /// Runs each collector whose service key appears in the report and returns a completed task
        /// holding true if any collector failed. Despite the Task return type, all the work happens
        /// synchronously on the calling thread.
        /// </summary>
        private Task<bool> runReport(Report report)
        {

            bool error = false;
            DateTime startTime = DateTime.Now;
            // One Services collection is shared by every group below. Each later collector
            // therefore also receives the services added by the groups handled before it.
            Services s = new Services();

            if (report.services.Where(a => a.key == 100).Count() > 0) //Azure settings
            {
                Azure getData = new Azure();


                AzureGraph graphData = new AzureGraph();

                foreach (Service service in report.services.Where(a => a.key == 100))
                {
                    s.Add(service);
                }

                    bool azureSucceed = false;

                // For keys 100 and 500 the Graph collector is used only when useGraph is exactly
                // "1". Its task is awaited by blocking on Result.
                if (App.Settings["useGraph"] == "1")
                {

                    azureSucceed = graphData.getInfo(report.GUID,s).Result;
                }
                else
                {
                    azureSucceed = getData.getInfo(report.GUID, s);

                }


                    if (!azureSucceed) { error = true; }

            }

            if (report.services.Where(a => a.key == 120).Count() > 0) //Security and Compliance settings
            {
                SecCompliance scompliance = new SecCompliance();
                foreach (Service service in report.services.Where(a => a.key == 120))
                {
                    s.Add(service);
                }

                if (!scompliance.getInfo(report.GUID, s)) { error = true; }

            }

            if (report.services.Where(a => a.key == 200).Count() > 0) //Exchange Settings
            {
                Exchange getData = new Exchange();
                foreach (Service service in report.services.Where(a => a.key == 200))
                {
                    s.Add(service);
                }

                if (!getData.getInfo(report.GUID, s).Result) { error = true; }
            }

            if (report.services.Where(a => a.key == 400).Count() > 0) //Teams Settings
            {
                Teams getData = new Teams();
                foreach (Service service in report.services.Where(a => a.key == 400))
                {
                    s.Add(service);
                }

                if (!getData.getInfo(report.GUID, s)) { error = true; }
            }

            if (report.services.Where(a => a.key == 90).Count() > 0) //Audit Settings
            {
                Auditing getData = new Auditing();
                foreach (Service service in report.services.Where(a => a.key == 90))
                {
                    s.Add(service);
                }

                if (!getData.getInfo(report.GUID, s)) { error = true; }
            }

            if (report.services.Where(a => a.key == 500).Count() > 0) //Viva Insights Settings
            {
                Viva getData = new Viva();
                VivaGraph graphData = new VivaGraph();
                foreach (Service service in report.services.Where(a => a.key == 500))
                {
                    s.Add(service);
                }

                bool vivaSucceed = false;

                if (App.Settings["useGraph"] == "1")
                {

                    vivaSucceed = graphData.getInfo(report.GUID,s).Result;
                }
                else
                {
                    vivaSucceed = getData.getInfo(report.GUID,s);

                }


             

                if (!vivaSucceed) { error = true; }
            }

            if (report.services.Where(a => a.key == 50).Count() > 0)//Organization settings
            {
                OrgSettings getData = new OrgSettings();
                foreach (Service service in report.services.Where(a => a.key == 50))
                {
                    s.Add(service);
                }

                if (!getData.getInfo(report.GUID, s)) { error = true; }
            }
            
            if (report.services.Where(a => a.key == 30).Count() > 0)//MS Commerce
            {
                 bool commerceSucceed = false;
                MSCommerce getData = new MSCommerce();
                foreach (Service service in report.services.Where(a => a.key == 30))
                {
                    s.Add(service);
                }

                // This group checks for "0" instead. Any useGraph value other than "0" or "1"
                // therefore sends commerce to Graph but Azure and Viva to the other collectors.
                if (App.Settings["useGraph"] == "0")
                {
                     commerceSucceed = getData.getInfo(report.GUID, s);
                }
                else
                {
                    MSCommerceGraph graphData = new MSCommerceGraph();
                     commerceSucceed = graphData.getInfo(report.GUID, s).Result;
                }

                if (!commerceSucceed) { error = true; }
            }

            // The run time in seconds and the success flag are appended to the log between
            // separator lines.
            string runTime = (DateTime.Now - startTime).TotalSeconds.ToString();
            using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {
                w.WriteLine("-------------------------------------------------------");
                w.WriteLine(DateTime.Now.ToString() + ": Report " + report.GUID.ToString() + " with template " + report.templateName + " took " + runTime + " seconds. Successfull: " + (!error).ToString() + Environment.NewLine);
                w.WriteLine("-------------------------------------------------------");
                w.Close();
            }

            return Task.FromResult(error);
        }

        /// <summary>
        /// A double-click on a row opens that row's details, like changeReport.
        /// </summary>
        private void RowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Cursor = Cursors.Wait;

            view_ReportDetails newElement = new view_ReportDetails();
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            newElement.reportUID = (dataGrid.SelectedItem as Report).GUID;
            mainWindow.mainContainer.Content = newElement;

        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and writes each byte as two lowercase hex digits. A
        /// 32-byte SHA-256 digest gives 64 characters, and a byte of 10 becomes "0a".
        /// </summary>
        static string GetHash(HashAlgorithm hashAlgorithm, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        /// <summary>
        /// Compares the computed hex with the expected text ignoring case, so an uppercase hash
        /// line in the file also matches.
        /// </summary>
        static bool VerifyHash(HashAlgorithm hashAlgorithm, string input, string hash)
        {
            // Hash the input.
            var hashOfInput = GetHash(hashAlgorithm, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            return comparer.Compare(hashOfInput, hash) == 0;
        }
    }

    
}
