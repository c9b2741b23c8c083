/*
 * Shows one stored check report and offers five actions on it: close, save, Word output, export
 * and delete. When the control loads, getReport reads the Reports row and the Data rows for
 * reportUID from the shared App.DBconn SQLite connection. It parses each Data row's JSON by its
 * object type and appends one panel per row to stackContent. filterResults, set together with
 * reportUID before loading, makes several panel builders leave entries out. The buttons from
 * fillCommands act on the same reportUID: saveReport and deleteReport change the tables,
 * ExportReport and Fd_FileOk write an encrypted file headed by a hash line, and printReport reads
 * the panels already built and types them into Word.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using Newtonsoft.Json;
using Office365Checker.viewTemplates;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Office365Checker
{
    /// <summary>
    /// Interaktionslogik für view_ReportDetails.xaml
    /// </summary>
    public partial class view_ReportDetails : UserControl
    {
        /// <summary>
        /// GUID of the report on screen. Every query binds it as $guid, with null bound as an empty
        /// string, which matches no row and leaves the view empty. It has to be assigned before the
        /// control is loaded, because UserControl_Loaded runs getReport at that moment and reads it
        /// there.
        /// </summary>
        public string reportUID;
        /// <summary>
        /// When true, getReport shows the filter image and some builders leave entries out. Left
        /// out are roles whose first member has the given name "0", PIM roles without assignments,
        /// apps without an application permission, and system protection alerts. DLP rules also
        /// lose their AdvancedRule text. Builders not named here ignore the flag.
        /// </summary>
        public bool filterResults;
        /// <summary>
        /// Lives as long as the control. ExportReport fills it and Fd_FileOk serializes it later,
        /// once the user has confirmed a file name. Its dataset list is cleared on each export, but
        /// its header fields are only overwritten when the report row is found, so a second export
        /// without a matching row keeps the earlier header values.
        /// </summary>
        private ExportReport exportReport = new ExportReport();
        /// <summary>
        /// Only sets the localized captions and builds the command bar. Report data is not read
        /// here but in the Loaded handler, so reportUID and filterResults can still be assigned
        /// between construction and display.
        /// </summary>
        public view_ReportDetails()
        {
            InitializeComponent();
            this.textBlock1.Text = Properties.Language.str_created;
            this.textBlock2.Text = Properties.Language.str_result;
            this.textBlock6.Text = Properties.Language.str_comment;
            this.chk_baseline.Content = Properties.Language.str_baseline;
            fillCommands();
            // The control starts with the normal arrow cursor; printReport switches to the wait
            // cursor for the time Word needs and back afterwards.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Füllt die Buttonleiste
        /// </summary>
        public void fillCommands()
        {
            // Five cmdItem buttons are added to cmdContainer in this order: close, save, Word,
            // export and delete, and the order of the Add calls is the order of the children. Each
            // button gets a caption, an icon loaded from /Images by relative URI, and a Click
            // handler on its inner button1 that calls one of the methods of this control.
            cmdItem cmd = new cmdItem();
            cmd.tb_command.Text = Properties.Language.btn_close;
            cmd.image.Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative));
            cmd.button1.Click += new RoutedEventHandler(this.closeReport);
            this.cmdContainer.Children.Add(cmd);

            cmdItem cmd1 = new cmdItem();
            cmd1.tb_command.Text = Properties.Language.btn_save;
            cmd1.image.Source = new BitmapImage(new Uri("/Images/save.png", UriKind.Relative));
            cmd1.button1.Click += new RoutedEventHandler(this.saveReport);
            this.cmdContainer.Children.Add(cmd1);

            cmdItem cmd2 = new cmdItem();
            // The Word button's caption is a fixed string, while the other four captions come from
            // Properties.Language and follow the chosen language.
            cmd2.tb_command.Text = "Word";
            cmd2.image.Source = new BitmapImage(new Uri("/Images/word.png", UriKind.Relative));
            cmd2.button1.Click += new RoutedEventHandler(this.printReport);
            this.cmdContainer.Children.Add(cmd2);


            cmdItem cmd3 = new cmdItem();
            cmd3.tb_command.Text = Properties.Language.btn_export;
            cmd3.image.Source = new BitmapImage(new Uri("/Images/exportt.png", UriKind.Relative));
            // this.ExportReport here is the click handler method defined below. The field's type,
            // also named ExportReport, is a separate class that is only used for the exportReport
            // field.
            cmd3.button1.Click += new RoutedEventHandler(this.ExportReport);
            this.cmdContainer.Children.Add(cmd3);


            cmdItem cmd4 = new cmdItem();
            cmd4.tb_command.Text = Properties.Language.btn_delete;
            cmd4.image.Source = new BitmapImage(new Uri("/Images/delete.png", UriKind.Relative));
            cmd4.button1.Click += new RoutedEventHandler(this.deleteReport);
            this.cmdContainer.Children.Add(cmd4);


        }
        /// <summary>
        /// Collects the report header from Reports joined with Templates and all Data rows of
        /// reportUID into exportReport, then opens a save dialog. The file itself is written in
        /// Fd_FileOk, which the dialog raises only when the user confirms a name, so cancelling
        /// leaves exportReport filled but writes nothing.
        /// </summary>
        void ExportReport(Object sender, RoutedEventArgs e)
        {
            // The join takes the template name from the Templates row whose ID equals the report's
            // TemplateID. A report without such a template row yields no row at all, and the
            // header fields of exportReport are then left unchanged.
            string sqlCmd = "select a.GUID, a.TemplateId, a.RunDate, a.Result, a.Comment, b.Name  from Reports as a, Templates as b  Where (a.TemplateID=b.ID  AND a.GUID = $guid)";
            SqliteCommand cmd = new SqliteCommand(sqlCmd, App.DBconn);
            cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
            // The shared connection is opened only when it is not open yet and stays open
            // afterwards, so the next command finds it ready.
            if (App.DBconn.State != System.Data.ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            SqliteDataReader rd = cmd.ExecuteReader();
            // Only the first matching row is read. TemplateId, RunDate and template name are read
            // without a null check, so a NULL in any of them throws, while a NULL Result or
            // Comment becomes an empty string.
            if (rd.HasRows)
            {
                rd.Read();
                this.exportReport.GUID = this.reportUID;
                this.exportReport.template = rd.GetInt32(1);
                this.exportReport.runDate = rd.GetString(2);
                this.exportReport.result = rd.IsDBNull(3) ? "" : rd.GetString(3);
                this.exportReport.comment = rd.IsDBNull(4) ? "" : rd.GetString(4);
                this.exportReport.templateName = rd.GetString(5);
            }
            // DBID is copied from App.Settings into every export, also when no report row was
            // found.
            this.exportReport.DBID = App.Settings["DBID"];
            // Data rows come in key, then subkey order, the same order in which getReport shows
            // them. The key column is written in brackets because KEY is a keyword in SQLite.
            sqlCmd = "SELECT * FROM Data WHERE(reportUID = $guid) ORDER BY [key], subkey";
            cmd = new SqliteCommand(sqlCmd, App.DBconn);
            cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
            if (App.DBconn.State != System.Data.ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            rd = cmd.ExecuteReader();
            // Clearing first means the file carries only this report's datasets, even when the
            // same control exports several times.
            this.exportReport.datasets.Clear();
            if (rd.HasRows)
            {
                while (rd.Read())
                {
                    // Columns are read by position: 2 is the key, 3 the subkey, 4 the object type
                    // and 5 the JSON. The JSON is copied as stored, that is with the § and €
                    // characters that getReport turns back into quotes only for display.
                    Dataset dataset = new Dataset();
                    dataset.key = rd.GetInt32(2);
                    dataset.subkey = rd.GetInt32(3);
                    dataset.objectType = rd.GetString(4);
                    dataset.json = rd.GetString(5);
                    this.exportReport.datasets.Add(dataset);
                }
                
            }
            // The dialog offers the .tra filter and suggests the name Export. Fd_FileOk is
            // attached to this one dialog instance, so handlers do not pile up over several
            // exports; the ShowDialog result is not used because all the writing happens inside
            // the event.
            SaveFileDialog fd = new SaveFileDialog();
            fd.Title = "Exportpfad wählen";
            fd.Filter = "Export |*.tra";
            fd.FileName = "Export";
            fd.FileOk += Fd_FileOk;
            fd.ShowDialog();
        }

        /// <summary>
        /// Writes the export file. exportReport is serialized to JSON and passed to
        /// Encrypt.EncryptString together with the TempDir setting as second argument. The
        /// lowercase hex SHA-256 of the encrypted text is written in front of it, and an existing
        /// file of that name is overwritten, because the writer is opened with append set to false.
        /// </summary>
        private void Fd_FileOk(object sender, CancelEventArgs e)
        {
            string datalines;
            // The path comes from the dialog that raised the event. The cast works because only
            // the dialog created in ExportReport subscribes to this handler.
            using (StreamWriter file = new StreamWriter((sender as Microsoft.Win32.SaveFileDialog).FileName, false))
            {

                datalines = Encrypt.EncryptString(JsonConvert.SerializeObject(this.exportReport),Properties.Settings.Default.TempDir);
                string hashstring;
                using (SHA256 hash = SHA256.Create())
                {
                    // The hash covers the encrypted text as UTF-8 bytes, so a reader can check a
                    // file by hashing everything after the first line and comparing the result
                    // with that first line.
                    hashstring = GetHash(hash, datalines);
                }
                // File layout: the first line is the 64-character hash, followed by the encrypted
                // text; WriteLine ends the file with one more line break.
                string result = hashstring + Environment.NewLine + datalines;
                file.WriteLine(result);
            }
                // The message is shown only after the using block has disposed the writer, so the
                // file is complete and closed by the time the user sees it.
                MessageBox.Show("Exportdatei erstellt", "Export", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Returns the digest of the input's UTF-8 bytes as lowercase hexadecimal, two characters
        /// per byte, so SHA-256 with its 32 bytes gives 64 characters. The caller creates and
        /// disposes the algorithm object.
        /// </summary>
        private static string GetHash(HashAlgorithm hashAlgorithm, string input)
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
                // The x2 format pads each byte to two lowercase digits: 10 becomes 0a, 255 becomes
                // ff and 0 becomes 00, so the result is always exactly twice as long as the
                // digest.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        /// <summary>
        /// Schreibt den Bericht, wie er angezeigt wird, in ein Word-Dokument: title, date, result and
        /// comment, then each area's header and the texts of its entries. The document is saved into
        /// the docPath folder under the title shown above the report, and Word stays open with it.
        /// </summary>
        void printReport(Object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the whole Word run. The reset to the arrow below the
            // try/catch runs after a success and after a logged failure alike.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // newWordDocument has already typed the program title at 32 points, so the size is
                // set back to 12 before the report lines follow.
                Microsoft.Office.Interop.Word.Selection selection = newWordDocument();
                // The heading style is held in an object variable because Selection.set_Style
                // takes its argument by ref.
                Object styleHeading1 = Microsoft.Office.Interop.Word.WdBuiltinStyle.wdStyleHeading1;

                selection.Font.Size = 12;
                // The screen captions are reused as prefixes, so the Word lines appear in the same
                // language as the view: the run date line reads the str_created caption, a colon,
                // a space and the date text.
                selection.TypeText(this.textBlock1.Text + ": " + this.txt_runDate.Text + "\n");
                selection.TypeText(this.textBlock2.Text + ": " + this.txt_result.Text + "\n");
                selection.TypeText(this.textBlock6.Text + ": " + this.txt_comment.Text + "\n");
                selection.TypeParagraph();

                // Each child of stackContent is one area that getReport built, in display order.
                // In Word each area becomes a Heading 1 line with the area's title, then its
                // entries, then an empty paragraph before the next area.
                foreach (UIElement area in stackContent.Children)
                {
                    selection.set_Style(ref styleHeading1);
                    // The title is found by the element name lbl_Header in the area's logical
                    // tree. An area without such a Label gets an empty heading: the
                    // null-conditional access yields null, and adding an empty string turns that
                    // into "".
                    selection.TypeText((LogicalTreeHelper.FindLogicalNode(area, "lbl_Header") as Label)?.Content + "");
                    selection.TypeParagraph();
                    // Info areas show their values in Labels, which typeTexts does not collect, so
                    // their eight value labels are read directly and empty ones skipped. The
                    // country code label is not in this list, so it never reaches Word.
                    if (area is view_AADInfo info)
                    {
                        foreach (Label value in new[] { info.lbl_name, info.lbl_street, info.lbl_city, info.lbl_country, info.lbl_telephone, info.lbl_privacyContact, info.lbl_privacyURL, info.lbl_userCount })
                        {
                            if ((value.Content + "").Length > 0) selection.TypeText(value.Content + "\n");
                        }
                    }
                    else
                    {
                        // Every other area is searched for TextBoxes by typeTexts; Labels and
                        // grids in those areas are not typed.
                        typeTexts(selection, area);
                    }
                    selection.TypeParagraph();
                }
                // The document is named after the title shown in the main window, turned into a
                // file name with a timestamp by docFileName.
                saveWordDocument((Application.Current.MainWindow as MainWindow).areaTitle.Text);
            }
            catch (Exception ex)
            {
                // A Word that the user has closed is started again on the next click.
                App.WordApp = null;
                // Any failure in the Word automation is appended with a timestamp between two
                // separator lines to a log file at a fixed path; no message is shown to the user.
                using (StreamWriter sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (Word) " + ex.Message + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// A new document in the Word of App.WordApp, which is started when there is none, with the
        /// program's title typed in. Word is shown and stays open for the user.
        /// </summary>
        internal static Microsoft.Office.Interop.Word.Selection newWordDocument()
        {
            // One Word instance is kept in App.WordApp and reused for every printout. Each call
            // adds a new document to it, so several printouts appear as several documents in the
            // same Word.
            if (App.WordApp == null)
            {
                App.WordApp = new Microsoft.Office.Interop.Word.Application();
            }
            Microsoft.Office.Interop.Word.Application word = App.WordApp;
            object missing = System.Reflection.Missing.Value;
            // Missing.Value for all four optional arguments of Documents.Add leaves template and
            // options at Word's defaults.
            word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            word.Visible = true;
            // Typing goes through the application's Selection, which after Documents.Add lies in
            // the new active document. Callers keep typing through the returned Selection,
            // starting right after the title and the empty paragraph.
            Microsoft.Office.Interop.Word.Selection selection = word.Selection;
            selection.Font.Size = 32;
            selection.TypeText("Microsoft 365 Checker\n");
            selection.TypeParagraph();
            return selection;
        }

        /// <summary>
        /// Saves the document of newWordDocument into the docPath folder as .docx.
        /// </summary>
        internal static void saveWordDocument(string name)
        {
            Microsoft.Office.Interop.Word.Application word = App.WordApp;
            // Saves whatever document is active in App.WordApp, which is the one newWordDocument
            // added unless the user has switched documents in Word meanwhile. The path is the
            // docPath setting, a backslash, the docFileName result and .docx, and
            // wdFormatXMLDocument writes the .docx format. If the folder does not exist, SaveAs2
            // throws and printReport logs the error.
            word.ActiveDocument.SaveAs2(App.Settings["docPath"] + "\\" + docFileName(name) + ".docx", Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXMLDocument);
        }

        /// <summary>
        /// The file name is built from the name and the current time in the "G" format, with characters
        /// that are not allowed in file names or that read badly replaced. For example
        /// "31/12/2024 14:05:09" becomes "31-12-2024_14-05-09". Two exports within the same
        /// second produce the same name.
        /// </summary>
        internal static string docFileName(string name)
        {
            // Because "G" follows the current culture, the four replacements cover the separators
            // used by different cultures. A period in the name itself is replaced as well, so the
            // name "v1.2" starts the file name as "v1-2". Other characters, such as a backslash in
            // the name, stay unchanged.
            string file = name + "_" + DateTime.Now.ToString("G");
            file = file.Replace('.', '-');
            file = file.Replace(':', '-');
            file = file.Replace(' ', '_');
            file = file.Replace('/', '-');
            return file;
        }

        /// <summary>
        /// The texts of the entries of an area, in the order in which they are shown.
        /// </summary>
        private static void typeTexts(Microsoft.Office.Interop.Word.Selection selection, DependencyObject element)
        {
            // Walks the logical tree depth first: a TextBox is typed before its own children are
            // visited, and the children of one parent keep their order. Children that are not
            // DependencyObjects, such as plain strings, are neither typed nor descended into.
            // Visibility is not checked, so an empty TextBox is skipped but a hidden one with text
            // is still typed.
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is TextBox text && text.Text.Length > 0)
                {
                    selection.TypeText(text.Text + "\n");
                }
                if (child is DependencyObject dependencyObject)
                {
                    typeTexts(selection, dependencyObject);
                }
            }
        }
        /// <summary>
        /// Leaves the report by putting a new report list into the main window. Nothing is saved,
        /// so an edited comment or a changed baseline tick is dropped.
        /// </summary>
        void closeReport(Object sender, RoutedEventArgs e)
        {
            MainWindow win = Application.Current.MainWindow as MainWindow;
            view_Reports cu = new view_Reports();
            win.mainContainer.Content = cu;
        }
        void saveReport(Object sender, RoutedEventArgs e)
        {
            // One command object serves all the updates below. $guid is bound once here and stays
            // bound while CommandText changes.
            string query = "";
            SqliteCommand cmd = new SqliteCommand(query, App.DBconn);
            cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
            // The comment is written only when the box has text, so clearing the box and saving
            // leaves the stored comment as it was.
            if (txt_comment.Text.Length > 0)
            {
                query = "UPDATE Reports SET Comment=$comment WHERE GUID=$guid";
                cmd.CommandText = query;
                cmd.Parameters.AddWithValue("$comment", this.txt_comment.Text);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            // Baseline marking runs in two steps: every report is first reset to 0, then this one
            // is set to 1, so afterwards at most one report carries the flag. In the other order
            // the reset would wipe the new flag as well. An unticked box changes nothing, so an
            // existing baseline elsewhere stays.
            if (this.chk_baseline.IsChecked == true)
            {
                query = "UPDATE Reports SET Baseline=0";
                cmd.CommandText = query;
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                cmd.ExecuteNonQuery();

                query = "UPDATE Reports SET Baseline=1 WHERE GUID = $guid";
                cmd.CommandText = query;
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            // After the user is told, the view goes back to the report list, as closeReport does,
            // and the list is built fresh from the database.
            MessageBox.Show(Properties.Language.str_savechanges, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Information);
            MainWindow win = Application.Current.MainWindow as MainWindow;
            view_Reports cu = new view_Reports();
            win.mainContainer.Content = cu;
        }
        /// <summary>
        /// Asks for confirmation with the run date in the message. On Yes, the report's Data rows
        /// are deleted, then its Reports row, and the view returns to the list; on No, nothing
        /// changes.
        /// </summary>
        void deleteReport(Object sender, RoutedEventArgs e)
        {
            string date = this.txt_runDate.Text;
            MessageBoxResult result = MessageBox.Show(Properties.Language.str_delete1 + "\n" + date + "\n" + Properties.Language.str_delete2, Properties.Language.str_question, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The Data rows are removed before the Reports row they belong to, in two separate
                // statements on the same connection.
                string query = "DELETE FROM Data Where reportUID=$guid";
                SqliteCommand cmd = new SqliteCommand(query, App.DBconn);
                cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                cmd.ExecuteNonQuery();
                query = "DELETE FROM Reports WHERE GUID=$guid";
                cmd = new SqliteCommand(query, App.DBconn);
                cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
                // The second delete uses the connection that was opened for the first one.
                cmd.ExecuteNonQuery();
                MainWindow win = Application.Current.MainWindow as MainWindow;
                view_Reports cu = new view_Reports();
                win.mainContainer.Content = cu;
            }
        }
        /// <summary>
        /// Lädt den Report und stellt die gespeicherten Daten dar
        /// </summary>
        /// <returns>true</returns>
        public bool getReport()
        {
            // The filter icon is only ever switched on here, when filterResults is set; this
            // method never hides it again.
            if (this.filterResults) { this.filterImage.Visibility = Visibility.Visible; };

                // Reads the Reports row into the header fields, then each Data row in key and
                // subkey order, and turns its JSON into a panel appended to stackContent. The
                // method only appends, so a second call shows every area twice.
                string sqlCmd = "SELECT * FROM Reports WHERE(GUID = $guid)";
            SqliteCommand cmd = new SqliteCommand(sqlCmd, App.DBconn);
            cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
            if (App.DBconn.State != System.Data.ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            SqliteDataReader rd = cmd.ExecuteReader();
            // Reports columns are read by position from SELECT *: 2 is the run date, 3 the result,
            // 4 the comment and 7 the baseline flag. A NULL result or comment becomes empty text,
            // a NULL baseline an unticked box, and a NULL run date throws.
            if (rd.HasRows)
            {
                rd.Read();
                this.txt_runDate.Text = rd.GetString(2);
                this.txt_result.Text = rd.IsDBNull(3) ? "" : rd.GetString(3);
                this.txt_comment.Text = rd.IsDBNull(4) ? "" : rd.GetString(4);
                this.chk_baseline.IsChecked = rd.IsDBNull(7) ? false : rd.GetBoolean(7);
                
            }
            sqlCmd = "SELECT * FROM Data WHERE(reportUID = $guid) ORDER BY [key], subkey";
            cmd = new SqliteCommand(sqlCmd, App.DBconn);
            cmd.Parameters.AddWithValue("$guid", this.reportUID ?? "");
            if (App.DBconn.State != System.Data.ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            rd = cmd.ExecuteReader();
            if (rd.HasRows)
            {
                // Without Data rows no area is built. If the Reports row was missing too, the
                // header fields stay as the XAML left them.
                while (rd.Read())
                {
                    // Position 4 holds the object type that chooses the case below, position 5 the
                    // stored JSON.
                    string objectType = rd.GetString(4);
                    string json = rd.GetString(5);
                    // The stored JSON has § where a single quote belongs and € where a double
                    // quote belongs, and both are turned back before parsing. A § or € that is
                    // part of a real value is turned into a quote as well.
                    json = json.Replace('§', '\'');
                    json = json.Replace('€', '\"');
                    // Object types without a case here are skipped without any message. Areas
                    // appear in the order of the Data rows, so the key column decides the order of
                    // the page and of the Word output.
                    switch (objectType)
                    {
                        // The directory info uses the info panel with its default captions and
                        // sets only the values. The privacy contact and privacy URL values are not
                        // set here.
                        case "AAD_Info":
                            view_AADInfo viewAADInfo = new view_AADInfo();
                            AAD_Info aadInfo = JsonConvert.DeserializeObject<AAD_Info>(json);
                            viewAADInfo.lbl_name.Content = aadInfo.displayName;
                            viewAADInfo.lbl_street.Content = aadInfo.street;
                            viewAADInfo.lbl_city.Content = aadInfo.city;
                            viewAADInfo.lbl_country.Content = aadInfo.country;
                            viewAADInfo.lbl_countryCode.Content = aadInfo.countryLetterCode;
                            viewAADInfo.lbl_telephone.Content = aadInfo.telephoneNumber;
                            viewAADInfo.lbl_userCount.Content = aadInfo.userCount;
                            stackContent.Children.Add(viewAADInfo);
                            break;
                        case "AAD_Roles":
                            AAD_Roles aadRoles = JsonConvert.DeserializeObject<AAD_Roles>(json);
                            showAAD_Roles(aadRoles);
                            
                            break;
                        case "AAD_PIMRoles":
                            AAD_PIMRoles aadPIMRoles = JsonConvert.DeserializeObject<AAD_PIMRoles>(json);
                            showAAD_PIMRoles(aadPIMRoles);

                            break;
                        case "AAD_AdminUnit":
                            AAD_AdminUnits adminUnits = JsonConvert.DeserializeObject<AAD_AdminUnits>(json);
                            showAdminUnits(adminUnits);

                            break;
                        case "AAD_Apps":
                            AAD_Apps aad_role = JsonConvert.DeserializeObject<AAD_Apps>(json);
                            showAAD_Apps(aad_role);
                            break;
                        case "AAD_Lics":      
                            AAD_Licenses aad_licenses = JsonConvert.DeserializeObject<AAD_Licenses>(json);
                            showAAD_Lics(aad_licenses);
                            break;


                        // Exchange info reuses the same info panel with other captions: the street
                        // row shows the default region, the country row the SharePoint URL, and
                        // the last three rows show read tracking, lockbox and auditing. Telephone
                        // and city captions are hidden, and their value labels are not set.
                        case "Ex_Info":
                            view_AADInfo viewExInfo = new view_AADInfo();
                            Ex_Info exInfo = JsonConvert.DeserializeObject<Ex_Info>(json);
                            viewExInfo.img_Header.Source = new BitmapImage(new Uri("/Images/exchange.png", UriKind.Relative));
                            viewExInfo.lbl_Header.Content = "Exchange";
                            viewExInfo.Background = Brushes.Wheat;
                            viewExInfo.lbl_name.Content = exInfo.displayName;
                            viewExInfo.lbl_LabelStreet.Content = "Standard-Region";
                            viewExInfo.lbl_street.Content = exInfo.defaultRegion;
                            viewExInfo.lbl_LabelCountry.Content = "SharePoint URL";
                            viewExInfo.lbl_country.Content = exInfo.sharepointURL;
                            viewExInfo.lbl_LabelTelephone.Visibility = Visibility.Hidden;
                            viewExInfo.lbl_LabelCity.Visibility = Visibility.Hidden;
                            viewExInfo.lbl_LabelPrivacy.Content = "Read Tracking";
                            // The three booleans become the localized on and off texts; for
                            // example, lockbox true shows str_on.
                            viewExInfo.lbl_privacyContact.Content = exInfo.readTracking ? Properties.Language.str_on : Properties.Language.str_off;
                            viewExInfo.lbl_LabelURl.Content = "LockBox";
                            viewExInfo.lbl_privacyURL.Content = exInfo.lockbox ? Properties.Language.str_on : Properties.Language.str_off;
                            viewExInfo.lbl_LAbelUser.Content = "Auditig";
                            viewExInfo.lbl_userCount.Content = exInfo.audit ? Properties.Language.str_on : Properties.Language.str_off;
                            stackContent.Children.Add(viewExInfo);
                            break;
                        case "Ex_TrpRules":
                            Ex_TrpRules exTrpRules = JsonConvert.DeserializeObject<Ex_TrpRules>(json);
                            showEx_TrpRules(exTrpRules);
                            break;
                        case "Ex_Litigation":
                            Ex_Litigations exLitigations = JsonConvert.DeserializeObject<Ex_Litigations>(json);
                            showEx_Litigations(exLitigations);
                            break;
                        case "Ex_DLPs":
                            Ex_DLPs exDLPs = JsonConvert.DeserializeObject<Ex_DLPs>(json);
                            showEx_DLPs(exDLPs);
                            break;
                        case "Ex_Journal":
                            Ex_Journals exJournals = JsonConvert.DeserializeObject<Ex_Journals>(json);
                            showEx_Journals(exJournals);
                            break;
                        case "Ex_eDiscoveries":
                            Ex_eDiscoveries ex_eDiscoveries = JsonConvert.DeserializeObject<Ex_eDiscoveries>(json);
                            showEx_eDiscoveries(ex_eDiscoveries);
                            break;

                        // Security & Compliance info shows only the info text in the name row.
                        // Every other caption and value is set to an empty string, and two
                        // captions are hidden.
                        case "SC_Info":
                            view_AADInfo viewScInfo = new view_AADInfo();
                            SC_Info scInfo = JsonConvert.DeserializeObject<SC_Info>(json);
                            viewScInfo.img_Header.Source = new BitmapImage(new Uri("/Images/rz20.png", UriKind.Relative));
                            viewScInfo.lbl_Header.Content = "Security & Compliance";
                            viewScInfo.Background = Brushes.AntiqueWhite;
                            viewScInfo.lbl_name.Content = scInfo.info;
                            viewScInfo.lbl_LabelStreet.Content = "";
                            viewScInfo.lbl_street.Content = "";
                            viewScInfo.lbl_LabelCountry.Content = "";
                            viewScInfo.lbl_country.Content = "";
                            viewScInfo.lbl_LabelTelephone.Visibility = Visibility.Hidden;
                            viewScInfo.lbl_LabelCity.Visibility = Visibility.Hidden;
                            viewScInfo.lbl_LabelPrivacy.Content = "";
                            viewScInfo.lbl_privacyContact.Content = "";
                            viewScInfo.lbl_LabelURl.Content = "";
                            viewScInfo.lbl_privacyURL.Content = "";
                            viewScInfo.lbl_LAbelUser.Content = "";
                            viewScInfo.lbl_userCount.Content = "";
                            stackContent.Children.Add(viewScInfo);
                            break;
                        case "SC_DLPs":
                            SC_DLPs scDLPs = JsonConvert.DeserializeObject<SC_DLPs>(json);
                            showSC_DLPs(scDLPs);
                            break;
                        case "SC_Audits":
                            SC_Audits scAudits = JsonConvert.DeserializeObject<SC_Audits>(json);
                            showSC_Audit(scAudits);
                            break;

                        case "SC_ActivityAlerts":
                            SC_ActivityAlerts sc_ActivityAlerts = JsonConvert.DeserializeObject<SC_ActivityAlerts>(json);
                            showSC_ActivityAlerts(sc_ActivityAlerts);
                            break;
                        case "SC_ProtectionAlerts":
                            SC_ProtectionAlerts sc_ProtectionAlerts = JsonConvert.DeserializeObject<SC_ProtectionAlerts>(json);
                            showSC_ProtectionAlerts(sc_ProtectionAlerts);
                            break;

                        // Admin logging has no entries: the whole area is a header, with the
                        // enabled value appended to the text by string concatenation.
                        case "SC_Adminlogging":
                            SC_Adminlogging sc_Adminlogging = JsonConvert.DeserializeObject<SC_Adminlogging>(json);
                            Office365Checker.viewTemplates.view_Category viewSCAdminlogging = new viewTemplates.view_Category();
                            viewSCAdminlogging.Background = Brushes.AntiqueWhite;
                            viewSCAdminlogging.lbl_Header.Content = "Logging für Administrator-Aktivitäten: " + sc_Adminlogging.enabled;
                            viewSCAdminlogging.img_Header.Source = new BitmapImage(new Uri("/Images/rz12.png", UriKind.Relative));
                            stackContent.Children.Add(viewSCAdminlogging);
                            break;
                        case "SC_Searches":
                            SC_Searches scSearches = JsonConvert.DeserializeObject<SC_Searches>(json);
                            showSC_Searches(scSearches);
                            break;

                        case "SC_eDiscoveries":
                            SC_eDiscoveries sceDiscoveries = JsonConvert.DeserializeObject<SC_eDiscoveries>(json);
                            showSC_eDiscoveries(sceDiscoveries);
                            break;
                        // Advanced eDiscovery data has the same shape as standard eDiscovery and
                        // is parsed into the same type; only the builder differs, in its header
                        // text and icon.
                        case "SC_eDiscoveriesAdvanced":
                            SC_eDiscoveries sceDiscoveriesAdvanced = JsonConvert.DeserializeObject<SC_eDiscoveries>(json);
                            showSC_eDiscoveriesAdvanced(sceDiscoveriesAdvanced);
                            break;
                        case "SC_DSRs":
                            SC_DSRs scDSRs = JsonConvert.DeserializeObject<SC_DSRs>(json);
                            showSC_DSRs(scDSRs);
                            break;

                        case "SC_Roles":
                            SC_Roles scRoles = JsonConvert.DeserializeObject<SC_Roles>(json);
                            showSC_Roles(scRoles);
                            break;
                        case "SC_RetPol":
                            SC_RetentionPolicies scRetentionPol = JsonConvert.DeserializeObject<SC_RetentionPolicies>(json);
                            show_SCRetPols(scRetentionPol);
                            break;
                        case "SC_AuditLogRetention":
                            SC_AuditLogsRetentions scAuditRetention = JsonConvert.DeserializeObject<SC_AuditLogsRetentions>(json);
                            show_SCAuditLogRetention(scAuditRetention);
                            break;
                        case "SC_CCPolicies":
                            SC_CCPolicies scCCPolicies = JsonConvert.DeserializeObject<SC_CCPolicies>(json);
                            show_SCCCPolicies(scCCPolicies);
                            break;
                        case "SC_IRMPolicies":
                            SC_IRMPolicies scIRMPol = JsonConvert.DeserializeObject<SC_IRMPolicies>(json);
                            show_SCIRMPolicies(scIRMPol);
                            break;
                        case "SC_CompBoundaries":
                            SC_ComplianceBoundaries scComBoundaries = JsonConvert.DeserializeObject<SC_ComplianceBoundaries>(json);
                            show_ComplianceBoundaries(scComBoundaries);
                            break;
                        case "SC_IBPolicies":
                            SC_IBPolicies scIB = JsonConvert.DeserializeObject<SC_IBPolicies>(json);
                            show_InfoBarrier(scIB);
                            break;
                        case "SC_IBSegments":
                            SC_IBSegments scIBSegment = JsonConvert.DeserializeObject<SC_IBSegments>(json);
                            show_InfoBarrierSegments(scIBSegment);
                            break;

                        // The Teams cases start here; their builders use a WhiteSmoke background,
                        // as the Exchange ones use Wheat and most Security & Compliance ones
                        // AntiqueWhite.
                        case "Tms_Info":
                            Tms_Info tmsInfo = JsonConvert.DeserializeObject<Tms_Info>(json);
                            showTmsInfo(tmsInfo);
                            break;
                        case "Tms_MsgRules":
                            Tms_MsgRules tmsMsgRules = JsonConvert.DeserializeObject<Tms_MsgRules>(json);
                            showTmsMsgRules(tmsMsgRules);
                            break;
                        case "Tms_MeetingRules":
                            Tms_MeetingRules tmsMeetingRules = JsonConvert.DeserializeObject<Tms_MeetingRules>(json);
                            showTmsMeetingRules(tmsMeetingRules);
                            break;
                        case "Tms_EventsPolicies":
                            Tms_EventPolicies tmsEventPolicies = JsonConvert.DeserializeObject<Tms_EventPolicies>(json);
                            showTmsEventPolicies(tmsEventPolicies);
                            break;
                        case "Tms_EventRules":
                            Tms_EventRules tmsEventRules = JsonConvert.DeserializeObject<Tms_EventRules>(json);
                            showTmsEventRules(tmsEventRules);
                            break;
                        case "Tms_AIPolicies":
                            Tms_AIPolicies tmsAIPolicies = JsonConvert.DeserializeObject<Tms_AIPolicies>(json);
                            showTmsAIPolicies(tmsAIPolicies);
                            break;
                        case "Tms_WPPolicies":
                            Tms_WPPolicies tmsWPPolicies = JsonConvert.DeserializeObject<Tms_WPPolicies>(json);
                            showTmsWPPolicies(tmsWPPolicies);
                            break;
                        case "Tms_AppPermissions":
                            Tms_AppPermissions tmsAppPermissions = JsonConvert.DeserializeObject<Tms_AppPermissions>(json);
                            showTmsAppPermissions(tmsAppPermissions);
                            break;
                        case "Tms_CompRecordings":
                            Tms_CompRecordings tmsCompRecordings = JsonConvert.DeserializeObject<Tms_CompRecordings>(json);
                            showTmsCompRecordings(tmsCompRecordings);
                            break;
                        // Two audit log formats are handled: AuditLogs gives a count per name, and
                        // AuditLogsNew, below, gives the operations per record type.
                        case "AuditLogs":
                            AuditLogs auditLogs = JsonConvert.DeserializeObject<AuditLogs>(json);
                            showAuditLogs(auditLogs);
                            break;
                        case "Viva_Info":
                            Viva_Info vivaInfo = JsonConvert.DeserializeObject<Viva_Info>(json);
                            showVivaInfo(vivaInfo);
                            break;
                        case "Viva_InsightsRoles":
                            Viva_Roles vivaRoles = JsonConvert.DeserializeObject<Viva_Roles>(json);
                            showVivaRoles(vivaRoles);
                            break;

                        case "AuditLogsNew":
                            AuditLogNew auditLog = JsonConvert.DeserializeObject<AuditLogNew>(json);
                            showAuditLogsNew(auditLog);
                            break;
                        // Rows of type MSCommerce are parsed as SSP_Policies.
                        case "MSCommerce":
                            SSP_Policies sspPolicies = JsonConvert.DeserializeObject<SSP_Policies>(json);
                            showMSCommerce(sspPolicies);
                            break;     
                        // The Org_ cases each get a Honeydew area. Apart from info and location,
                        // each builder binds the whole parsed object to a single grid.
                        case "Org_Info":
                            Org_Info orgInfo = JsonConvert.DeserializeObject<Org_Info>(json);
                            showOrgInfo(orgInfo);
                            break;
                        case "Org_Location":
                            Org_Location orgLoc = JsonConvert.DeserializeObject<Org_Location>(json);
                            showOrgLocation(orgLoc);
                            break;
                        case "Org_Licenses":
                            Org_Licenses orgLic = JsonConvert.DeserializeObject<Org_Licenses>(json);
                            showOrgLicenses(orgLic);
                            break;
                        case "Org_GraphDataConnect":
                            Org_GraphDataConnect orgGraph = JsonConvert.DeserializeObject<Org_GraphDataConnect>(json);
                            showOrgGraph(orgGraph);
                            break;
                        case "Org_Lockbox":
                            Org_Lockbox lockbox = JsonConvert.DeserializeObject<Org_Lockbox>(json);
                            showOrgLockbox(lockbox);
                            break;
                        case "Org_Productivity":
                            Org_Productivity orgProductivity = JsonConvert.DeserializeObject<Org_Productivity>(json);
                            showOrgProductivity(orgProductivity);
                            break;
                        case "Org_Bookings":
                            Org_Bookings orgBooking = JsonConvert.DeserializeObject<Org_Bookings>(json);
                            showOrgBookings(orgBooking);
                            break;
                        case "Org_Forms":
                            Org_Forms orgForms = JsonConvert.DeserializeObject<Org_Forms>(json);
                            showOrgForms(orgForms);
                            break;
                        case "Org_Cortana":
                            Org_Cortana orgCortana = JsonConvert.DeserializeObject<Org_Cortana>(json);
                            showOrgCortana(orgCortana);
                            break;
                        case "Org_Analytics":
                            Org_Analytics orgAnalytics = JsonConvert.DeserializeObject<Org_Analytics>(json);
                            showOrgAnalytics(orgAnalytics);
                            break;
                        case "Org_ItemInsights":
                            Org_ItemInsights orgItemInsights = JsonConvert.DeserializeObject<Org_ItemInsights>(json);
                            showOrgItemInsights(orgItemInsights);
                            break;
                        case "Org_MeetingInsights":
                            Org_MeetingInsights orgMeetingInsights = JsonConvert.DeserializeObject<Org_MeetingInsights>(json);
                            showOrgMeetingInsights(orgMeetingInsights);
                            break;
                        case "Org_Reports":
                            Org_Reports orgReports = JsonConvert.DeserializeObject<Org_Reports>(json);
                            showOrgReports(orgReports);
                            break;
                    }

                }
            }
            // The result is true in every case, also when nothing matched. Failures show up as
            // exceptions instead, for instance a JSON text that does not parse into the expected
            // type.
            return true;
        }
        /// <summary>
        /// Start-Ereignis - Inhalt wird angezeigt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loading the control is what fills it, so reportUID and filterResults must be set
            // before it is shown. Loaded can fire again when the control re-enters the visual
            // tree, and each time all areas are appended once more.
            getReport();
        }
        /// <summary>
        /// Darstellung der AAD-Rollen
        /// </summary>
        /// <param name="roles"></param>
        private void showAAD_Roles(AAD_Roles roles)
        {
            // One view_AADRoles panel collects one view_Role per role, each showing the role's
            // name, its description and a grid of its members.
            view_AADRoles viewRoles = new view_AADRoles();
            foreach (var item in roles)
            {
                bool addRecord = true;
                if (this.filterResults)
                {
                    // With the filter on, a role is left out when its first member has the given
                    // name "0". A role with no members list, or an empty one, gives null here and
                    // stays in the view.
                    if (item.members?.FirstOrDefault()?.givenName == "0")
                    {
                        addRecord = false;
                    }
                }
                if (addRecord)
                {
                    view_Role viewRole = new view_Role();
                    viewRole.txt_Name.Text = item.displayName;
                    viewRole.txt_Description.Text = item.description;
                    // Without a members list the grid is collapsed; an empty list keeps an empty
                    // grid visible.
                    if (item.members != null)
                    {
                        viewRole.grd_Member.ItemsSource = item.members;
                    }
                    else { viewRole.grd_Member.Visibility = Visibility.Collapsed; }
                    viewRoles.stackRoles.Children.Add(viewRole);
                }
            }
            stackContent.Children.Add(viewRoles);
        }
        private void showAAD_PIMRoles(AAD_PIMRoles pimRoles)
        {
            // The outer panel holds all PIM roles. Each role becomes a nested panel, and OrderBy
            // sorts the roles by display name, so their order does not depend on the stored order.
            Office365Checker.viewTemplates.view_AADRoles viewAADPIMRole = new viewTemplates.view_AADRoles();
            viewAADPIMRole.lbl_Header.Content = "Privileged Identity Management";
            foreach (var item in pimRoles.OrderBy(pimRole => pimRole.displayName))
            {
                Office365Checker.viewTemplates.view_AADRoles viewAADRole = new viewTemplates.view_AADRoles();
                viewAADRole.lbl_Header.Content = item.displayName;
                viewAADRole.lbl_Header.FontSize = 16;
                viewAADRole.lbl_Header.Foreground = Brushes.DodgerBlue;
                viewAADRole.img_Header.Source = new BitmapImage(new Uri("/Images/pim.png", UriKind.Relative));
                if (item.assignments != null)
                {
                    // Each assignment adds two boxes to its role: one listing its state, member
                    // type, start and end as name/value rows, and one with its member grid. A role
                    // with three assignments therefore shows six boxes.
                    foreach (var role in item.assignments)
                    {
                        Office365Checker.viewTemplates.view_AppPermissions viewAppPermissions = new viewTemplates.view_AppPermissions();
                        viewAppPermissions.lbl_Header.Content = Properties.Language.str_Properties;
                        viewAppPermissions.lbl_Header.FontSize = 14;
                        viewAppPermissions.lbl_Header.Foreground = Brushes.CadetBlue;
                        viewAppPermissions.img_Header.Source = new BitmapImage(new Uri("/Images/keins.png", UriKind.Relative));
                        viewAppPermissions.img_Header.Visibility = Visibility.Visible;
                        Office365Checker.viewTemplates.view_Role viewRol = new viewTemplates.view_Role();
                        viewRol.txt_Name.Visibility = Visibility.Collapsed;
                        viewRol.txt_Description.Visibility = Visibility.Collapsed;
                        viewRol.lbl_Description.Visibility = Visibility.Collapsed;
                        GridContent2 gridMemberContent2 = new GridContent2();
                        GridRowContent2 gridMember2 = new GridRowContent2();
                        gridMember2.Name = "AssignmentState";
                        gridMember2.Wert = role.assignmentState;
                        gridMemberContent2.Add(gridMember2);
                        GridRowContent2 gridMember3 = new GridRowContent2();
                        gridMember3.Name = "MemberType";
                        gridMember3.Wert = role.memberType;
                        gridMemberContent2.Add(gridMember3);
                        GridRowContent2 gridMember4 = new GridRowContent2();
                        gridMember4.Name = "StartDate";
                        gridMember4.Wert = role.startDateTime;
                        gridMemberContent2.Add(gridMember4);
                        GridRowContent2 gridMember5 = new GridRowContent2();
                        gridMember5.Name = "EndDate";
                        gridMember5.Wert = role.endDateTime;
                        gridMemberContent2.Add(gridMember5);
                        viewRol.grd_Member.ItemsSource = gridMemberContent2;

                        // The first two rows of the role template's grid get zero height, and name
                        // and description were collapsed above, so only the name/value grid is
                        // left.
                        viewRol.RoleGrid.RowDefinitions[0].MaxHeight = 0;
                        viewRol.RoleGrid.RowDefinitions[1].MaxHeight = 0;

                        viewAppPermissions.stackRoles.Children.Add(viewRol);
                        viewAADRole.stackRoles.Children.Add(viewAppPermissions);
                        Office365Checker.viewTemplates.view_AppPermissions viewAppPermissions1 = new viewTemplates.view_AppPermissions();
                        viewAppPermissions1.lbl_Header.Content = "Member";
                        viewAppPermissions1.lbl_Header.FontSize = 14;
                        viewAppPermissions1.lbl_Header.Foreground = Brushes.CadetBlue;
                        viewAppPermissions1.img_Header.Visibility = Visibility.Collapsed;
                        Office365Checker.viewTemplates.view_Role viewRol1 = new viewTemplates.view_Role();
                        viewRol1.RoleGrid.RowDefinitions[0].MaxHeight = 0;
                        viewRol1.RoleGrid.RowDefinitions[1].MaxHeight = 0;
                        if (role.members != null)
                        {
                            viewRol1.grd_Member.ItemsSource = role.members;
                        }
                        else { viewRol1.grd_Member.Visibility = Visibility.Collapsed; }

                        viewAppPermissions1.stackRoles.Children.Add(viewRol1);
                        viewAADRole.stackRoles.Children.Add(viewAppPermissions1);
                    }
                    
                }
                // A role is added only when it has an assignments list. With the filter off, a
                // role with an empty list is still added, as a bare header. With the filter on, a
                // role needs at least one assignment. The | operator evaluates both sides, which
                // here only costs the Count call.
                if (item.assignments != null)
                {
                    if ((item.assignments.Count() > 0) | !this.filterResults)
                    {
                        viewAADPIMRole.stackRoles.Children.Add(viewAADRole);
                    }
                }
                
            }

            stackContent.Children.Add(viewAADPIMRole);
        }

        /// <summary>
        /// Darstellung der Adminunits
        /// </summary>
        /// <param name="units"></param>
        private void showAdminUnits(AAD_AdminUnits units)
        {
            // Each administrative unit gets a nested panel: first a properties box with five
            // name/value rows, then one box per entry of the unit's list, headed by the entry's
            // name and showing its roles grid.
            Office365Checker.viewTemplates.view_AADRoles viewAADRoles = new viewTemplates.view_AADRoles();
            viewAADRoles.lbl_Header.Content = Properties.Language.str_AdminUnits;
            foreach (var item in units)
            {
                Office365Checker.viewTemplates.view_AADRoles viewAADRole = new viewTemplates.view_AADRoles();
                viewAADRole.lbl_Header.Content = item.displayName;
                viewAADRole.lbl_Header.FontSize = 16;
                viewAADRole.lbl_Header.Foreground = Brushes.DodgerBlue;
                viewAADRole.img_Header.Source = new BitmapImage(new Uri("/Images/adminUnit.png", UriKind.Relative));

                Office365Checker.viewTemplates.view_AppPermissions viewAppPermissions = new viewTemplates.view_AppPermissions();
                viewAppPermissions.lbl_Header.Content = Properties.Language.str_Properties;
                viewAppPermissions.lbl_Header.FontSize = 14;
                viewAppPermissions.lbl_Header.Foreground = Brushes.CadetBlue;
                viewAppPermissions.img_Header.Visibility = Visibility.Collapsed;
                Office365Checker.viewTemplates.view_Role viewRol = new viewTemplates.view_Role();
                viewRol.txt_Name.Visibility = Visibility.Collapsed;
                viewRol.txt_Description.Visibility = Visibility.Collapsed;
                viewRol.lbl_Description.Visibility = Visibility.Collapsed;
                GridContent2 gridMemberContent2 = new GridContent2();
                GridRowContent2 gridMember2 = new GridRowContent2();
                gridMember2.Name = "Description";
                gridMember2.Wert = item.description;
                gridMemberContent2.Add(gridMember2);
                GridRowContent2 gridMember3 = new GridRowContent2();
                gridMember3.Name = "MembershipRule";
                gridMember3.Wert = item.membershipRule;
                gridMemberContent2.Add(gridMember3);
                GridRowContent2 gridMember4 = new GridRowContent2();
                gridMember4.Name = "IsMemberManagementRistricted";
                gridMember4.Wert = item.isMembershipRestricted;
                gridMemberContent2.Add(gridMember4);
                GridRowContent2 gridMember5 = new GridRowContent2();
                gridMember5.Name = "MembershipType";
                gridMember5.Wert = item.membershipType;
                gridMemberContent2.Add(gridMember5);
                GridRowContent2 gridMember6 = new GridRowContent2();
                gridMember6.Name = "MembershipRuleProcessingState";
                gridMember6.Wert = item.membershipRuleProcessingState;
                gridMemberContent2.Add(gridMember6);

                viewRol.grd_Member.ItemsSource = gridMemberContent2;

                viewRol.RoleGrid.RowDefinitions[0].MaxHeight = 0;
                viewRol.RoleGrid.RowDefinitions[1].MaxHeight = 0;

                viewAppPermissions.stackRoles.Children.Add(viewRol);
                viewAADRole.stackRoles.Children.Add(viewAppPermissions);

                // item.list is iterated without a null check, so a unit whose list is null throws
                // here, while an empty list just adds no boxes.
                foreach (var member in item.list)
                {
                    Office365Checker.viewTemplates.view_AppPermissions viewAppPermissions1 = new viewTemplates.view_AppPermissions();
                    viewAppPermissions1.lbl_Header.Content = member.name;
                    viewAppPermissions1.lbl_Header.FontSize = 14;
                    viewAppPermissions1.lbl_Header.Foreground = Brushes.CadetBlue;
                    viewAppPermissions1.img_Header.Visibility = Visibility.Collapsed;
                    Office365Checker.viewTemplates.view_Role viewRol1 = new viewTemplates.view_Role();
                    viewRol1.RoleGrid.RowDefinitions[0].MaxHeight = 0;
                    viewRol1.RoleGrid.RowDefinitions[1].MaxHeight = 0;
                    if (member.roles != null)
                    {
                        viewRol1.grd_Member.ItemsSource = member.roles;
                    }
                    else { viewRol1.grd_Member.Visibility = Visibility.Collapsed; }

                    viewAppPermissions1.stackRoles.Children.Add(viewRol1);
                    viewAADRole.stackRoles.Children.Add(viewAppPermissions1);
                }

                
                    // Units are added whatever the value of filterResults.
                    viewAADRoles.stackRoles.Children.Add(viewAADRole);
                
            }
            
            stackContent.Children.Add(viewAADRoles);
        }
        /// <summary>
        /// Darstellung der Apps
        /// </summary>
        /// <param name="aadApps"></param>
        private void showAAD_Apps(AAD_Apps aadApps)
        {
            // byApplication records whether the current app has at least one role of type
            // Application with a description. It is reset after each app that is added, and an app
            // is skipped only while it is false, so the value never carries over to the next app.
            Office365Checker.viewTemplates.view_AADRoles viewAADApps = new viewTemplates.view_AADRoles();
            viewAADApps.lbl_Header.Content = "Entra ID Apps";
            Boolean byApplication = false;
            bool addRecord = true;
            foreach (var item in aadApps)
            {
                Office365Checker.viewTemplates.view_AADRoles viewAADApp = new viewTemplates.view_AADRoles();
                viewAADApp.lbl_Header.Content = item.name + "("+Properties.Language.str_owner +": "+  item.owner + " )";
                viewAADApp.lbl_Header.FontSize = 16;
                viewAADApp.lbl_Header.Foreground = Brushes.DodgerBlue;
                viewAADApp.img_Header.Source = new BitmapImage(new Uri("/Images/tools.png", UriKind.Relative));
                // Each permission becomes a box headed by its name, holding a role view with the
                // name, the id and the grid of the permission's roles.
                foreach (var roleItem in item.permissions)
                {
                    Office365Checker.viewTemplates.view_AppPermissions viewAppPermission = new viewTemplates.view_AppPermissions();
                    viewAppPermission.lbl_Header.Content = roleItem.name;
                    viewAppPermission.lbl_Header.FontSize = 14;
                    viewAppPermission.lbl_Header.Foreground = Brushes.CadetBlue;
                    viewAppPermission.img_Header.Visibility = Visibility.Collapsed;
                    Office365Checker.viewTemplates.view_Role viewRol = new viewTemplates.view_Role();
                    viewRol.txt_Name.Text = roleItem.name;
                    viewRol.txt_Description.Text = roleItem.id;
                    
                    if (roleItem.roles != null)
                    {
                        viewRol.grd_Member.ItemsSource = roleItem.roles;
                        foreach (var role in roleItem.roles)
                        {
                            // The & evaluates both comparisons. A role counts when its description
                            // is not null, even if it is empty, and its type is exactly
                            // "Application", case included. Each such role also puts the warning
                            // icon on its permission's header.
                            if ((role.description != null) & (role.type == "Application"))
                            {
                                viewAppPermission.img_Header.Visibility = Visibility.Visible;
                                viewAppPermission.img_Header.Source = new BitmapImage(new Uri("/Images/warning.png", UriKind.Relative));
                                byApplication = true;
                            }
                        }
                    }
                    else { viewRol.grd_Member.Visibility = Visibility.Collapsed; }
                    viewAppPermission.stackRoles.Children.Add(viewRol);
                    viewAADApp.stackRoles.Children.Add(viewAppPermission);
                }
                addRecord = true;
                // With the filter on, only apps with at least one such role are shown; with the
                // filter off, every app is shown.
                if (this.filterResults & !byApplication) { addRecord = false; }
                if (addRecord)
                {
                    viewAADApps.stackRoles.Children.Add(viewAADApp);
                    byApplication = false;
                    addRecord = true;
                    // Each added app is followed by a separator line; skipped apps add neither
                    // panel nor line.
                    Office365Checker.viewTemplates.view_Line line = new viewTemplates.view_Line();
                    viewAADApps.stackRoles.Children.Add(line);
                }

            }
            stackContent.Children.Add(viewAADApps);
        }
        /// <summary>
        /// Darstellung der Lizenzen
        /// </summary>
        /// <param name="aadLics"></param>
        private void showAAD_Lics(AAD_Licenses aadLics)
        {
            // One category with one item whose grid shows the whole license collection, one
            // license per row. The description field holds a fixed reference address and is
            // enabled, unlike in the other items.
            Office365Checker.viewTemplates.view_Category viewAAD_Lic = new Office365Checker.viewTemplates.view_Category();
            viewAAD_Lic.Background = Brushes.White;
            viewAAD_Lic.lbl_Header.Content = Properties.Language.str_Licenses;
            viewAAD_Lic.img_Header.Source = new BitmapImage(new Uri("/Images/lizenz1.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewAAD_Li = new Office365Checker.viewTemplates.view_Item();
            viewAAD_Li.Background = Brushes.White;
            viewAAD_Li.txt_Name.Visibility = Visibility.Collapsed;
            viewAAD_Li.lbl_Label2.Content = Properties.Language.str_description;
            viewAAD_Li.txt_Description.Text = "https://docs.microsoft.com/en-us/azure/active-directory/enterprise-users/licensing-service-plan-reference";
            viewAAD_Li.txt_Description.IsEnabled = true;
            viewAAD_Li.txt_Text1.Visibility = Visibility.Collapsed;
            viewAAD_Li.lbl_Label1.Visibility = Visibility.Collapsed;
            viewAAD_Li.lbl_Label2.Visibility = Visibility.Visible;
            viewAAD_Li.lbl_Label3.Visibility = Visibility.Collapsed;
            // A non-empty list binds the grid and hides lbl_Label4. An empty list collapses the
            // grid and writes the none text into txt_Text1.
            if (aadLics.Count() != 0)
            {
                viewAAD_Li.grd_Member.ItemsSource = aadLics;
                viewAAD_Li.lbl_Label4.Visibility = Visibility.Collapsed;
            }
            else
            {
                viewAAD_Li.grd_Member.Visibility = Visibility.Collapsed;
                viewAAD_Li.txt_Text1.Text = Properties.Language.str_none;
            }
            viewAAD_Lic.stackItems.Children.Add(viewAAD_Li);
            stackContent.Children.Add(viewAAD_Lic);
        }
        /// <summary>
        ///  Darstellung der Exchange-Transportregeln
        /// </summary>
        /// <param name="exTrpRules"></param>
        private void showEx_TrpRules(Ex_TrpRules exTrpRules)
        {
            // One item per transport rule, with the identity as name, the description, and a
            // status line such as "Status: Enabled / " followed by the last-change caption and the
            // change time.
            Office365Checker.viewTemplates.view_Category viewEx_TrpRules = new Office365Checker.viewTemplates.view_Category();
            viewEx_TrpRules.Background = Brushes.Wheat;
            viewEx_TrpRules.lbl_Header.Content = Properties.Language.str_transportrules;
            viewEx_TrpRules.img_Header.Source = new BitmapImage(new Uri("/Images/fliegen.png", UriKind.Relative));
            foreach (var item in exTrpRules)
            {
                Office365Checker.viewTemplates.view_Item viewTrpRule = new Office365Checker.viewTemplates.view_Item();
                viewTrpRule.Background = Brushes.Wheat;
                viewTrpRule.txt_Name.Text = item.identity;
                viewTrpRule.txt_Description.Text = item.description;
                viewTrpRule.lbl_Label3.Content = "Status";
                viewTrpRule.txt_Text1.Text = "Status: " + item.state + " / "+Properties.Language.str_lastchange+": " + item.whenChanged;
                viewEx_TrpRules.stackItems.Children.Add(viewTrpRule);
            }
            stackContent.Children.Add(viewEx_TrpRules);
        }
        /// <summary>
        /// Darstellung der Exchange-DLP-Richtlinien
        /// </summary>
        /// <param name="exDLPs"></param>
        private void showEx_DLPs(Ex_DLPs exDLPs)
        {
            // The status line joins state and mode; for example, state Enabled with mode Enforce
            // gives "Enabled / " followed by the mode caption, a colon and "Enforce".
            Office365Checker.viewTemplates.view_Category viewEx_DLPs = new Office365Checker.viewTemplates.view_Category();
            viewEx_DLPs.Background = Brushes.Wheat;
            viewEx_DLPs.lbl_Header.Content = "Data Loss Prevention";
            viewEx_DLPs.img_Header.Source = new BitmapImage(new Uri("/Images/db.png", UriKind.Relative));
            foreach (var item in exDLPs)
            {
                Office365Checker.viewTemplates.view_Item viewDLPItem = new Office365Checker.viewTemplates.view_Item();
                viewDLPItem.Background = Brushes.Wheat;
                viewDLPItem.txt_Name.Text = item.name;
                viewDLPItem.txt_Description.Text = item.description;
                viewDLPItem.lbl_Label3.Content = "Status:";
                viewDLPItem.txt_Text1.Text = item.state + " / "+Properties.Language.str_mode+": " + item.mode;
                viewEx_DLPs.stackItems.Children.Add(viewDLPItem);
            }
            stackContent.Children.Add(viewEx_DLPs);
        }
        /// <summary>
        /// Darstellung der Exchange-Journale
        /// </summary>
        /// <param name="exItems"></param>
        private void showEx_Journals(Ex_Journals exItems)
        {
            // The description reads recipient, the sent-to caption and the e-mail address. The
            // second line combines scope, the enabled flag as localized enabled or disabled text,
            // and WhenChanged.
            Office365Checker.viewTemplates.view_Category viewEx_Items = new Office365Checker.viewTemplates.view_Category();
            viewEx_Items.Background = Brushes.Wheat;
            viewEx_Items.lbl_Header.Content = "Journal";
            viewEx_Items.img_Header.Source = new BitmapImage(new Uri("/Images/books.png", UriKind.Relative));
            foreach (var item in exItems)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.Wheat;
                viewItem.txt_Name.Text = item.name;
                viewItem.txt_Description.Text = item.recipient + " "+Properties.Language.str_sendto + ": " + item.email;
                viewItem.lbl_Label3.Content = "Scope:";
                string sText = item.enabled ? Properties.Language.str_enabled : Properties.Language.str_disabled;
                viewItem.txt_Text1.Text = item.scope + " / Modus: " +sText+" "+Properties.Language.str_mode+": " + item.WhenChanged;
                viewEx_Items.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewEx_Items);
        }
        /// <summary>
        /// Darstellung des Exchange-Litigation-Hold
        /// </summary>
        /// <param name="ex_Litigations"></param>
        private void showEx_Litigations(Ex_Litigations ex_Litigations)
        {
            // Each hold gets a four-line description with owner, comment, policy and user on
            // separate lines. The grid is collapsed because this area has no rows to show.
            Office365Checker.viewTemplates.view_Category viewEx_Litigation = new Office365Checker.viewTemplates.view_Category();
            viewEx_Litigation.Background = Brushes.Wheat;
            viewEx_Litigation.lbl_Header.Content = Properties.Language.str_litigation;
            viewEx_Litigation.img_Header.Source = new BitmapImage(new Uri("/Images/rz2.png", UriKind.Relative));
            foreach (var item in ex_Litigations)
            {
                Office365Checker.viewTemplates.view_Item viewRetetionPolicy = new Office365Checker.viewTemplates.view_Item();
                viewRetetionPolicy.Background = Brushes.Wheat;
                viewRetetionPolicy.txt_Name.Text = item.displayName;
                viewRetetionPolicy.txt_Description.Text = Properties.Language.str_owner + ": " + item.litigationOwner + Environment.NewLine + Properties.Language.str_comment + ": " + item.retentionComment + Environment.NewLine;
                viewRetetionPolicy.txt_Description.Text += Properties.Language.str_policy+": " + item.retentionPolicy + Environment.NewLine + Properties.Language.str_user1+": " + item.userPrincipal;
                viewRetetionPolicy.lbl_Label3.Content = "";
                viewRetetionPolicy.grd_Member.Visibility = Visibility.Collapsed;
                viewEx_Litigation.stackItems.Children.Add(viewRetetionPolicy);
            }
            stackContent.Children.Add(viewEx_Litigation);
        }
        /// <summary>
        /// Darstellung der Exchange-eDiscoveries
        /// </summary>
        /// <param name="exItems"></param>
        private void showEx_eDiscoveries(Ex_eDiscoveries exItems)
        {
            // allSources true shows the all-sources caption, false shows a dash. Either is
            // followed directly by the last-run-by caption, the user, and the time of the last
            // run.
            Office365Checker.viewTemplates.view_Category viewEx_Items = new Office365Checker.viewTemplates.view_Category();
            viewEx_Items.Background = Brushes.Wheat;
            viewEx_Items.lbl_Header.Content = "eDiscovery";
            viewEx_Items.img_Header.Source = new BitmapImage(new Uri("/Images/search.png", UriKind.Relative));
            foreach (var item in exItems)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.Wheat;
                viewItem.txt_Name.Text = item.name;
                viewItem.txt_Description.Text = item.description;
                viewItem.lbl_Label3.Content = Properties.Language.str_source+":";
                string sText = item.allSources ? Properties.Language.str_allsources : "-";
                viewItem.txt_Text1.Text = item.source + " / " + sText + Properties.Language.str_lastrunfrom+" " + item.lastRunBy + " "+Properties.Language.str_lastrun+": " + item.lastStartTime;
                viewEx_Items.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewEx_Items);
        }
        /// <summary>
        /// Darstellung der DLP-Richtlinien
        /// </summary>
        /// <param name="scDLPs"></param>
        private void showSC_DLPs(SC_DLPs scDLPs)
        {
            Office365Checker.viewTemplates.view_Category viewDLPs = new Office365Checker.viewTemplates.view_Category();
            viewDLPs.Background = Brushes.AntiqueWhite;
            viewDLPs.lbl_Header.Content = "Data Loss Prevention";
            viewDLPs.img_Header.Source = new BitmapImage(new Uri("/Images/db.png", UriKind.Relative));
            foreach (var item in scDLPs)
            {
                Office365Checker.viewTemplates.view_Item viewDLPItem = new Office365Checker.viewTemplates.view_Item();
                viewDLPItem.Background = Brushes.AntiqueWhite;
                viewDLPItem.txt_Name.Text = item.name;
                
                // The description starts with the comment and gains one line per location that is
                // set, with its exceptions. A policy with Exchange and Teams set, for example,
                // ends up with three lines.
                viewDLPItem.txt_Description.Text = item.comment + Environment.NewLine;

                if ((item.ExchangeLocation != null) && (item.ExchangeLocation.Length > 0)) { viewDLPItem.txt_Description.Text += "Exchange: " + item.ExchangeLocation + " Except: " + item.ExchangeSenderException + " " + item.ExchangeSenderMemberOfException + Environment.NewLine; };
                if ((item.SharePointLocation != null) && (item.SharePointLocation.Length > 0)) { viewDLPItem.txt_Description.Text += "SharePoint: " + item.SharePointLocation + " Except: " + item.SharePointLocationException + Environment.NewLine; };
                if ((item.OneDriveLocation != null) && (item.OneDriveLocation.Length > 0)) { viewDLPItem.txt_Description.Text += "OneDrive: " + item.OneDriveLocation + " Except: " + item.OneDriveLocationException + " " + item.ExceptIfOneDriveSharedBy + " " + item.ExceptIfOneDriveSharedByMemberOf + Environment.NewLine; };
                if ((item.TeamsLocation != null) && (item.TeamsLocation.Length > 0)) { viewDLPItem.txt_Description.Text += "Teams: " + item.TeamsLocation + " Except: " + item.TeamsLocationException + Environment.NewLine; };
                viewDLPItem.lbl_Label3.Content = "Status:";
                viewDLPItem.txt_Text1.Text = Properties.Language.str_active+": " + item.enabled + " / "+Properties.Language.str_mode+": " + item.mode + "/ "+Properties.Language.str_scope+": " + item.workload;
                // A policy with rules binds them to the grid. item.rules must not be null, or
                // Count throws.
                if (item.rules.Count() != 0)
                {
                    foreach (var rule in item.rules)
                    {
                        // The rules are changed in place before binding: commas in workload become
                        // carriage returns and every period in the name is followed by one. A
                        // workload of "Exchange,Teams" therefore shows as two lines. The change
                        // affects only the parsed objects, not the stored JSON.
                        rule.workload = rule.workload.Replace(",", "\r");
                        rule.name = rule.name.Replace(".", ".\r");
                        // With the filter on, AdvancedRule is emptied so that the grid shows no
                        // advanced rule text.
                        if (this.filterResults)
                        {
                            rule.AdvancedRule = "";
                        }
                    }

                    viewDLPItem.grd_Member.ItemsSource = item.rules;
                    viewDLPItem.lbl_Label4.Content = "Rules";
                }
                else
                {
                    viewDLPItem.grd_Member.Visibility = Visibility.Collapsed;
                    viewDLPItem.txt_Text1.Text = Properties.Language.str_none;
                }
                viewDLPs.stackItems.Children.Add(viewDLPItem);
            }
            stackContent.Children.Add(viewDLPs);

        }
        /// <summary>
        /// Darstellung der Audit-Richtlinien
        /// </summary>
        /// <param name="scAudits"></param>
        private void showSC_Audit(SC_Audits scAudits)
        {
            // txt_Text1 first shows the enabled value, but a policy without rules replaces it with
            // the none text and collapses the grid.
            Office365Checker.viewTemplates.view_Category viewSCAudits = new Office365Checker.viewTemplates.view_Category();
            viewSCAudits.Background = Brushes.Wheat;
            viewSCAudits.lbl_Header.Content = Properties.Language.str_supervision;
            viewSCAudits.img_Header.Source = new BitmapImage(new Uri("/Images/view.png", UriKind.Relative));
            foreach (var item in scAudits)
            {
                Office365Checker.viewTemplates.view_Item viewAuditItem = new Office365Checker.viewTemplates.view_Item();
                viewAuditItem.Background = Brushes.Wheat;
                viewAuditItem.txt_Name.Text = item.name;
                viewAuditItem.txt_Description.Text = item.comment;
                viewAuditItem.txt_Text1.Text = item.enabled;
                viewAuditItem.grd_Member.IsEnabled = true;
                if (item.rules.Count() != 0)
                {
                    viewAuditItem.grd_Member.ItemsSource = item.rules;
                    viewAuditItem.lbl_Label4.Content = "Rules";
                }
                else
                {
                    viewAuditItem.grd_Member.Visibility = Visibility.Collapsed;
                    viewAuditItem.txt_Text1.Text = Properties.Language.str_none;
                }
                viewSCAudits.stackItems.Children.Add(viewAuditItem);
            }
            stackContent.Children.Add(viewSCAudits);

        }
        /// <summary>
        /// Darstellung der Aktivitaets-Alerts
        /// </summary>
        /// <param name="sc_ActivityAlerts"></param>
        private void showSC_ActivityAlerts(SC_ActivityAlerts sc_ActivityAlerts)
        {
            // The operation line names the operation, the user it applies to and the user who is
            // notified, joined by slashes and localized captions.
            Office365Checker.viewTemplates.view_Category viewSC_ActivityAlerts = new Office365Checker.viewTemplates.view_Category();
            viewSC_ActivityAlerts.Background = Brushes.AntiqueWhite;
            viewSC_ActivityAlerts.lbl_Header.Content = Properties.Language.str_activityalert;
            viewSC_ActivityAlerts.img_Header.Source = new BitmapImage(new Uri("/Images/electricity.png", UriKind.Relative));
            foreach (var item in sc_ActivityAlerts)
            {
                Office365Checker.viewTemplates.view_Item viewActivityAlertItem = new Office365Checker.viewTemplates.view_Item();
                viewActivityAlertItem.Background = Brushes.AntiqueWhite;
                viewActivityAlertItem.txt_Name.Text = item.name;
                viewActivityAlertItem.txt_Description.Text = item.description + Environment.NewLine + "Disabled: " + item.isDisabled;
                viewActivityAlertItem.lbl_Label3.Content = "Operation:";
                viewActivityAlertItem.txt_Text1.Text = item.operation+" / "+Properties.Language.str_by+": "+item.userID+" / "+Properties.Language.str_messageto+": "+item.notifyUser;
                viewSC_ActivityAlerts.stackItems.Children.Add(viewActivityAlertItem);
            }
            stackContent.Children.Add(viewSC_ActivityAlerts);

        }
        /// <summary>
        /// Darstellung der Sicherheits-Alerts
        /// </summary>
        /// <param name="sc_ProtectionAlerts"></param>
        private void showSC_ProtectionAlerts(SC_ProtectionAlerts sc_ProtectionAlerts)
        {
            // Each alert shows comment, system flag and disabled flag in its description, and
            // operation, filter and notified user in its status line.
            Office365Checker.viewTemplates.view_Category viewSC_ProtectionAlerts = new Office365Checker.viewTemplates.view_Category();
            viewSC_ProtectionAlerts.Background = Brushes.AntiqueWhite;
            viewSC_ProtectionAlerts.lbl_Header.Content = Properties.Language.str_securityalert;
            viewSC_ProtectionAlerts.img_Header.Source = new BitmapImage(new Uri("/Images/rz22.png", UriKind.Relative));
            foreach (var item in sc_ProtectionAlerts)
            {
                Office365Checker.viewTemplates.view_Item viewActivityAlertItem = new Office365Checker.viewTemplates.view_Item();
                viewActivityAlertItem.Background = Brushes.AntiqueWhite;
                viewActivityAlertItem.txt_Name.Text = item.name;
                viewActivityAlertItem.txt_Description.Text = item.comment + Environment.NewLine + "System: " + item.isSystem + Environment.NewLine + "Disabled: " + item.isDisabled;
                viewActivityAlertItem.lbl_Label3.Content = "Operation:";
                viewActivityAlertItem.txt_Text1.Text = item.operation  + " / Filter: " + item.filter + " / " + Properties.Language.str_messageto +": " + item.notifyUser;
                if (!this.filterResults)
                {
                    viewSC_ProtectionAlerts.stackItems.Children.Add(viewActivityAlertItem);
                }
                else
                {
                    // With the filter on, only alerts whose isSystem text is "false" in any letter
                    // case are shown, so "False" passes and "True" does not. A null isSystem
                    // throws here.
                    if (item.isSystem.ToLower() == "false")
                    {
                        viewSC_ProtectionAlerts.stackItems.Children.Add(viewActivityAlertItem);
                    }
                }
            }
            stackContent.Children.Add(viewSC_ProtectionAlerts);

        }
        /// <summary>
        /// Darstellung der eDiscoveries (Advanced)
        /// </summary>
        /// <param name="sceDiscoveriesAdvanced"></param>
        private void showSC_eDiscoveriesAdvanced(SC_eDiscoveries sceDiscoveriesAdvanced)
        {
            // A first item lists the admins from the collection's admins property. After it comes
            // one item per case, with status, last change and member grid.
            Office365Checker.viewTemplates.view_Category viewSC_eDiscoveriesAdvanced = new Office365Checker.viewTemplates.view_Category();
            viewSC_eDiscoveriesAdvanced.Background = Brushes.AntiqueWhite;
            viewSC_eDiscoveriesAdvanced.lbl_Header.Content = "Advanced eDiscovery";
            viewSC_eDiscoveriesAdvanced.img_Header.Source = new BitmapImage(new Uri("/Images/rz42.png", UriKind.Relative));

            Office365Checker.viewTemplates.view_Item viewAdmin = new Office365Checker.viewTemplates.view_Item();
            viewAdmin.Background = Brushes.AntiqueWhite;
            viewAdmin.txt_Name.Text = "eDiscovery Admins";
            viewAdmin.grd_Member.ItemsSource = sceDiscoveriesAdvanced.admins;
            viewSC_eDiscoveriesAdvanced.stackItems.Children.Add(viewAdmin);
            foreach (var item in sceDiscoveriesAdvanced)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.AntiqueWhite;
                viewItem.txt_Name.Text = item.name;
                viewItem.txt_Description.Text = item.description;
                viewItem.lbl_Label3.Content = "Status:";
                viewItem.txt_Text1.Text = item.status + " / "+Properties.Language.str_lastchange+" : " + item.lastModified;
                viewItem.grd_Member.ItemsSource = item.members;
                viewSC_eDiscoveriesAdvanced.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewSC_eDiscoveriesAdvanced);
        }
        /// <summary>
        /// Darstellung der eDiscoveries
        /// </summary>
        /// <param name="sceDiscoveries"></param>
        private void showSC_eDiscoveries(SC_eDiscoveries sceDiscoveries)
        {
            // Same layout as the advanced variant: the admins item first, then one item per case
            // with its status line and member grid.
            Office365Checker.viewTemplates.view_Category viewSC_eDiscoveries = new Office365Checker.viewTemplates.view_Category();
            viewSC_eDiscoveries.Background = Brushes.AntiqueWhite;
            viewSC_eDiscoveries.lbl_Header.Content = "eDiscovery";
            viewSC_eDiscoveries.img_Header.Source = new BitmapImage(new Uri("/Images/rz41.png", UriKind.Relative));

            Office365Checker.viewTemplates.view_Item viewAdmin = new Office365Checker.viewTemplates.view_Item();
            viewAdmin.Background = Brushes.AntiqueWhite;
            viewAdmin.txt_Name.Text = "eDiscovery Admins";
            viewAdmin.grd_Member.ItemsSource = sceDiscoveries.admins;
            viewSC_eDiscoveries.stackItems.Children.Add(viewAdmin);
            foreach (var item in sceDiscoveries)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.AntiqueWhite;
                viewItem.txt_Name.Text = item.name;
                viewItem.txt_Description.Text = item.description;
                viewItem.lbl_Label3.Content = "Status:";
                viewItem.txt_Text1.Text = item.status + " / "+Properties.Language.str_lastchange+": "+item.lastModified;
                viewItem.grd_Member.ItemsSource = item.members;
                viewSC_eDiscoveries.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewSC_eDiscoveries);
        }
        /// <summary>
        /// Darstellung der Inhaltssuchen
        /// </summary>
        /// <param name="scSearches"></param>
        private void showSC_Searches(SC_Searches scSearches)
        {
            // Each search gets a query line and a two-row grid. The include row holds its
            // Exchange, public folder, SharePoint and OneDrive locations, the exclude row the
            // matching exclusions, so the grid's columns pair each location with its exclusion.
            Office365Checker.viewTemplates.view_Category viewSC_Searches = new Office365Checker.viewTemplates.view_Category();
            viewSC_Searches.Background = Brushes.AntiqueWhite;
            viewSC_Searches.lbl_Header.Content = Properties.Language.str_contentsearch;
            viewSC_Searches.img_Header.Source = new BitmapImage(new Uri("/Images/doctor.png", UriKind.Relative));
            foreach (var item in scSearches)
            {
                Office365Checker.viewTemplates.view_Item viewSearch = new Office365Checker.viewTemplates.view_Item();
                viewSearch.Background = Brushes.AntiqueWhite;
                viewSearch.txt_Name.Text = item.name;
                viewSearch.txt_Description.Text = item.description;
                viewSearch.lbl_Label3.Content = Properties.Language.str_searchfor+":";
                viewSearch.txt_Text1.Text = item.query + " / "+Properties.Language.str_createdby+" : " + item.createdBy + " / "+Properties.Language.str_lastchange+": " + item.lastModified;
                GridContent gridMemberContent=new GridContent();
                GridRowContent gridMember = new GridRowContent();
                gridMember.InOut = Properties.Language.str_include;
                gridMember.Exchange = item.exchange;
                gridMember.PublicFolder = item.publicFolder;
                gridMember.SharePoint = item.sharePoint;
                gridMember.OneDrive = item.oneDrive;
                gridMemberContent.Add(gridMember);

                GridRowContent gridMember1 = new GridRowContent();
                gridMember1.InOut = Properties.Language.str_exclude;
                gridMember1.Exchange = item.exExclusion;
                gridMember1.PublicFolder = item.pfExclusion;
                gridMember1.SharePoint = item.spExclusion;
                gridMember1.OneDrive = item.odExclusion;
                gridMemberContent.Add(gridMember1);

                viewSearch.grd_Member.ItemsSource = gridMemberContent;

                viewSC_Searches.stackItems.Children.Add(viewSearch);
            }
            stackContent.Children.Add(viewSC_Searches);
        }
        /// <summary>
        /// Darstellung der Datenanfragen
        /// </summary>
        /// <param name="scDSRs"></param>
        private void showSC_DSRs(SC_DSRs scDSRs)
        {
            // The status line shows status, creation time and lastModified value, each behind a
            // localized caption; the grid lists the request's members.
            Office365Checker.viewTemplates.view_Category viewSC_DSRs = new Office365Checker.viewTemplates.view_Category();
            viewSC_DSRs.Background = Brushes.AntiqueWhite;
            viewSC_DSRs.lbl_Header.Content = "Data Subject Requests";
            viewSC_DSRs.img_Header.Source = new BitmapImage(new Uri("/Images/man.png", UriKind.Relative));
            foreach (var item in scDSRs)
            {
                Office365Checker.viewTemplates.view_Item viewDSR = new Office365Checker.viewTemplates.view_Item();
                viewDSR.Background = Brushes.AntiqueWhite;
                viewDSR.txt_Name.Text = item.name;
                viewDSR.txt_Description.Text = item.description;
                viewDSR.lbl_Label3.Content = "Status";
                viewDSR.txt_Text1.Text = item.status + " / "+Properties.Language.str_created+": " + item.created + " / "+Properties.Language.str_createdby+": " + item.lastModified;
                viewDSR.grd_Member.ItemsSource = item.members;
                viewSC_DSRs.stackItems.Children.Add(viewDSR);
            }
            stackContent.Children.Add(viewSC_DSRs);
        }
        /// <summary>
        /// Darstellung der Aufbewahrungsrichtlinien
        /// </summary>
        /// <param name="retPols"></param>
        private void show_SCRetPols(SC_RetentionPolicies retPols)
        {
            // The name shows the Teams-policy value in brackets, the description six lines of
            // settings and the text the enabled and mode values. Each rule becomes one grid row
            // with name, query, type, duration as Days, and action. A policy with an empty rules
            // list gets an empty grid.
            Office365Checker.viewTemplates.view_Category viewSC_RetPols = new Office365Checker.viewTemplates.view_Category();
            viewSC_RetPols.Background = Brushes.AntiqueWhite;
            viewSC_RetPols.lbl_Header.Content = Properties.Language.str_RetPol;
            viewSC_RetPols.img_Header.Source = new BitmapImage(new Uri("/Images/clock1.png", UriKind.Relative));
            foreach (var item in retPols)
            {
                Office365Checker.viewTemplates.view_Item viewRetetionPolicy = new Office365Checker.viewTemplates.view_Item();
                viewRetetionPolicy.Background = Brushes.AntiqueWhite;
                viewRetetionPolicy.txt_Name.Text = item.name + " (Teams-Policy: " + item.teams + ")";
                viewRetetionPolicy.txt_Description.Text = item.comment + "\nType: " + item.type + "\nHold: " + item.hold+"\nWorkload: "+item.workload+"\nCreated:"+item.created+"\nCreator: "+item.creator;
                viewRetetionPolicy.txt_Text1.Text = "Enabled: " + item.enabled + " - Mode: " + item.mode;
                RetentionRuleGrid gridContent = new RetentionRuleGrid();
                foreach (var rule in item.rules)
                {
                    RetentionRuleGridRow gridRow= new RetentionRuleGridRow();
                    gridRow.Name = rule.name;
                    gridRow.Query = rule.query;
                    gridRow.Type = rule.type;
                    gridRow.Days = rule.duration;
                    gridRow.Action = rule.action;
                    gridContent.Add(gridRow);
                }
                viewRetetionPolicy.grd_Member.ItemsSource = gridContent;
                viewSC_RetPols.stackItems.Children.Add(viewRetetionPolicy);
            }
            stackContent.Children.Add(viewSC_RetPols);
        }
        /// <summary>
        /// Darstellung der Aufbewahrungsrichtlinien für Überwachungsprotokolle
        /// </summary>
        /// <param name="logRetentions"></param>
        private void show_SCAuditLogRetention(SC_AuditLogsRetentions logRetentions)
        {
            // Each audit log retention policy gets a five-line description and three name/value
            // rows listing the operations, record types and user IDs the policy covers.
            Office365Checker.viewTemplates.view_Category viewSCAudiLogRetetnion = new Office365Checker.viewTemplates.view_Category();
            viewSCAudiLogRetetnion.Background = Brushes.AntiqueWhite;
            viewSCAudiLogRetetnion.lbl_Header.Content = Properties.Language.str_AuditRetentions;
            viewSCAudiLogRetetnion.img_Header.Source = new BitmapImage(new Uri("/Images/clock1.png", UriKind.Relative));
            foreach (var item in logRetentions)
            {
                Office365Checker.viewTemplates.view_Item viewRetetionPolicy = new Office365Checker.viewTemplates.view_Item();
                viewRetetionPolicy.Background = Brushes.AntiqueWhite;
                viewRetetionPolicy.txt_Name.Text = item.name;
                viewRetetionPolicy.txt_Description.Text = item.description + "\nType: " + item.type + "\nCreated:" + item.created + "\nCreator: " + item.creator+ "\nDuration: "+item.duration;
                viewRetetionPolicy.txt_Text1.Text = "Enabled: " + item.enabled;
                GridContent2 gridContent = new GridContent2();
                GridRowContent2 gridRow = new GridRowContent2();
                gridRow.Name = "Operations";
                gridRow.Wert = item.operations;
                gridContent.Add(gridRow);

                GridRowContent2 gridRow1 = new GridRowContent2();
                gridRow1.Name = "RecordTypes";
                gridRow1.Wert = item.recordTypes;
                gridContent.Add(gridRow1);

                GridRowContent2 gridRow2 = new GridRowContent2();
                gridRow2.Name = "UserIDs";
                gridRow2.Wert = item.useerIDs;
                gridContent.Add(gridRow2);

                viewRetetionPolicy.grd_Member.ItemsSource = gridContent;
                viewSCAudiLogRetetnion.stackItems.Children.Add(viewRetetionPolicy);
            }
            stackContent.Children.Add(viewSCAudiLogRetetnion);

        }
        /// <summary>
        /// Darstellung der Compliance-Richtlinien
        /// </summary>
        /// <param name="ccPolicies"></param>
        private void show_SCCCPolicies(SC_CCPolicies ccPolicies)
        {
            // Two levels: a nested category per policy, headed by its name in blue, holds one item
            // per rule. Each rule item has a three-line description, its disabled state and five
            // name/value rows.
            Office365Checker.viewTemplates.view_Category viewSC_CCPols = new Office365Checker.viewTemplates.view_Category();
            viewSC_CCPols.Background = Brushes.AntiqueWhite;
            viewSC_CCPols.lbl_Header.Content = Properties.Language.str_ComCompliance;
            viewSC_CCPols.img_Header.Source = new BitmapImage(new Uri("/Images/comcomp.png", UriKind.Relative));
            foreach (var item in ccPolicies)
            {
                Office365Checker.viewTemplates.view_Category viewRetetionPolicy = new Office365Checker.viewTemplates.view_Category();
                viewRetetionPolicy.lbl_Header.Content = item.name;
                viewRetetionPolicy.lbl_Header.FontSize = 14;
                viewRetetionPolicy.lbl_Header.Foreground = Brushes.DodgerBlue;
                viewRetetionPolicy.Background = Brushes.AntiqueWhite;
                viewRetetionPolicy.img_Header.Visibility = Visibility.Collapsed;
                foreach (var rule in item.rules)
                {
                    Office365Checker.viewTemplates.view_Item viewCCRule = new Office365Checker.viewTemplates.view_Item();
                    viewCCRule.Background = Brushes.AntiqueWhite;
                    viewCCRule.txt_Name.Text = rule.name;
                    viewCCRule.txt_Description.Text = rule.comment + "\nOCR: " + rule.ocr + "\nMode:" + rule.mode;
                    viewCCRule.txt_Text1.Text = "Disabled: " + rule.disabled;
                    GridContent2 grdContent = new GridContent2();
                    GridRowContent2 grdRow = new GridRowContent2();
                    grdRow.Name = "ContentSource";
                    grdRow.Wert = rule.contentSources;
                    grdContent.Add(grdRow);

                    GridRowContent2 grdRow1 = new GridRowContent2();
                    grdRow1.Name = "Condition";
                    grdRow1.Wert = rule.condition;
                    grdContent.Add(grdRow1);

                    GridRowContent2 grdRow2 = new GridRowContent2();
                    grdRow2.Name = "ContentSource";
                    grdRow2.Wert = rule.contentSources;
                    grdContent.Add(grdRow2);

                    GridRowContent2 grdRow3 = new GridRowContent2();
                    grdRow3.Name = "DataModel";
                    grdRow3.Wert = rule.contentMatchesDataModel;
                    grdContent.Add(grdRow3);

                    GridRowContent2 grdRow4 = new GridRowContent2();
                    grdRow4.Name = "SamplingRate";
                    grdRow4.Wert = rule.samplingRate;
                    grdContent.Add(grdRow4);

                    // The grid is enabled, read-only and scrolls sideways, so wide values can be
                    // scrolled through without being edited.
                    viewCCRule.grd_Member.IsEnabled = true;
                    viewCCRule.grd_Member.IsReadOnly = true;
                    viewCCRule.grd_Member.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    viewCCRule.grd_Member.ItemsSource = grdContent;
                    viewRetetionPolicy.stackItems.Children.Add(viewCCRule);
                }
                viewSC_CCPols.stackItems.Children.Add(viewRetetionPolicy);
            }
            stackContent.Children.Add(viewSC_CCPols);
        }
        /// <summary>
        /// Darstellung der IRM-Richtlinien
        /// </summary>
        /// <param name="irmPolicies"></param>
        private void show_SCIRMPolicies(SC_IRMPolicies irmPolicies)
        {
            // Each insider risk policy shows comment and enabled state, plus six name/value rows
            // for type, scenario, workload, creator, modification and identifier.
            Office365Checker.viewTemplates.view_Category viewSCIRMPolicies = new Office365Checker.viewTemplates.view_Category();
            viewSCIRMPolicies.Background = Brushes.AntiqueWhite;
            viewSCIRMPolicies.lbl_Header.Content = "Insider Risk Management";
            viewSCIRMPolicies.img_Header.Source = new BitmapImage(new Uri("/Images/thief.png", UriKind.Relative));
            foreach (var item in irmPolicies)
            {
                Office365Checker.viewTemplates.view_Item viewIRMPolicy = new Office365Checker.viewTemplates.view_Item();
                viewIRMPolicy.Background = Brushes.AntiqueWhite;
                viewIRMPolicy.txt_Name.Text = item.name;
                viewIRMPolicy.txt_Description.Text = item.comment;
                viewIRMPolicy.txt_Text1.Text = "Enabled: " + item.enabled;
                GridContent2 gridContent = new GridContent2();
                GridRowContent2 gridRow = new GridRowContent2();
                gridRow.Name = "Type";
                gridRow.Wert = item.type;
                gridContent.Add(gridRow);

                GridRowContent2 gridRow1 = new GridRowContent2();
                gridRow1.Name = "Szenario";
                gridRow1.Wert = item.scenario;
                gridContent.Add(gridRow1);

                GridRowContent2 gridRow2 = new GridRowContent2();
                gridRow2.Name = "Workload";
                gridRow2.Wert = item.workload;
                gridContent.Add(gridRow2);

                GridRowContent2 gridRow3 = new GridRowContent2();
                gridRow3.Name = "Creted By";
                gridRow3.Wert = item.createdBy;
                gridContent.Add(gridRow3);

                GridRowContent2 gridRow4 = new GridRowContent2();
                gridRow4.Name = "Modified";
                gridRow4.Wert = item.modification;
                gridContent.Add(gridRow4);

                GridRowContent2 gridRow5 = new GridRowContent2();
                gridRow5.Name = "EXO-Id";
                gridRow5.Wert = item.Id;
                gridContent.Add(gridRow5);

                viewIRMPolicy.grd_Member.IsEnabled = true;
                viewIRMPolicy.grd_Member.IsReadOnly = true;
                viewIRMPolicy.grd_Member.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                viewIRMPolicy.grd_Member.ItemsSource = gridContent;

                viewSCIRMPolicies.stackItems.Children.Add(viewIRMPolicy);
            }
            stackContent.Children.Add(viewSCIRMPolicies);

        }
        /// <summary>
        /// Darstellung der Gruppenrolle
        /// </summary>
        /// <param name="scRoles"></param>
        private void showSC_Roles(SC_Roles scRoles)
{
            Office365Checker.viewTemplates.view_Category viewSC_Role = new Office365Checker.viewTemplates.view_Category();
            viewSC_Role.Background = Brushes.AntiqueWhite;
            viewSC_Role.lbl_Header.Content = Properties.Language.str_permissions;
            viewSC_Role.img_Header.Source = new BitmapImage(new Uri("/Images/lizenz.png", UriKind.Relative));
            foreach (var item in scRoles)
            {
                Office365Checker.viewTemplates.view_Item viewSC_RoleItem = new Office365Checker.viewTemplates.view_Item();
                viewSC_RoleItem.Background = Brushes.AntiqueWhite;
                viewSC_RoleItem.txt_Name.Text = item.name;
                viewSC_RoleItem.txt_Description.Text = item.description;
                // The roles text is added below the description, after the permissions caption,
                // only when it is present.
                if (item.roles != null) 
                { 
                   viewSC_RoleItem.txt_Description.Text += Environment.NewLine + Properties.Language.str_permissions+": "+Environment.NewLine+item.roles;
                }
                viewSC_RoleItem.lbl_Label3.Content = Properties.Language.str_member;
                viewSC_RoleItem.txt_Text1.Text = "";
                // An empty member list collapses the grid and shows the none text. item.members
                // must not be null, or Count throws.
                if (item.members.Count() != 0)
                {
                    viewSC_RoleItem.grd_Member.ItemsSource = item.members;
                } 
                else
                {
                    viewSC_RoleItem.grd_Member.Visibility = Visibility.Collapsed;
                    viewSC_RoleItem.txt_Text1.Text = Properties.Language.str_none;
                }
                if (!this.filterResults)
                {
                    viewSC_Role.stackItems.Children.Add(viewSC_RoleItem);
                }
                else
                {
                    // With the filter on, a role group is shown only when it has members and its
                    // first member's given name is not "0". Groups without members are left out,
                    // unlike in showAAD_Roles, where such roles stay.
                    if ((item.members.Count() > 0) && (item.members[0].givenName != "0"))
                    {
                        viewSC_Role.stackItems.Children.Add(viewSC_RoleItem);
                    }
                }
                    
            }
            stackContent.Children.Add(viewSC_Role);
        }
        /// <summary>
        /// Darstellung der Compliance-Grenzen
        /// </summary>
        /// <param name="boundaries"></param>
        private void show_ComplianceBoundaries(SC_ComplianceBoundaries boundaries)
        {

            // The captions are reused for other content here: the second caption reads settings,
            // above three lines of action, filters and users, and the third reads description,
            // above the boundary's description.
            Office365Checker.viewTemplates.view_Category viewSCComBoundarie = new Office365Checker.viewTemplates.view_Category();
            viewSCComBoundarie.Background = Brushes.AntiqueWhite;
            viewSCComBoundarie.lbl_Header.Content = Properties.Language.str_CompBoundary;
            viewSCComBoundarie.img_Header.Source = new BitmapImage(new Uri("/Images/filter.png", UriKind.Relative));
            foreach (var item in boundaries)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.AntiqueWhite;
                viewItem.lbl_Label2.Content = Properties.Language.btn_settings;
                viewItem.lbl_Label3.Content = Properties.Language.str_description;
                viewItem.txt_Name.Text = item.name;
                viewItem.txt_Description.Text = "Action: "+item.action+System.Environment.NewLine+ "Filter: "+item.filters+System.Environment.NewLine+ "Users: "+item.userlist;
                viewItem.txt_Text1.Text = item.description;
                viewSCComBoundarie.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewSCComBoundarie);

        }
        /// <summary>
        /// Darstellung Info-Barrieren
        /// </summary>
        /// <param name="infoBarrier"></param>
        private void show_InfoBarrier(SC_IBPolicies infoBarrier)
        {

            Office365Checker.viewTemplates.view_Category viewInfoBarrier = new Office365Checker.viewTemplates.view_Category();
            viewInfoBarrier.Background = Brushes.AntiqueWhite;
            viewInfoBarrier.lbl_Header.Content = Properties.Language.str_InfoBarrier + " " + Properties.Language.str_policy;
            viewInfoBarrier.img_Header.Source = new BitmapImage(new Uri("/Images/infobarrier.png", UriKind.Relative));

            foreach (var item in infoBarrier)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.AntiqueWhite;
                viewItem.txt_Name.Text = item.Name;
                viewItem.txt_Description.Visibility = Visibility.Collapsed;
                // Rows 1 and 2 of the item template's grid get zero height, and description and
                // second caption are collapsed, so only the name and the property grid remain.
                viewItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
                viewItem.lbl_Label2.Visibility = Visibility.Collapsed;
                viewItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
                // Every public property of the policy becomes a name/value row, named after the
                // property, including Name itself. Reflection returns properties in no guaranteed
                // order, so the row order can differ from the order in the class.
                PropertyInfo[] infoTypes = item.GetType().GetProperties();
                GridContent2 gridMemberContent2 = new GridContent2();
                foreach (var infoType in infoTypes)
                {
                    GridRowContent2 gridMember2 = new GridRowContent2();
                    gridMember2.Name = infoType.Name;
                    // The value is the property's ToString result, or empty for null. A true bool
                    // gives "True", while a list whose type does not override ToString shows its
                    // type name.
                    gridMember2.Wert = (infoType.GetValue(item, null) != null) ? infoType.GetValue(item, null).ToString() : "";
                    gridMemberContent2.Add(gridMember2);
                }
                viewItem.grd_Member.ItemsSource = gridMemberContent2;
                viewInfoBarrier.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewInfoBarrier);

        }
        /// <summary>
        /// Darstellung Info-Barrieren-Segmente
        /// </summary>
        /// <param name="infoBarrier"></param>
        private void show_InfoBarrierSegments(SC_IBSegments infoBarrier)
        {

            // Same reflection layout as show_InfoBarrier, applied to segments, with its own header
            // and icon.
            Office365Checker.viewTemplates.view_Category viewInfoBarrier = new Office365Checker.viewTemplates.view_Category();
            viewInfoBarrier.Background = Brushes.AntiqueWhite;
            viewInfoBarrier.lbl_Header.Content = Properties.Language.str_InfoBarrier + " " + Properties.Language.str_Segment;
            viewInfoBarrier.img_Header.Source = new BitmapImage(new Uri("/Images/infobarrier1.png", UriKind.Relative));

            foreach (var item in infoBarrier)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.AntiqueWhite;
                viewItem.txt_Name.Text = item.Name;
                viewItem.txt_Description.Visibility = Visibility.Collapsed;
                viewItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
                viewItem.lbl_Label2.Visibility = Visibility.Collapsed;
                viewItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
                PropertyInfo[] infoTypes = item.GetType().GetProperties();
                GridContent2 gridMemberContent2 = new GridContent2();
                foreach (var infoType in infoTypes)
                {
                    GridRowContent2 gridMember2 = new GridRowContent2();
                    gridMember2.Name = infoType.Name;
                    gridMember2.Wert = (infoType.GetValue(item, null)!=null) ? infoType.GetValue(item, null).ToString():"";
                    gridMemberContent2.Add(gridMember2);
                }
                viewItem.grd_Member.ItemsSource = gridMemberContent2;
                viewInfoBarrier.stackItems.Children.Add(viewItem);
            }
            stackContent.Children.Add(viewInfoBarrier);

        }
        /// <summary>
        /// Darstellung Teams-App-Berechtigungen
        /// </summary>
        /// <param name="tmsAppPermissions"></param>
        private void showTmsAppPermissions(Tms_AppPermissions tmsAppPermissions)
        {
            // Only the name and the grid remain. The grid lists every public property except
            // identity, description and userCount, found by reflection, so a property added to the
            // data class shows up as a new row without any change here.
            Office365Checker.viewTemplates.view_Category viewTmsAppPermissions = new Office365Checker.viewTemplates.view_Category();
            viewTmsAppPermissions.Background = Brushes.WhiteSmoke;
            viewTmsAppPermissions.lbl_Header.Content = Properties.Language.str_apppermission;
            viewTmsAppPermissions.img_Header.Source = new BitmapImage(new Uri("/Images/heat.png", UriKind.Relative));
            foreach (var item in tmsAppPermissions)
            {
                Office365Checker.viewTemplates.view_Item viewTmsAppPermissionsItem = new Office365Checker.viewTemplates.view_Item();
                viewTmsAppPermissionsItem.Background = Brushes.WhiteSmoke;
                viewTmsAppPermissionsItem.txt_Name.Text = item.identity;
                viewTmsAppPermissionsItem.lbl_Label2.Visibility = Visibility.Collapsed;
                viewTmsAppPermissionsItem.txt_Description.Visibility = Visibility.Collapsed;
                viewTmsAppPermissionsItem.lbl_Label3.Visibility = Visibility.Collapsed;
                viewTmsAppPermissionsItem.txt_Text1.Visibility = Visibility.Collapsed;

                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsAppPermissions = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsAppPermission = new GridRowContent2();
                        gridTmsAppPermission.Name = property.Name;
                        gridTmsAppPermission.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsAppPermissions.Add(gridTmsAppPermission);
                    }
                }
                viewTmsAppPermissionsItem.grd_Member.ItemsSource = gridTmsAppPermissions;
                viewTmsAppPermissions.stackItems.Children.Add(viewTmsAppPermissionsItem);

            }
            stackContent.Children.Add(viewTmsAppPermissions);
        }
        /// <summary>
        /// Darstellung Teams-Eventrichtlinien
        /// </summary>
        /// <param name="tmsEventRules"></param>
        private void showTmsEventRules(Tms_EventRules tmsEventRules)
        {
            // Unlike in the app permissions area, description and user count are shown as fields
            // here, and together with identity they are kept out of the grid.
            Office365Checker.viewTemplates.view_Category viewTmsEventRules = new Office365Checker.viewTemplates.view_Category();
            viewTmsEventRules.Background = Brushes.WhiteSmoke;
            viewTmsEventRules.lbl_Header.Content = Properties.Language.str_liveeventpolicy;
            viewTmsEventRules.img_Header.Source = new BitmapImage(new Uri("/Images/invoice2.png", UriKind.Relative));
            foreach (var item in tmsEventRules)
            {
                Office365Checker.viewTemplates.view_Item viewTmsEventRuleItem = new Office365Checker.viewTemplates.view_Item();
                viewTmsEventRuleItem.Background = Brushes.WhiteSmoke;
                viewTmsEventRuleItem.txt_Name.Text = item.identity;
                viewTmsEventRuleItem.txt_Description.Text = item.description;
                viewTmsEventRuleItem.lbl_Label3.Content = Properties.Language.str_user1 + ":";
                // The user count is shown as text; a count of 42 gives "42".
                viewTmsEventRuleItem.txt_Text1.Text = item.userCount.ToString();

                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsEventRule = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsEventRule2 = new GridRowContent2();
                        gridTmsEventRule2.Name = property.Name;
                        gridTmsEventRule2.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsEventRule.Add(gridTmsEventRule2);
                    }
                }

                viewTmsEventRuleItem.grd_Member.ItemsSource = gridTmsEventRule;

                viewTmsEventRules.stackItems.Children.Add(viewTmsEventRuleItem);

            }
            stackContent.Children.Add(viewTmsEventRules);
        }
        /// <summary>
        /// Darstellung Teams-Intelligente Unterhaltungen
        /// </summary>
        /// <param name="aiPolicies"></param>
        private void showTmsAIPolicies(Tms_AIPolicies aiPolicies)
        {
            // AI policy area: name plus the reflected property grid, with description, text field
            // and the second and third captions collapsed.
            Office365Checker.viewTemplates.view_Category viewTmsAIPolicies = new Office365Checker.viewTemplates.view_Category();
            viewTmsAIPolicies.Background = Brushes.WhiteSmoke;
            viewTmsAIPolicies.lbl_Header.Content = Properties.Language.str_TmsAiPolicy;
            viewTmsAIPolicies.img_Header.Source = new BitmapImage(new Uri("/Images/ai.png", UriKind.Relative));
            foreach (var item in aiPolicies)
            {
                Office365Checker.viewTemplates.view_Item viewTmsAiPolicy = new Office365Checker.viewTemplates.view_Item();
                viewTmsAiPolicy.Background = Brushes.WhiteSmoke;
                viewTmsAiPolicy.txt_Name.Text = item.identity;
                viewTmsAiPolicy.txt_Description.Visibility = Visibility.Collapsed;
                viewTmsAiPolicy.txt_Text1.Visibility = Visibility.Collapsed;
                viewTmsAiPolicy.lbl_Label2.Visibility = Visibility.Collapsed;
                viewTmsAiPolicy.lbl_Label3.Visibility = Visibility.Collapsed;
                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsAiPolicy = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsAiPolicy2 = new GridRowContent2();
                        gridTmsAiPolicy2.Name = property.Name;
                        gridTmsAiPolicy2.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsAiPolicy.Add(gridTmsAiPolicy2);
                    }
                }
                viewTmsAiPolicy.grd_Member.ItemsSource = gridTmsAiPolicy;
                viewTmsAIPolicies.stackItems.Children.Add(viewTmsAiPolicy);

            }
            stackContent.Children.Add(viewTmsAIPolicies);
        }
        /// <summary>
        /// Darstellung Teams-WP-Richtlinien
        /// </summary>
        /// <param name="wpPolicies"></param>
        private void showTmsWPPolicies(Tms_WPPolicies wpPolicies)
        {
            // Same layout as the AI policies: the policy identity as name and every other property
            // as a name/value row in the grid.
            Office365Checker.viewTemplates.view_Category viewTmsWpPolicies = new Office365Checker.viewTemplates.view_Category();
            viewTmsWpPolicies.Background = Brushes.WhiteSmoke;
            viewTmsWpPolicies.lbl_Header.Content = Properties.Language.str_TmsWPPolicy;
            viewTmsWpPolicies.img_Header.Source = new BitmapImage(new Uri("/Images/location.png", UriKind.Relative));
            foreach (var item in wpPolicies)
            {
                Office365Checker.viewTemplates.view_Item viewTmsWpPolicy = new Office365Checker.viewTemplates.view_Item();
                viewTmsWpPolicy.Background = Brushes.WhiteSmoke;
                viewTmsWpPolicy.txt_Name.Text = item.identity;
                viewTmsWpPolicy.txt_Description.Visibility = Visibility.Collapsed;
                viewTmsWpPolicy.txt_Text1.Visibility = Visibility.Collapsed;
                viewTmsWpPolicy.lbl_Label2.Visibility = Visibility.Collapsed;
                viewTmsWpPolicy.lbl_Label3.Visibility = Visibility.Collapsed;
                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsWpPolicy = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsWpPolicy2 = new GridRowContent2();
                        gridTmsWpPolicy2.Name = property.Name;
                        gridTmsWpPolicy2.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsWpPolicy.Add(gridTmsWpPolicy2);
                    }
                }
                viewTmsWpPolicy.grd_Member.ItemsSource = gridTmsWpPolicy;
                viewTmsWpPolicies.stackItems.Children.Add(viewTmsWpPolicy);

            }
            stackContent.Children.Add(viewTmsWpPolicies);
        }
        /// <summary>
        /// Darstellung Teams-Besprechungsrichtlinien
        /// </summary>
        /// <param name="tmsMeetingRules"></param>
        private void showTmsMeetingRules(Tms_MeetingRules tmsMeetingRules)
        {
            // Meeting policies show description and user count as fields and the remaining
            // properties in the grid; a policy with ten further properties gets ten rows.
            Office365Checker.viewTemplates.view_Category viewTmsMeetingRules = new Office365Checker.viewTemplates.view_Category();
            viewTmsMeetingRules.Background = Brushes.WhiteSmoke;
            viewTmsMeetingRules.lbl_Header.Content = Properties.Language.str_meetingpolicies;
            viewTmsMeetingRules.img_Header.Source = new BitmapImage(new Uri("/Images/invoice1.png", UriKind.Relative));
            foreach (var item in tmsMeetingRules)
            {
                Office365Checker.viewTemplates.view_Item viewTmsMeetingRuleItem = new Office365Checker.viewTemplates.view_Item();
                viewTmsMeetingRuleItem.Background = Brushes.WhiteSmoke;
                viewTmsMeetingRuleItem.txt_Name.Text = item.identity;
                viewTmsMeetingRuleItem.txt_Description.Text = item.description;
                viewTmsMeetingRuleItem.lbl_Label3.Content = Properties.Language.str_user1+":";
                viewTmsMeetingRuleItem.txt_Text1.Text = item.userCount.ToString();

                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsMeetingRulen = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsMeetingRule = new GridRowContent2();
                        gridTmsMeetingRule.Name = property.Name;
                        gridTmsMeetingRule.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsMeetingRulen.Add(gridTmsMeetingRule);
                    }
                }

                viewTmsMeetingRuleItem.grd_Member.ItemsSource = gridTmsMeetingRulen;

                viewTmsMeetingRules.stackItems.Children.Add(viewTmsMeetingRuleItem);

            }
            stackContent.Children.Add(viewTmsMeetingRules);
        }
        /// <summary>
        /// Darstellung Teams-Messagerichtlinien
        /// </summary>
        /// <param name="tmsMsgRules"></param>
        private void showTmsMsgRules(Tms_MsgRules tmsMsgRules)
        {
            // Messaging policies use the same layout as meeting policies: identity, description
            // and user count as fields, all other properties as grid rows.
            Office365Checker.viewTemplates.view_Category viewTmsMsgRules = new Office365Checker.viewTemplates.view_Category();
            viewTmsMsgRules.Background = Brushes.WhiteSmoke;
            viewTmsMsgRules.lbl_Header.Content = Properties.Language.str_messagepolicy;
            viewTmsMsgRules.img_Header.Source = new BitmapImage(new Uri("/Images/invoice.png", UriKind.Relative));
            foreach (var item in tmsMsgRules)
            {
                Office365Checker.viewTemplates.view_Item viewTmsMsgRuleItem = new Office365Checker.viewTemplates.view_Item();
                viewTmsMsgRuleItem.Background = Brushes.WhiteSmoke;
                viewTmsMsgRuleItem.txt_Name.Text = item.identity;
                viewTmsMsgRuleItem.txt_Description.Text = item.description;
                viewTmsMsgRuleItem.lbl_Label3.Content = Properties.Language.str_user1 + ":";
                viewTmsMsgRuleItem.txt_Text1.Text = item.userCount.ToString();

                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsMsgRulen = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsMsgRule = new GridRowContent2();
                        gridTmsMsgRule.Name = property.Name;
                        gridTmsMsgRule.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsMsgRulen.Add(gridTmsMsgRule);
                    }
                }

                viewTmsMsgRuleItem.grd_Member.ItemsSource = gridTmsMsgRulen;

                viewTmsMsgRules.stackItems.Children.Add(viewTmsMsgRuleItem);

            }
            stackContent.Children.Add(viewTmsMsgRules);
        }
        /// <summary>
        /// Darstellung Event-Eventrichtlinien
        /// </summary>
        /// <param name="policies"></param>
        private void showTmsEventPolicies(Tms_EventPolicies policies)
        {
            // The description stays visible, while the third caption and the text field are
            // collapsed. A userCount property is left out of the grid but also not shown anywhere
            // else.
            Office365Checker.viewTemplates.view_Category viewTmsPolicies = new Office365Checker.viewTemplates.view_Category();
            viewTmsPolicies.Background = Brushes.WhiteSmoke;
            viewTmsPolicies.lbl_Header.Content = Properties.Language.str_WebinarPolicies;
            viewTmsPolicies.img_Header.Source = new BitmapImage(new Uri("/Images/invoice3.png", UriKind.Relative));
            foreach (var item in policies)
            {
                Office365Checker.viewTemplates.view_Item viewTmsPolicy = new Office365Checker.viewTemplates.view_Item();
                viewTmsPolicy.Background = Brushes.WhiteSmoke;
                viewTmsPolicy.txt_Name.Text = item.identity;
                viewTmsPolicy.txt_Description.Text = item.description;
                viewTmsPolicy.lbl_Label3.Visibility = Visibility.Collapsed;
                viewTmsPolicy.txt_Text1.Visibility = Visibility.Collapsed;
                PropertyInfo[] properties = item.GetType().GetProperties();
                GridContent2 gridTmsPolicy = new GridContent2();
                foreach (var property in properties)
                {
                    if ((property.Name != "identity") && (property.Name != "description") && (property.Name != "userCount"))
                    {
                        GridRowContent2 gridTmsPolicy2 = new GridRowContent2();
                        gridTmsPolicy2.Name = property.Name;
                        gridTmsPolicy2.Wert = (property.GetValue(item) != null) ? property.GetValue(item).ToString() : "";
                        gridTmsPolicy.Add(gridTmsPolicy2);
                    }
                }
                viewTmsPolicy.grd_Member.ItemsSource = gridTmsPolicy;
                viewTmsPolicies.stackItems.Children.Add(viewTmsPolicy);
            }
            stackContent.Children.Add(viewTmsPolicies);
        }
        /// <summary>
        /// Darstellung von Teams Info
        /// </summary>
        /// <param name="tmsInfo"></param>
        private void showTmsInfo(Tms_Info tmsInfo)
        {
            // Teams info reuses the info panel: the name row shows the Teams name, all other
            // captions are emptied or hidden, and their value labels are left unset.
            view_AADInfo viewTmsInfo = new view_AADInfo();
            viewTmsInfo.img_Header.Source = new BitmapImage(new Uri("/Images/teams.png", UriKind.Relative));
            viewTmsInfo.lbl_Header.Content = "Teams";
            viewTmsInfo.Background = Brushes.WhiteSmoke;
            viewTmsInfo.lbl_name.Content = tmsInfo.name;
            viewTmsInfo.lbl_LabelStreet.Content = "";
            viewTmsInfo.lbl_LabelCountry.Content = "";
            viewTmsInfo.lbl_LabelTelephone.Visibility = Visibility.Hidden;
            viewTmsInfo.lbl_LabelCity.Visibility = Visibility.Hidden;
            viewTmsInfo.lbl_LabelPrivacy.Content = "";
            viewTmsInfo.lbl_LabelURl.Content = "";
            viewTmsInfo.lbl_LAbelUser.Content = "";
            stackContent.Children.Add(viewTmsInfo);
        }
        /// <summary>
        /// Darstellung Compliance-Aufzeichnung
        /// </summary>
        /// <param name="tmsCallRecordings"></param>
        private void showTmsCompRecordings(Tms_CompRecordings tmsCallRecordings)
        {
            // Two name/value rows show the enabled and warn-user flags as localized enabled or
            // disabled text; the recording applications go into the text field.
            Office365Checker.viewTemplates.view_Category viewTmsMeetingRules = new Office365Checker.viewTemplates.view_Category();
            viewTmsMeetingRules.Background = Brushes.WhiteSmoke;
            viewTmsMeetingRules.lbl_Header.Content = Properties.Language.str_TmsCompRecording;
            viewTmsMeetingRules.img_Header.Source = new BitmapImage(new Uri("/Images/record.png", UriKind.Relative));
            foreach (var item in tmsCallRecordings)
            {
                Office365Checker.viewTemplates.view_Item viewTmsCallRecodingItem = new Office365Checker.viewTemplates.view_Item();
                viewTmsCallRecodingItem.Background = Brushes.WhiteSmoke;
                viewTmsCallRecodingItem.txt_Name.Text = item.identity;
                viewTmsCallRecodingItem.txt_Description.Text = item.description;
                viewTmsCallRecodingItem.lbl_Label3.Content = "Recording App:";
                viewTmsCallRecodingItem.txt_Text1.Text = item.applications;

                GridContent2 gridTmsCallRecodings = new GridContent2();
                GridRowContent2 gridTmsCallRecoding = new GridRowContent2();
                gridTmsCallRecoding.Name = "Enabled";
                gridTmsCallRecoding.Wert = item.enabled ? Properties.Language.str_enabled : Properties.Language.str_disabled;
                gridTmsCallRecodings.Add(gridTmsCallRecoding);
                GridRowContent2 gridTmsCallRecoding1 = new GridRowContent2();
                gridTmsCallRecoding1.Name = "WarnUserOnRemoval";
                gridTmsCallRecoding1.Wert = item.warnUser ? Properties.Language.str_enabled : Properties.Language.str_disabled;
                gridTmsCallRecodings.Add(gridTmsCallRecoding1);
                viewTmsCallRecodingItem.grd_Member.ItemsSource = gridTmsCallRecodings;

                viewTmsMeetingRules.stackItems.Children.Add(viewTmsCallRecodingItem);

            }
            stackContent.Children.Add(viewTmsMeetingRules);
        }
        /// <summary>
        /// Darstellung Audit-Log
        /// </summary>
        /// <param name="auditLogs"></param>
        private void showAuditLogs(AuditLogs auditLogs)
        {
            Office365Checker.viewTemplates.view_Category viewAuditlogs = new Office365Checker.viewTemplates.view_Category();
            viewAuditlogs.Background = Brushes.NavajoWhite;
            viewAuditlogs.lbl_Header.Content = "Audit Logs";
            viewAuditlogs.img_Header.Source = new BitmapImage(new Uri("/Images/ice.png", UriKind.Relative));
            foreach (var item in auditLogs)
            {
                Office365Checker.viewTemplates.view_Item viewAuditlogsItem = new Office365Checker.viewTemplates.view_Item();
                viewAuditlogsItem.Background = Brushes.NavajoWhite;
                viewAuditlogsItem.txt_Name.Text = item.name;
                // Four record names get the warning icon. The comparison is exact and
                // case-sensitive, so other spellings show no icon. The | operator evaluates all
                // four comparisons, which makes no difference for string equality.
                if ((item.name == "AeD") | (item.name == "DataInsightsRestApiAudit") | (item.name == "Discovery") | (item.name == "SecurityComplianceCenterEOPCmdlet"))
                {
                    viewAuditlogsItem.img_warning.Visibility = Visibility.Visible;
                }
                viewAuditlogsItem.txt_Description.Text = item.Group;
                viewAuditlogsItem.lbl_Label3.Content = "Anzahl";
                // The count is shown as text and the grid is collapsed, so each entry consists
                // only of name, group and number.
                viewAuditlogsItem.txt_Text1.Text = item.Count.ToString();
                viewAuditlogsItem.grd_Member.Visibility = Visibility.Collapsed;
                viewAuditlogs.stackItems.Children.Add(viewAuditlogsItem);

            }
            stackContent.Children.Add(viewAuditlogs);
        }
        /// <summary>
        /// Darstellung der Viva-Info
        /// </summary>
        /// <param name="info"></param>
        private void showVivaInfo(Viva_Info info)
        {
            // Viva info reuses the info panel in the same way as the Teams info, with a Tan
            // background and only the name row filled.
            view_AADInfo viewVivaInfo = new view_AADInfo();
            viewVivaInfo.img_Header.Source = new BitmapImage(new Uri("/Images/Viva1.png", UriKind.Relative));
            viewVivaInfo.lbl_Header.Content = "Microsoft Viva";
            viewVivaInfo.Background = Brushes.Tan;
            viewVivaInfo.lbl_name.Content = info.name;
            viewVivaInfo.lbl_LabelStreet.Content = "";
            viewVivaInfo.lbl_LabelCountry.Content = "";
            viewVivaInfo.lbl_LabelTelephone.Visibility = Visibility.Hidden;
            viewVivaInfo.lbl_LabelCity.Visibility = Visibility.Hidden;
            viewVivaInfo.lbl_LabelPrivacy.Content = "";
            viewVivaInfo.lbl_LabelURl.Content = "";
            viewVivaInfo.lbl_LAbelUser.Content = "";
            stackContent.Children.Add(viewVivaInfo);
        }
        /// <summary>
        /// Darstellung AuditLog neu
        /// </summary>
        /// <param name="auditlog"></param>
        private void showAuditLogsNew(AuditLogNew auditlog)
        {

            // One item per record type, with every field except the name collapsed; the grid binds
            // the type's operations directly.
            Office365Checker.viewTemplates.view_Category viewAuditLog = new Office365Checker.viewTemplates.view_Category();
            viewAuditLog.Background = Brushes.NavajoWhite;
            viewAuditLog.lbl_Header.Content = "AuditLogs";
            viewAuditLog.img_Header.Source = new BitmapImage(new Uri("/Images/ice.png", UriKind.Relative));
           
            foreach (var item in auditlog)
            {
                Office365Checker.viewTemplates.view_Item viewItem = new Office365Checker.viewTemplates.view_Item();
                viewItem.Background = Brushes.NavajoWhite;
                viewItem.txt_Description.Visibility = Visibility.Collapsed;
                viewItem.txt_Text1.Visibility = Visibility.Collapsed;
                viewItem.lbl_Label2.Visibility = Visibility.Collapsed;
                viewItem.lbl_Label3.Visibility = Visibility.Collapsed;
                viewItem.txt_Name.Text = item.RecordType;
                viewItem.grd_Member.ItemsSource = item.Operations;
                viewAuditLog.stackItems.Children.Add(viewItem);

            }
            stackContent.Children.Add(viewAuditLog);
          
        }
        /// <summary>
        /// Darstelung Viva-Rollen
        /// </summary>
        /// <param name="roles"></param>
        private void showVivaRoles(Viva_Roles roles)
        {
            Office365Checker.viewTemplates.view_Category viewVivaRoles = new Office365Checker.viewTemplates.view_Category();
            viewVivaRoles.Background = Brushes.Tan;
            viewVivaRoles.lbl_Header.Content = "Viva Insights "+Properties.Language.str_permissions;
            viewVivaRoles.img_Header.Source = new BitmapImage(new Uri("/Images/VivaInsights.png", UriKind.Relative));
            foreach (var item in roles)
            {
                Office365Checker.viewTemplates.view_Item viewVivaRoleItem = new Office365Checker.viewTemplates.view_Item();
                viewVivaRoleItem.Background = Brushes.Tan;
                viewVivaRoleItem.txt_Name.Text = item.displayName;
                if (!item.isEnabled)
                {
                    viewVivaRoleItem.txt_Name.Text = viewVivaRoleItem.txt_Name.Text;
                }
                viewVivaRoleItem.txt_Description.Text = item.description;
                viewVivaRoleItem.lbl_Label3.Content = Properties.Language.str_member;
                viewVivaRoleItem.txt_Text1.Text = "";
                // A null member list leaves the grid visible but empty and the text field blank.
                // An empty list collapses the grid and shows the none text.
                if (item.members != null)
                {
                    if (item.members.Count() != 0)
                    {
                        viewVivaRoleItem.grd_Member.ItemsSource = item.members;
                    }
                    else
                    {
                        viewVivaRoleItem.grd_Member.Visibility = Visibility.Collapsed;
                        viewVivaRoleItem.txt_Text1.Text = Properties.Language.str_none;
                    }
                }
                    
                viewVivaRoles.stackItems.Children.Add(viewVivaRoleItem);

            }
            stackContent.Children.Add(viewVivaRoles);
        }
        /// <summary>
        /// Darstellung MSCommerce
        /// </summary>
        /// <param name="policies"></param>
        private void showMSCommerce(SSP_Policies policies)
        {
            // A single item with every field collapsed except the grid, which binds the whole
            // policy collection, so each policy is one grid row.
            Office365Checker.viewTemplates.view_Category viewMsCommercePolicies = new Office365Checker.viewTemplates.view_Category();
            viewMsCommercePolicies.Background = Brushes.Goldenrod;
            viewMsCommercePolicies.lbl_Header.Content = Properties.Language.str_MSCommerce;
            viewMsCommercePolicies.img_Header.Source = new BitmapImage(new Uri("/Images/ssp.png", UriKind.Relative));
                Office365Checker.viewTemplates.view_Item viewMsCommercePolicie = new Office365Checker.viewTemplates.view_Item();
                viewMsCommercePolicie.Background = Brushes.Goldenrod;
                viewMsCommercePolicie.txt_Name.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.txt_Description.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.lbl_Label1.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.lbl_Label2.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.lbl_Label3.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.txt_Text1.Visibility = Visibility.Collapsed;
                viewMsCommercePolicie.grd_Member.ItemsSource = policies;
                   viewMsCommercePolicie.grd_Member.Visibility = Visibility.Visible;
                viewMsCommercePolicies.stackItems.Children.Add(viewMsCommercePolicie);
            stackContent.Children.Add(viewMsCommercePolicies);
        }
        /// <summary>
        /// Darstellung OrgInfo
        /// </summary>
        /// <param name="info"></param>
        private void showOrgInfo(Office365Checker.Org_Info info)
        {
            // The organisation's name goes into the name field, and notification language,
            // technical contact, privacy contact and privacy statement address into a four-line
            // description. Captions, text field and grid are collapsed.
            Office365Checker.viewTemplates.view_Category viewOrgInfo = new Office365Checker.viewTemplates.view_Category();
            viewOrgInfo.Background = Brushes.Honeydew;
            viewOrgInfo.lbl_Header.Content = Properties.Language.str_OrgSettings;
            viewOrgInfo.img_Header.Source = new BitmapImage(new Uri("/Images/org.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrgInfoItem = new Office365Checker.viewTemplates.view_Item();
            viewOrgInfoItem.Background = Brushes.Honeydew;
            viewOrgInfoItem.txt_Name.Text = info.displayname;
            viewOrgInfoItem.txt_Description.Text = "NotificationLanguage: " + info.notificationLanguage + System.Environment.NewLine+ "TechnicalContact: " + info.technicalContact + System.Environment.NewLine+ "GlobalPrivacyContact: " + info.globalPrivacyContact + System.Environment.NewLine+ "PrivacyStatementURL: " + info.privacyStatementURL;
            viewOrgInfoItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrgInfoItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrgInfoItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrgInfoItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrgInfoItem.grd_Member.Visibility = Visibility.Collapsed;
            viewOrgInfo.stackItems.Children.Add(viewOrgInfoItem);
            
            stackContent.Children.Add(viewOrgInfo);
        }
        /// <summary>
        /// Datenspeicherort
        /// </summary>
        /// <param name="info"></param>
        private void showOrgLocation(Office365Checker.Org_Location info)
        {
            // Seven rows, one per service: the row name is the service's display name taken from
            // the data, and the value is its data location. ItemGrid rows 0 and 2 get zero height,
            // while row 1 stays.
            Office365Checker.viewTemplates.view_Category viewOrg_Location = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Location.Background = Brushes.Honeydew;
            viewOrg_Location.lbl_Header.Content = "Data Location";
            viewOrg_Location.img_Header.Source = new BitmapImage(new Uri("/Images/globe.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_LocationItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_LocationItem.Background = Brushes.Honeydew;
            viewOrg_LocationItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_LocationItem.txt_Description.Visibility = Visibility.Visible;
            // isDataLocationPartial is shown behind the Multi-Geo caption as its ToString text.
            viewOrg_LocationItem.txt_Description.Text = "Multi-Geo: " + info.isDataLocationPartial;
            viewOrg_LocationItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_LocationItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_LocationItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_LocationItem.txt_Text1.Visibility = Visibility.Collapsed;
            GridContent2 gridOrg_Location2 = new GridContent2();
            GridRowContent2 gridOrg_Location3 = new GridRowContent2();
            gridOrg_Location3.Name = info.exoDisplayName;
            gridOrg_Location3.Wert = info.exoDataLocation;
            gridOrg_Location2.Add(gridOrg_Location3);
            GridRowContent2 gridOrg_Location4 = new GridRowContent2();
            gridOrg_Location4.Name = info.spoDisplayName;
            gridOrg_Location4.Wert = info.spoDataLocation; 
            gridOrg_Location2.Add(gridOrg_Location4);
            GridRowContent2 gridOrg_Location5 = new GridRowContent2();
            gridOrg_Location5.Name = info.teamsDisplayName;
            gridOrg_Location5.Wert = info.teamsDataLocation;
            gridOrg_Location2.Add(gridOrg_Location5);
            GridRowContent2 gridOrg_Location6 = new GridRowContent2();
            gridOrg_Location6.Name = info.EOPDisplayName;
            gridOrg_Location6.Wert = info.EOPDataLocation;
            gridOrg_Location2.Add(gridOrg_Location6);
            GridRowContent2 gridOrg_Location7 = new GridRowContent2();
            gridOrg_Location7.Name = info.VivaTopicDisplayName;
            gridOrg_Location7.Wert = info.VivaTopicDataLocation;
            gridOrg_Location2.Add(gridOrg_Location7);
            GridRowContent2 gridOrg_Location8 = new GridRowContent2();
            gridOrg_Location8.Name = info.VivaConnDisplayName;
            gridOrg_Location8.Wert = info.VivaConnDataLocation;
            gridOrg_Location2.Add(gridOrg_Location8);
            GridRowContent2 gridOrg_Location9 = new GridRowContent2();
            gridOrg_Location9.Name = info.OneDriveDisplayName;
            gridOrg_Location9.Wert = info.OneDriveDataLocation;
            gridOrg_Location2.Add(gridOrg_Location9);
            viewOrg_LocationItem.grd_Member.ItemsSource = gridOrg_Location2;
            viewOrg_LocationItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_LocationItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_LocationItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_Location.stackItems.Children.Add(viewOrg_LocationItem);
            stackContent.Children.Add(viewOrg_Location);
        }
        /// <summary>
        /// Darstellung OrgLicenses
        /// </summary>
        /// <param name="licenses"></param>
        private void showOrgLicenses(Office365Checker.Org_Licenses licenses)
        {
            // Only the grid remains: rows 0 to 2 of ItemGrid get zero height, the fields are
            // collapsed, and the grid binds the whole licenses object, one license per row.
            Office365Checker.viewTemplates.view_Category viewOrgLicenses = new Office365Checker.viewTemplates.view_Category();
            viewOrgLicenses.Background = Brushes.Honeydew;
            viewOrgLicenses.lbl_Header.Content = Properties.Language.str_Licenses;
            viewOrgLicenses.img_Header.Source = new BitmapImage(new Uri("/Images/lizenz.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrgLicensesItem = new Office365Checker.viewTemplates.view_Item();
            viewOrgLicensesItem.Background = Brushes.Honeydew;
            viewOrgLicensesItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.txt_Description.Visibility = Visibility.Visible;
            viewOrgLicensesItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrgLicensesItem.grd_Member.ItemsSource = licenses;
            viewOrgLicensesItem.grd_Member.Visibility = Visibility.Visible;
            viewOrgLicensesItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrgLicensesItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrgLicensesItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrgLicenses.stackItems.Children.Add(viewOrgLicensesItem);
            stackContent.Children.Add(viewOrgLicenses);
        }
        /// <summary>
        /// Darstellung GraphDataConnect
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgGraph(Office365Checker.Org_GraphDataConnect graph)
        {
            // Graph Data Connect area with the same grid-only layout. The parsed object is
            // assigned as ItemsSource, so it is a collection and each of its elements becomes one
            // grid row.
            Office365Checker.viewTemplates.view_Category viewOrg_Graph = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Graph.Background = Brushes.Honeydew;
            viewOrg_Graph.lbl_Header.Content = "Graph Data Connect";
            viewOrg_Graph.img_Header.Source = new BitmapImage(new Uri("/Images/graph.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_GraphItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_GraphItem.Background = Brushes.Honeydew;
            viewOrg_GraphItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_GraphItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_GraphItem.grd_Member.ItemsSource = graph;
            viewOrg_GraphItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_GraphItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_GraphItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_GraphItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Graph.stackItems.Children.Add(viewOrg_GraphItem);
            stackContent.Children.Add(viewOrg_Graph);
        }
        /// <summary>
        /// Darstellung OrgReports
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgReports(Office365Checker.Org_Reports graph)
        {
            // Organisation reports area: the grid-only layout again, with the localized reports
            // caption and the books icon that the Exchange journal area also uses.
            Office365Checker.viewTemplates.view_Category viewOrg_Reports = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Reports.Background = Brushes.Honeydew;
            viewOrg_Reports.lbl_Header.Content = Properties.Language.str_OrgReports;
            viewOrg_Reports.img_Header.Source = new BitmapImage(new Uri("/Images/books.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_ReportsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_ReportsItem.Background = Brushes.Honeydew;
            viewOrg_ReportsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_ReportsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_ReportsItem.grd_Member.ItemsSource = graph;
            viewOrg_ReportsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_ReportsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_ReportsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_ReportsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Reports.stackItems.Children.Add(viewOrg_ReportsItem);
            stackContent.Children.Add(viewOrg_Reports);
        }
        /// <summary>
        /// Darstellung OrgAnalytics
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgAnalytics(Office365Checker.Org_Analytics graph)
        {
            // Analytics area in the same grid-only layout; the header text is fixed rather than
            // localized.
            Office365Checker.viewTemplates.view_Category viewOrg_Analytics = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Analytics.Background = Brushes.Honeydew;
            viewOrg_Analytics.lbl_Header.Content = "MyAnalytics";
            viewOrg_Analytics.img_Header.Source = new BitmapImage(new Uri("/Images/myanalytics.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_AnalyticsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_AnalyticsItem.Background = Brushes.Honeydew;
            viewOrg_AnalyticsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_AnalyticsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_AnalyticsItem.grd_Member.ItemsSource = graph;
            viewOrg_AnalyticsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_AnalyticsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_AnalyticsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_AnalyticsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Analytics.stackItems.Children.Add(viewOrg_AnalyticsItem);
            stackContent.Children.Add(viewOrg_Analytics);
        }
        /// <summary>
        /// Darstellung OrgBookings
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgBookings(Office365Checker.Org_Bookings graph)
        {
            // Bookings area in the grid-only layout; zeroing rows 0 to 2 of ItemGrid hides
            // everything above the grid, so only the header and the rows of the parsed object are
            // shown.
            Office365Checker.viewTemplates.view_Category viewOrg_Bookings = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Bookings.Background = Brushes.Honeydew;
            viewOrg_Bookings.lbl_Header.Content = "Bookings";
            viewOrg_Bookings.img_Header.Source = new BitmapImage(new Uri("/Images/bookings.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_BookingsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_BookingsItem.Background = Brushes.Honeydew;
            viewOrg_BookingsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_BookingsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_BookingsItem.grd_Member.ItemsSource = graph;
            viewOrg_BookingsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_BookingsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_BookingsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_BookingsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Bookings.stackItems.Children.Add(viewOrg_BookingsItem);
            stackContent.Children.Add(viewOrg_Bookings);
        }
        /// <summary>
        /// Darstellung OrgForms
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgForms(Office365Checker.Org_Forms graph)
        {
            // Forms area in the same layout: every element of the parsed collection becomes a row,
            // and the item's own fields stay collapsed.
            Office365Checker.viewTemplates.view_Category viewOrg_Forms = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Forms.Background = Brushes.Honeydew;
            viewOrg_Forms.lbl_Header.Content = "Forms";
            viewOrg_Forms.img_Header.Source = new BitmapImage(new Uri("/Images/forms.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_FormsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_FormsItem.Background = Brushes.Honeydew;
            viewOrg_FormsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_FormsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_FormsItem.grd_Member.ItemsSource = graph;
            viewOrg_FormsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_FormsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_FormsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_FormsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Forms.stackItems.Children.Add(viewOrg_FormsItem);
            stackContent.Children.Add(viewOrg_Forms);
        }
        /// <summary>
        /// Darstellung OrgCortana
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgCortana(Office365Checker.Org_Cortana graph)
        {
            // Cortana area in the same grid-only layout, with a fixed header text and its own
            // icon.
            Office365Checker.viewTemplates.view_Category viewOrg_Cortana = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Cortana.Background = Brushes.Honeydew;
            viewOrg_Cortana.lbl_Header.Content = "Cortana";
            viewOrg_Cortana.img_Header.Source = new BitmapImage(new Uri("/Images/cortana.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_CortanaItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_CortanaItem.Background = Brushes.Honeydew;
            viewOrg_CortanaItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_CortanaItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_CortanaItem.grd_Member.ItemsSource = graph;
            viewOrg_CortanaItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_CortanaItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_CortanaItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_CortanaItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Cortana.stackItems.Children.Add(viewOrg_CortanaItem);
            stackContent.Children.Add(viewOrg_Cortana);
        }
        /// <summary>
        /// Darstellung OrgItemInsights
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgItemInsights(Office365Checker.Org_ItemInsights graph)
        {
            // Item insights area in the grid-only layout, headed by the localized item insights
            // caption.
            Office365Checker.viewTemplates.view_Category viewOrg_ItemInsights = new Office365Checker.viewTemplates.view_Category();
            viewOrg_ItemInsights.Background = Brushes.Honeydew;
            viewOrg_ItemInsights.lbl_Header.Content = Properties.Language.str_ItemInsights;
            viewOrg_ItemInsights.img_Header.Source = new BitmapImage(new Uri("/Images/itemsinsight.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_ItemInsightsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_ItemInsightsItem.Background = Brushes.Honeydew;
            viewOrg_ItemInsightsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_ItemInsightsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_ItemInsightsItem.grd_Member.ItemsSource = graph;
            viewOrg_ItemInsightsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_ItemInsightsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_ItemInsightsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_ItemInsightsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_ItemInsights.stackItems.Children.Add(viewOrg_ItemInsightsItem);
            stackContent.Children.Add(viewOrg_ItemInsights);
        }
        /// <summary>
        /// Darstellung OrgMeetingInsights
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgMeetingInsights(Office365Checker.Org_MeetingInsights graph)
        {
            // Meeting insights area in the same layout; the grid binds the parsed object directly,
            // so its columns follow the element type's properties as the grid template presents
            // them.
            Office365Checker.viewTemplates.view_Category viewOrg_MeetingInsights = new Office365Checker.viewTemplates.view_Category();
            viewOrg_MeetingInsights.Background = Brushes.Honeydew;
            viewOrg_MeetingInsights.lbl_Header.Content = Properties.Language.str_MeetingInsights;
            viewOrg_MeetingInsights.img_Header.Source = new BitmapImage(new Uri("/Images/meetinginsights.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_MeetingInsightsItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_MeetingInsightsItem.Background = Brushes.Honeydew;
            viewOrg_MeetingInsightsItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_MeetingInsightsItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_MeetingInsightsItem.grd_Member.ItemsSource = graph;
            viewOrg_MeetingInsightsItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_MeetingInsightsItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_MeetingInsightsItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_MeetingInsightsItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_MeetingInsights.stackItems.Children.Add(viewOrg_MeetingInsightsItem);
            stackContent.Children.Add(viewOrg_MeetingInsights);
        }
        /// <summary>
        /// Darstellung OrgLockbox
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgLockbox(Office365Checker.Org_Lockbox graph)
        {
            // Lockbox area in the grid-only layout, separate from the lockbox flag shown in the
            // Exchange info panel.
            Office365Checker.viewTemplates.view_Category viewOrg_Lockbox = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Lockbox.Background = Brushes.Honeydew;
            viewOrg_Lockbox.lbl_Header.Content = "Lockbox";
            viewOrg_Lockbox.img_Header.Source = new BitmapImage(new Uri("/Images/lockbox.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_LockboxItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_LockboxItem.Background = Brushes.Honeydew;
            viewOrg_LockboxItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_LockboxItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_LockboxItem.grd_Member.ItemsSource = graph;
            viewOrg_LockboxItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_LockboxItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_LockboxItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_LockboxItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Lockbox.stackItems.Children.Add(viewOrg_LockboxItem);
            stackContent.Children.Add(viewOrg_Lockbox);
        }
        /// <summary>
        /// Darstellung OrgProductivity
        /// </summary>
        /// <param name="graph"></param>
        private void showOrgProductivity(Office365Checker.Org_Productivity graph)
        {

            // Productivity area, last of the Org_ builders, in the same grid-only layout with the
            // localized productivity caption.
            Office365Checker.viewTemplates.view_Category viewOrg_Productivity = new Office365Checker.viewTemplates.view_Category();
            viewOrg_Productivity.Background = Brushes.Honeydew;
            viewOrg_Productivity.lbl_Header.Content = Properties.Language.str_OrgProductivity;
            viewOrg_Productivity.img_Header.Source = new BitmapImage(new Uri("/Images/productivity.png", UriKind.Relative));
            Office365Checker.viewTemplates.view_Item viewOrg_ProductivityItem = new Office365Checker.viewTemplates.view_Item();
            viewOrg_ProductivityItem.Background = Brushes.Honeydew;
            viewOrg_ProductivityItem.txt_Name.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.txt_Description.Visibility = Visibility.Visible;
            viewOrg_ProductivityItem.txt_Description.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.lbl_Label1.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.lbl_Label2.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.lbl_Label3.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.txt_Text1.Visibility = Visibility.Collapsed;
            viewOrg_ProductivityItem.grd_Member.ItemsSource = graph;
            viewOrg_ProductivityItem.grd_Member.Visibility = Visibility.Visible;
            viewOrg_ProductivityItem.ItemGrid.RowDefinitions[0].MaxHeight = 0;
            viewOrg_ProductivityItem.ItemGrid.RowDefinitions[1].MaxHeight = 0;
            viewOrg_ProductivityItem.ItemGrid.RowDefinitions[2].MaxHeight = 0;
            viewOrg_Productivity.stackItems.Children.Add(viewOrg_ProductivityItem);
            stackContent.Children.Add(viewOrg_Productivity);
        }
        private void sizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the scroll area 142 units shorter than the control's new height; a control
            // height of 800 gives a scroll area of 658.
            scrollViewer.Height = e.NewSize.Height - 142;
        }
    }
}
