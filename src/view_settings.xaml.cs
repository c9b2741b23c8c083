/*
 * Shows and saves the application's settings, which live in the shared App.Settings string
 * dictionary and are mirrored row by row in the SQLite Settings table through the shared
 * connection App.DBconn. getSettings fills the dictionary from the table. The constructor then
 * reads it, so it expects keys such as AuditUser, Printer, useProxy, useMFA, Restricted and
 * Version to be present already. Each save handler writes the new value to the dictionary and to
 * its table row, opening the connection first if needed. A two-stage locked-mode workflow first
 * checks a login through a PowerShell runspace, then writes an encrypted export file containing
 * the user hash, password and restriction choices.
 */
using Microsoft.Data.Sqlite;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace Office365Checker
{
    public partial class view_Settings : UserControl
    {
        /// <summary>
        /// Localizes the static captions, builds the navigation strip and then loads the current
        /// values into the controls.
        /// </summary>
        public view_Settings()
        {
            // InitializeComponent has to run first, because every named control used below is null
            // until the markup has been loaded.
            InitializeComponent();
            groupBox1.Header = Properties.Language.str_data;
            label0.Content = Properties.Language.str_user;
            textBlock8.Text = Properties.Language.btn_save;            
            textBlock81.Text = Properties.Language.btn_save;
            textBlockx.Text = Properties.Language.btn_save;
            groupBox2.Header = Properties.Language.str_devices;
            chk_Drucker.Content = Properties.Language.str_printer;
            Label0.Content = Properties.Language.str_dbversion;


            grp_locked.Header = Properties.Language.str_locked;
            lbl_Field.Content = Properties.Language.str_Field;
            lbl_Value.Content = Properties.Language.str_Value;

            // The navigation must be built before showSettings, because showSettings can throw on
            // a missing dictionary key and would otherwise leave the strip empty.
            fillCommands();
            showSettings();
   

        }

        /// <summary>
        /// Adds six cmdItem tiles to cmdContainer in a fixed order: general, database, PowerShell,
        /// Graph, certificate and license. Each tile's Tag holds a fixed identifier that stays the
        /// same whatever the localized caption is. Each Click handler swaps the main window's
        /// content for the matching view.
        /// </summary>
        public void fillCommands()
        {
            cmdItem db = new cmdItem();
            db.tb_command.Text = Properties.Language.btn_general;
            db.tb_command.Tag = "Allgemein";
            db.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/settings.png", System.UriKind.Relative));
            // The general tile goes back to this same view, through button2_Click.
            db.button1.Click += new RoutedEventHandler(this.button2_Click);
            this.cmdContainer.Children.Add(db);

            cmdItem db2 = new cmdItem();
            db2.tb_command.Text = Properties.Language.btn_data;
            db2.tb_command.Tag = "Datenbank";
            db2.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/db.png", System.UriKind.Relative));
            db2.button1.Click += new RoutedEventHandler(this.button1_Click);
            this.cmdContainer.Children.Add(db2);

            cmdItem db3 = new cmdItem();
            db3.tb_command.Text = "PS";
            db3.tb_command.Tag = "PowerShell";
            db3.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/electricity.png", System.UriKind.Relative));
            db3.button1.Click += new RoutedEventHandler(this.ps_Click);
            this.cmdContainer.Children.Add(db3);

            cmdItem db4 = new cmdItem();
            db4.tb_command.Text = "Graph";
            db4.tb_command.Tag = "Graph";
            db4.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/graph.png", System.UriKind.Relative));
            db4.button1.Click += new RoutedEventHandler(this.graph_Click);
            this.cmdContainer.Children.Add(db4);

            cmdItem db5 = new cmdItem();
            db5.tb_command.Text = "Cert";
            db5.tb_command.Tag = "Cert";
            db5.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/cert1.png", System.UriKind.Relative));
            db5.button1.Click += new RoutedEventHandler(this.cert_Click);
            this.cmdContainer.Children.Add(db5);

            cmdItem db6 = new cmdItem();
            db6.tb_command.Text = Properties.Language.btn_license;
            db6.tb_command.Tag = "Lizenz";
            db6.image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/lizenz.png", System.UriKind.Relative));
            db6.button1.Click += new RoutedEventHandler(this.lic_Click);
            this.cmdContainer.Children.Add(db6);
        }

        /// <summary>
        /// All the navigation handlers below use the same pattern: create a new view and assign it
        /// to mainContainer. The "as MainWindow" cast gives null, and the assignment then throws,
        /// if the application's main window is not a MainWindow.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_PS pw = new view_Setting_PS();
            (System.Windows.Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }

        private void graph_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_Graph pw = new view_Setting_Graph();
            (System.Windows.Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }

        private void lic_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_Lic pw = new view_Settings_Lic();
            (System.Windows.Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_DB pw = new view_Settings_DB();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }

        /// <summary>
        /// Creates a fresh view_Settings instead of reusing this one, so the controls reload from
        /// App.Settings and any unsaved edits in the form are dropped.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            view_Settings pw = new view_Settings();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }

        private void cert_Click(object sender, RoutedEventArgs e)
        {
            view_SettingsCert pw = new view_SettingsCert();
            (System.Windows.Application.Current.MainWindow as MainWindow).mainContainer.Content = pw;
        }
        
        
        /// <summary>
        /// Reloads App.Settings from every row of the Settings table, using column 1 as the key and
        /// column 2 as the value. Reading by ordinal means the table's column order must keep those
        /// positions.
        /// </summary>
        public static void getSettings()
        {
            SqliteCommand sql = new SqliteCommand("", App.DBconn);
            sql.CommandText = "SELECT * FROM Settings";

            // App.DBconn is shared and may have been left closed, so each database method here
            // opens it on demand and never closes it.
            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }

            SqliteDataReader sq = sql.ExecuteReader();
            // The dictionary is cleared only when the table has rows, so an empty table leaves the
            // previously loaded settings in place rather than an empty dictionary.
            if (sq.HasRows)
            {
                App.Settings.Clear();
                while (sq.Read())
                {
                    App.Settings.Add(sq.GetString(1), sq.GetString(2));
                }
            }
        }

        /// <summary>
        /// Copies the dictionary values into the controls and sets the captions of the locked-mode
        /// and restriction controls.
        /// </summary>
        private void showSettings()
        {
            txt_User.Text = App.Settings["AuditUser"];
            cb_Drucker.Text = App.Settings["Printer"];

            // Any stored value other than exactly "0" counts as on. So "1", but also an empty
            // string, checks the box.
            if (App.Settings["useProxy"] == "0")
            {
                chk_Proxy.IsChecked = false;
            }
            else
            {
                chk_Proxy.IsChecked = true;
            }



            if (App.Settings["useMFA"] == "0")
            {
                chk_MFA.IsChecked = false;
            }
            else
            {
                chk_MFA.IsChecked = true;
            }


            lbl_Account.Content = Properties.Language.str_account;
            lbl_AccountPW.Content = Properties.Language.str_AccountPW;
            lbl_EncryptPW.Content = Properties.Language.str_encrypt;
            txt_btnFunction.Text = Properties.Language.str_checkLogin;

            chk_AdminCountOnly.Content = Properties.Language.str_AdminCountOnly;
            chk_restrict.Content = Properties.Language.str_RestrictResults;
            chk_Proxy.Content = Properties.Language.str_Proxy;
            chk_MFA.Content = Properties.Language.str_MFA;
            // Setting the text to "a" and then back to "" forces two real text changes, so
            // Txt_pw_1_TextChanged runs even when the box was already empty. That resets the mask
            // in txt_pw and disables btn_lockedMode.
            txt_pw_1.Text = "a";
            txt_pw_1.Text = "";

            // Only the exact value "1" reveals the restriction controls and loads their saved
            // field and value. Otherwise their visibility stays as the markup defines it.
            if (App.Settings["Restricted"] == "1")
            {
                chk_restrict.IsChecked = true;
                lbl_Field.Visibility = System.Windows.Visibility.Visible;
                lbl_Value.Visibility = System.Windows.Visibility.Visible;
                cmb_Field.Visibility = System.Windows.Visibility.Visible;
                txt_Value.Visibility = System.Windows.Visibility.Visible;
                btn_saveRestriction.Visibility = System.Windows.Visibility.Visible;
                chk_AdminCountOnly.Visibility = System.Windows.Visibility.Visible;
                cmb_Field.Text = App.Settings["RestrictField"];
                txt_Value.Text = App.Settings["RestrictValue"];

                // RestrictAdmin is checked only when its value is exactly "1". Otherwise the
                // checkbox keeps its default state.
                if (App.Settings["RestrictAdmin"] == "1")
                {
                    chk_AdminCountOnly.IsChecked = true;
                }
            }

            lbl_PaulaVersion.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lbl_DBVersion.Content = App.Settings["Version"];
        }

        /// <summary>
        /// Saves the printer, proxy and MFA settings. The dictionary is updated first, and each of
        /// the three table rows is then written from it.
        /// </summary>
        private void btn_save_device_Click(object sender, RoutedEventArgs e)
        {
            App.Settings["Printer"] = cb_Drucker.Text;

            // IsChecked is a nullable bool, so comparing it with true treats both unchecked and
            // indeterminate as off and stores "0".
            if (chk_Proxy.IsChecked == true)
            {
                App.Settings["useProxy"] = "1";
            }
            else
            {
                App.Settings["useProxy"] = "0";
            }

            if (chk_MFA.IsChecked == true)
            {
                App.Settings["useMFA"] = "1";
            }
            else
            {
                App.Settings["useMFA"] = "0";
            }


            SqliteCommand sql = new SqliteCommand("", App.DBconn);

            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }

            sql.CommandText = "UPDATE Settings SET Value=@value WHERE Type='Printer'";
            sql.Parameters.AddWithValue("@value", App.Settings["Printer"]);
            sql.ExecuteNonQuery();
            // The parameter collection is cleared so the reused command carries no leftover @value
            // into the next statements.
            sql.Parameters.Clear();

            // The value inserted here is always "1" or "0", as set a few lines above.
            sql.CommandText = "UPDATE Settings SET Value='" + App.Settings["useProxy"] + "' WHERE Type='useProxy'";
            sql.ExecuteNonQuery();

            sql.CommandText = "UPDATE Settings SET Value='" + App.Settings["useMFA"] + "' WHERE Type='useMFA'";
            sql.ExecuteNonQuery();
        }

        /// <summary>
        /// Saves only the audit user name, to the dictionary and to its AuditUser row.
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            App.Settings["AuditUser"] = txt_User.Text;
            SqliteCommand sql = new SqliteCommand("", App.DBconn);

            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }

            sql.CommandText = "UPDATE Settings SET Value=@value WHERE Type='AuditUser'";
            sql.Parameters.AddWithValue("@value", App.Settings["AuditUser"]);
            sql.ExecuteNonQuery();
        }

        /// <summary>
        /// A two-stage button whose current stage is read from its own caption. While the caption
        /// is str_checkLogin, it checks the credentials and, on success, reveals the encryption
        /// password and the restrict option and locks the user and password boxes. At the other
        /// stage, it exports the locked-mode file and then resets the form to stage one.
        /// </summary>
        private void Btn_lockedMode_Click(object sender, RoutedEventArgs e)
        {
            if (txt_btnFunction.Text == Properties.Language.str_checkLogin)
            {
                if (checkLogin())
                {
                    chk_restrict.Visibility = System.Windows.Visibility.Visible;
                    txt_btnFunction.Text = Properties.Language.str_saveEncrypt;
                    lbl_EncryptPW.Visibility = System.Windows.Visibility.Visible;
                    txt_encrypt.Visibility = System.Windows.Visibility.Visible;
                    txt_user.IsEnabled = false;
                    txt_pw_1.IsEnabled = false;
                }
                else
                {
                    MessageBox.Show(Properties.Language.str_loginFailed, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                    // Clearing the password raises TextChanged, which empties the mask and
                    // disables the button until a new password is typed.
                    txt_pw_1.Text = "";
                }
            }
            else
            {
                // When a restriction is chosen, its value must not be empty, because it is written
                // into the export record.
                if (chk_restrict.IsChecked == true && txt_Value.Text.Length == 0)
                {
                    MessageBox.Show(Properties.Language.str_RestictText, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                    txt_Value.Focus();
                    return;
                }


                // The file itself is written only in fd_FileOk, which the dialog raises when the
                // user confirms a path. Cancelling writes nothing.
                SaveFileDialog fd = new SaveFileDialog();
                fd.Title = "Exportpfad wählen";
                fd.Filter = "Exportdatei |*.o3c";
                fd.FileName = "c:\\data\\Office365Checker\\Office365Checker.o3c";
                fd.FileOk += new System.ComponentModel.CancelEventHandler(this.fd_FileOk);
                fd.ShowDialog();

                // The reset below runs whether or not a file was saved. It returns the caption to
                // str_checkLogin and disables the button until the password text changes again.
                txt_pw.Text = "";
                txt_user.Text = "";
                txt_btnFunction.Text = Properties.Language.str_checkLogin;
                btn_lockedMode.IsEnabled = false;
                lbl_EncryptPW.Visibility = System.Windows.Visibility.Hidden;
                txt_encrypt.Visibility = System.Windows.Visibility.Hidden;
                txt_user.IsEnabled = true;
                txt_pw_1.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors the typed password as asterisks in txt_pw, one per character, so "abc" shows
        /// "***". It also enables the locked-mode button only while the password is non-empty.
        /// </summary>
        private void Txt_pw_1_TextChanged(object sender, TextChangedEventArgs e)
        {
            string password = txt_pw_1.Text;

            txt_pw.Text = "";
            for (int i = 1; i <= password.Length; i++)
            {
                txt_pw.Text += "*";
            }

            if (password.Length > 0)
            {
                btn_lockedMode.IsEnabled = true;
            }
            else
            {
                btn_lockedMode.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns true when the AzureAD login steps all run without throwing, and false if any of
        /// them throws. The password is copied character by character into a SecureString, because
        /// PSCredential needs one. A fresh runspace is created for each check and disposed on both
        /// paths, with the wait cursor restored on each.
        /// </summary>
        private bool checkLogin()
        {
            string username = txt_user.Text;

            SecureString sec_pw = new SecureString();
            this.Cursor = Cursors.Wait;

            foreach (char c in txt_pw_1.Text)
            {
                sec_pw.AppendChar(c);
            }

            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();

            PowerShell ps = PowerShell.Create();
            ps.Runspace = runspace;

            try
            {
                // Declares $p in the session before the scripts that read and write it run.
                ps.Runspace.SessionStateProxy.SetVariable("p", "");
                ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
                // Puts a fixed module folder at the front of PSModulePath for this process, so
                // Import-Module searches there before the existing paths.
                ps.AddScript("$p = 'C:\\Data\\Office365Checker\\PS\\; ' + $p");
                ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
                ps.Invoke();

                PSCommand cmd = new PSCommand();
                cmd.AddCommand("Import-Module");
                cmd.AddParameter("Name", "AzureAD");
                cmd.AddParameter("Force", true);
                cmd.AddParameter("Scope", "Global");
                // Assigning Commands replaces the scripts already run, so the next Invoke runs
                // only Import-Module. The same happens again below for Connect-AzureAD.
                ps.Commands = cmd;
                ps.Invoke();


                PSCredential cred = new PSCredential(username, sec_pw);

                cmd = new PSCommand();
                cmd.AddCommand("Connect-AzureAD");
                cmd.AddParameter("Credential", cred);
                ps.Commands = cmd;
                // Invoke throws on terminating errors only. An error the cmdlet only writes to the
                // error stream does not reach the catch block, so the method still returns true.
                ps.Invoke();

                runspace.Close();
                runspace.Dispose();
                ps.Dispose();
                this.Cursor = Cursors.Arrow;
                return true;
            }
            catch
            {
                runspace.Close();
                runspace.Dispose();
                ps.Dispose();
                this.Cursor = Cursors.Arrow;
                return false;
            }
        }

        /// <summary>
        /// Builds one '#'-separated record and writes it, encrypted, over the chosen file. The
        /// record holds a fixed leading marker, the filler text, the hash of the lower-cased user
        /// name, the filler again, the password, the filler a third time, then the restriction
        /// field, its value and "yes" or "no" for admin-count-only.
        /// </summary>
        private void fd_FileOk(object sender, CancelEventArgs e)
        {
            string msg;
            // Lower-casing before hashing makes the stored hash the same for any capitalization of
            // the user name.
            string str2 = Encrypt.Hash(txt_user.Text.ToLower());
            string str3 = "Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet. Lorem ipsum dolor sit amet, consetetur sadipscing elitr, sed diam nonumy eirmod tempor invidunt ut labore et dolore magna aliquyam erat, sed diam voluptua. At vero eos et accusam et justo duo dolores et ea rebum. Stet clita kasd gubergren, no sea takimata sanctus est Lorem ipsum dolor sit amet.";
            using (var writer = new StreamWriter((sender as SaveFileDialog).FileName, false))
            {
                msg = "Office365Checker#" + str3 + "#" + str2 + "#" + str3 + "#" + txt_pw_1.Text + "#" + str3;

                if (chk_restrict.IsChecked == true)
                {
                    // Fields are positional and separated by '#'. A '#' inside the field or value
                    // text would therefore add an extra field to the record.
                    msg = msg + "#" + cmb_Field.Text + "#" + txt_Value.Text + "#" + ((chk_AdminCountOnly.IsChecked == true) ? "yes" : "no");
                }
                else
                {
                    // Without a restriction, both slots hold the literal "none". With
                    // admin-count-only unchecked, the record ends in "#none#none#no".
                    msg = msg + "#none#none#" + ((chk_AdminCountOnly.IsChecked == true) ? "yes" : "no");
                }
                // The key is the encryption password typed by the user followed by the TempDir
                // application setting, so the same file needs both parts to be reproduced.
                msg = Encrypt.EncryptString(msg, txt_encrypt.Text + Office365Checker.Properties.Settings.Default.TempDir);
                writer.WriteLine(msg);
            }
            MessageBox.Show(Properties.Language.str_fileSaved, Properties.Language.str_success, MessageBoxButton.OK, MessageBoxImage.Information);

            // After a successful save, the restrict option is unchecked and hidden again until the
            // next successful login check.
            chk_restrict.IsChecked = false;
            chk_restrict.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Reveals the restriction controls, as showSettings does for a saved restriction. Nothing
        /// is persisted until btn_saveRestriction_Click runs.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            lbl_Field.Visibility = Visibility.Visible;
            lbl_Value.Visibility = Visibility.Visible;
            cmb_Field.Visibility = Visibility.Visible;
            txt_Value.Visibility = Visibility.Visible;
            btn_saveRestriction.Visibility = Visibility.Visible;
            chk_AdminCountOnly.Visibility = Visibility.Visible;
        }

        private void cmb_Field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Hides and clears the restriction controls and removes the restriction at once. The four
        /// restriction rows get their off values ("0" or empty), and the matching dictionary
        /// entries and App.isRestricted are reset so the running session drops the restriction too.
        /// </summary>
        private void chk_restrict_Unchecked(object sender, RoutedEventArgs e)
        {
            lbl_Field.Visibility = Visibility.Hidden;
            lbl_Value.Visibility = Visibility.Hidden;
            cmb_Field.Visibility = Visibility.Hidden;
            txt_Value.Visibility = Visibility.Hidden;
            btn_saveRestriction.Visibility = Visibility.Hidden;
            chk_AdminCountOnly.Visibility = Visibility.Hidden;
            txt_Value.Text = "";

            SqliteCommand cmd = new SqliteCommand("", App.DBconn);
            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }

            cmd.CommandText = "Update Settings SET Value= '0' WHERE Type='Restricted'";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Update Settings SET Value= '' WHERE Type='RestrictField'";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Update Settings SET Value= '' WHERE Type='RestrictValue'";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Update Settings SET Value= '0' WHERE Type='RestrictAdmin'";
            cmd.ExecuteNonQuery();

            App.Settings["Restricted"] = "0";
            App.Settings["RestrictValue"] = "";
            App.Settings["RestrictField"] = "";
            App.Settings["RestrictAdmin"] = "0";
            App.isRestricted = false;
        }

        /// <summary>
        /// Turns the restriction on in the table, the dictionary and the App static fields. Because
        /// the static fields change too, the rest of the running session applies the restriction
        /// without reloading settings.
        /// </summary>
        private void btn_saveRestriction_Click(object sender, RoutedEventArgs e)
        {
            SqliteCommand cmd = new SqliteCommand("", App.DBconn);
            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }



            cmd.CommandText = "Update Settings SET Value= '1' WHERE Type='Restricted'";
            cmd.ExecuteNonQuery();


            // The field and value are user text and are passed as @value parameters. The
            // parameters are cleared after each use so the next statement starts with an empty
            // collection.
            cmd.CommandText = "Update Settings SET Value= @value WHERE Type='RestrictField'";
            cmd.Parameters.AddWithValue("@value", cmb_Field.Text);
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();

            cmd.CommandText = "Update Settings SET Value= @value WHERE Type='RestrictValue'";
            cmd.Parameters.AddWithValue("@value", txt_Value.Text);
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();


            // The admin-count-only choice is stored as "1" or "0" and also copied to
            // App.adminCountOnly.
            if (chk_AdminCountOnly.IsChecked == true)
            {
                App.Settings["RestrictAdmin"] = "1";



                cmd.CommandText = "Update Settings SET Value= '1' WHERE Type='RestrictAdmin'";
                cmd.ExecuteNonQuery();
                App.adminCountOnly = true;
            }
            else
            {
                App.Settings["RestrictAdmin"] = "0";


                cmd.CommandText = "Update Settings SET Value= '0' WHERE Type='RestrictAdmin'";
                cmd.ExecuteNonQuery();
                App.adminCountOnly = false;
            }
            App.Settings["Restricted"] = "1";
            App.Settings["RestrictValue"] = txt_Value.Text;
            App.Settings["RestrictField"] = cmb_Field.Text;
            App.isRestricted = true;
            App.restrictionField = cmb_Field.Text;
            App.restrictionValue = txt_Value.Text;
        }
        
        /// <summary>
        /// While MFA is checked, the locked-mode group is hidden. The MFA choice itself is saved
        /// only by btn_save_device_Click.
        /// </summary>
        private void chk_MFA_Checked(object sender, RoutedEventArgs e)
        {
            grp_locked.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Unchecking MFA shows the locked-mode group again.
        /// </summary>
        private void chk_MFA_Unchecked(object sender, RoutedEventArgs e)
        {
            grp_locked.Visibility = Visibility.Visible;
        }
    }
}
