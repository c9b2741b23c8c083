/*
 * Shows a dialog that lists active report templates from the SQLite database and, on save, runs up
 * to three checks before returning the chosen template. The constructor fills labels from
 * localized strings and loads the templates. Btn_save_Click runs the checks in a fixed order: the
 * locked-mode file check, the settings-based restriction, then the license domain check. Any of
 * them can clear check and keep the window open. On the way it writes credentials and restriction
 * values into shared static App state. Once the window closes, cancel and templateId hold the
 * outcome.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Identity.Client;
using ObjectsComparer;
using Microsoft.Data.Sqlite;
using System.IO;
using SQLitePCL;
using Office365Checker.Properties;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for Window_newReport.xaml
    /// </summary>
    public partial class Window_newReport : Window
    {
        /// <summary>
        /// Starts true and becomes false only when Save passes every check with a template
        /// selected, so closing any other way leaves it true.
        /// </summary>
        public bool cancel = true;
        /// <summary>
        /// Database Id of the chosen template, taken from the selected item's Tag; it stays 0 when
        /// cancel is true.
        /// </summary>
        public int templateId = 0;
        /// <summary>
        /// In locked mode this is set to Encrypt.Hash of the lowercased user name and compared with
        /// the third '#' field of the decrypted line.
        /// </summary>
        public string userhash = "";
        public string lockFile = "";
        public SecureString securePW;
        /// <summary>
        /// When true, Save reads and decrypts the file at the fixed path before any other check.
        /// </summary>
        public Boolean lockedMode = false;

        public Window_newReport()
        {
            InitializeComponent();
            lbl_template.Content = Properties.Language.str_template;
            lbl_comment.Content = Properties.Language.str_comment;
            lbl_user.Content = Properties.Language.str_user1;
            lbl_pw.Content = Properties.Language.str_pw;
            textBlock8.Text = Properties.Language.str_ok;
            textBlock9.Text = Properties.Language.str_cancel;
            getTemplates();
        }


        /// <summary>
        /// Adds one ComboBoxItem per active template, sorted by name, with the name as content and
        /// the Id in Tag for Btn_save_Click to read. It opens the shared connection if needed and
        /// leaves it open. With no rows it only shows an error, and the list stays empty.
        /// </summary>
        public void getTemplates()
        {
            using var cmd = new SqliteCommand(
                "SELECT Name, Id FROM Templates WHERE Active=1 ORDER  By Name", App.DBconn);

            if (App.DBconn.State != System.Data.ConnectionState.Open) App.DBconn.Open();
            using var r = cmd.ExecuteReader();
            if (r.HasRows)
            {
                while (r.Read())
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = r.GetString(0);
                    item.Tag = r.GetInt32(1);
                    drp_Template.Items.Add(item);
                }
            }
            else
            {
                MessageBox.Show(Properties.Language.str_noTemplate, Properties.Language.str_error, MessageBoxButton.OK);
                cancel = true;
            }


        }

        /// <summary>
        /// Save succeeds only if check stays true through all three checks; a failed check shows an
        /// error and the window stays open.
        /// </summary>
        private void Btn_save_Click(object sender, RoutedEventArgs e)
        {
            bool check = true;

            if (lockedMode) // check if license file can be used for access
            {
                var licenceStrings = File.ReadAllLines(@"c:\data\office365checker\office365checker.o3c");
                // Decrypts the first line of the file with the entered password plus
                // Settings.Default.TempDir as the key, then splits it on '#'. The fields used are
                // 0 marker, 2 user hash, 4 password, 6 and 7 restriction field and value, and 8
                // admin flag.
                var dataDecrypted = Encrypt.DecryptString(licenceStrings[0], txt_pw_1.Text + Settings.Default.TempDir).Split('#');

                // Only a first field of exactly "Office365Checker" (case sensitive) is accepted.
                if (dataDecrypted[0] == "Office365Checker")
                {
                    userhash = Encrypt.Hash(txt_userName.Text.ToLower());
                    if (userhash != dataDecrypted[2])
                    {
                        check = false;
                        MessageBox.Show(Properties.Language.str_wrongUserPW, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                        txt_pw_1.Text = "";
                        txt_userName.Text = "";
                    }
                    else
                    {
                        // Replaces the shared App.password, one character at a time, with the
                        // fifth field.
                        App.password.Clear();
                        string secPW = dataDecrypted[4];
                        foreach (char c in secPW)
                        {
                            App.password.AppendChar(c);
                        }
                        App.userName = txt_userName.Text;
                    }

                    // Restriction fields are read only when the line has exactly nine parts;
                    // otherwise App's restriction state is left as it was.
                    if (dataDecrypted.Count() == 9)
                    {
                        // The value none in field 6 leaves App.isRestricted unchanged.
                        if (dataDecrypted[6] != "none")
                        {
                            App.isRestricted = true;
                            App.restrictionField = dataDecrypted[6];
                            App.restrictionValue = dataDecrypted[7];
                        }

                        if (dataDecrypted[8] == "yes")
                        {
                            App.adminCountOnly = true;
                        }
                        else
                        {
                            App.adminCountOnly = false;
                        }
                        Title = Title + " - " + Properties.Language.str_RestrictResults + ": " + App.restrictionField + " = " + App.restrictionValue;
                    }

                }
                else
                {
                    check = false;
                    MessageBox.Show(Properties.Language.str_wrongUserPW, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                    txt_pw_1.Text = "";
                    txt_userName.Text = "";
                }
            }

            // Runs after the file check, so when the Restricted setting is "1" these settings
            // override any restriction values taken from the file.
            if (App.Settings["Restricted"] == "1") // ckeck restrictionString
            {
                App.isRestricted = true;
                if (App.Settings["RestrictField"] != "")
                {
                    App.restrictionField = App.Settings["RestrictField"];
                }
                else
                {
                    App.restrictionField = "";
                }

                if (App.Settings["RestrictValue"] != "")
                {
                    App.restrictionValue = App.Settings["RestrictValue"];
                }
                else
                {
                    App.restrictionValue = "";
                }

                if (App.Settings["RestrictAdmin"] == "1")
                {
                    App.adminCountOnly = true;
                }
                else
                {
                    App.adminCountOnly = false;

                }


            }

            // checkLicense 
            if (App.license.Domain.Length > 0) // if a license was provided check use of username
            {
                var userName = txt_userName.Text;
                var pos1 = userName.LastIndexOf('@');
                var pos2 = userName.LastIndexOf('.');
                // Needs an '@' after the first character and a later dot; names such as "bob" or
                // "bob@host" skip the domain check entirely.
                if (pos1 > 0 && pos2 > pos1)
                {
                    var upnDomain = userName.Substring(pos1 + 1, pos2 - pos1 - 1).ToLower();
                    upnDomain = upnDomain.Replace(".onmicrosoft", ""); // remove .onmicrosoft.com
                    // A substring test, so the license domain text only has to contain upnDomain
                    // somewhere.
                    if (!App.license.Domain.ToLower().Contains(upnDomain)) // test that username contains all domains listed in license
                    {
                        check = false;
                        MessageBox.Show(Properties.Language.str_NotLicensedDomain, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            // done checking license and restriction

            if (check)
            {
                // With no template selected the window still closes, but cancel stays true.
                if (drp_Template.SelectedItem != null)
                {
                    cancel = false;
                    templateId = (int)(drp_Template.SelectedItem as ComboBoxItem).Tag;
                }
                Close();
            }
        }

        private void Btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only flags a missing '@' with a beep and a pink background; it does not block Save.
        /// </summary>
        private void Txt_userName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!txt_userName.Text.Contains('@'))
            {
                Console.Beep();
                txt_userName.Background = Brushes.LightPink;
            }
            else
            {
                txt_userName.Background = Brushes.White;
            }
        }

        /// <summary>
        /// Mirrors the plain-text password box as asterisks in txt_pw, one per character, so "abc"
        /// shows "***".
        /// </summary>
        private void Txt_pw_1_TextChanged(object sender, TextChangedEventArgs e)
        {
            string query = txt_pw_1.Text;

            txt_pw.Text = "";
            for (int i = 1; i <= query.Length; i++) txt_pw.Text += "*";
        }

    }
}
