/*
 * Drives the database settings page. It shows the application directory, the database path from
 * the settings and the last-backup value from the Settings table, and it builds a row of command
 * buttons that swap the main window's content to other settings pages. Saving copies the database
 * file to a chosen path and stores the time. Moving closes the shared connection and clears its
 * pool, moves the file, then replaces App.DBconn and the saved DBPath. Switching points both at
 * another existing file and then calls MainWindow.AppStart.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Office365Checker.Properties;
using System.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using System.IO;
using ListBox = System.Windows.Controls.ListBox;
using ListBoxItem = System.Windows.Controls.ListBoxItem;
using System.Management.Automation.Runspaces;
using System.IO.Compression;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using TextBox = System.Windows.Controls.TextBox;

namespace Office365Checker
{
    public partial class view_Settings_DB
    {
        /// <summary>
        /// Holds the connection App.DBconn had when this page was built. A move or switch replaces
        /// App.DBconn, so the backup date is read and written through App.DBconn itself.
        /// </summary>
        private SqliteConnection conn = App.DBconn;
        public view_Settings_DB()
        {
            InitializeComponent();
            textBlock1.Text = Properties.Language.str_db;
            textBlock2.Text = Properties.Language.str_backup;
            textBlock8.Text = Properties.Language.btn_move;
            textBlock11.Text = Properties.Language.btn_change;
            textBlock9.Text = Properties.Language.btn_save;
            lbl_path.Content = AppDomain.CurrentDomain.BaseDirectory;

            // The command buttons are built before the database is read, so they appear even when
            // getDBSettings falls back to its message.
            fillCommands();
            getDBSettings();
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            // The copy source is the path kept in the settings, which the move and switch handlers
            // update together with App.DBconn.
            var currentPath = Settings.Default.DBPath;
            // The default file name adds the current local date and time to a prefix, with colons
            // turned into hyphens because Windows forbids them in file names.
            var dlgsave = new SaveFileDialog
            {
                Title = "Sicherungspfad wählen",
                Filter = "Datenbank |*.db3",
                FileName = "Office365Checker_" + DateTime.Now.ToString().Replace(":", "-")
            };
            // ShowDialog returns bool?, and Convert.ToBoolean turns a null into false, so a
            // cancelled dialog skips the copy.
            var sResult = Convert.ToBoolean(dlgsave.ShowDialog());
            var filepath = dlgsave.FileName;
            if (sResult)
            {
                // Passing true for overwrite replaces any file already at the chosen path.
                // File.Copy throws if the source file is missing.
                File.Copy(currentPath, filepath, true);
                txt_lastBackup.Text = DateTime.Now.ToString();
                // The stored text is the same culture-formatted string shown in the box. If no
                // lastBackup row exists, the UPDATE changes nothing, and the date then lives only
                // in the text box.
                using var q1 = new SqliteCommand("UPDATE Settings SET Value = @value WHERE Type= 'lastBackup'", App.DBconn);
                q1.Parameters.AddWithValue("@value", txt_lastBackup.Text);
                if (App.DBconn.State != ConnectionState.Open) App.DBconn.Open();
                q1.ExecuteNonQuery();
                // The connection is closed after the write, while getDBSettings leaves it open.
                App.DBconn.Close();
            }
        }

        /// <summary>
        /// Any failure lands in the catch and shows a fixed message instead of a date. Examples are
        /// a missing lastBackup row (Read returns false and GetString throws), a file that cannot
        /// be opened, or a non-text value.
        /// </summary>
        private void getDBSettings()
        {
            try
            {
                txt_DBPath.Text = Settings.Default.DBPath;

                using var q1 = new SqliteCommand("SELECT Value FROM Settings WHERE Type= 'lastBackup'", App.DBconn);
                if (App.DBconn.State != ConnectionState.Open) App.DBconn.Open();
                using var sdr = q1.ExecuteReader();
                sdr.Read();
                txt_lastBackup.Text = sdr.GetString(0);
            }
            catch
            {
                txt_lastBackup.Text = "Es wurde noch keine Datenbank ausgewählt.";
            }
        }

        /// <summary>
        /// Adds six cmdItem controls to cmdContainer in this order. Each has a caption, an icon
        /// from a relative image URI, a fixed Tag key and a Click handler that opens a settings
        /// page.
        /// </summary>
        public void fillCommands()
        {
            var cmditem = new cmdItem();
            cmditem.tb_command.Text = Properties.Language.btn_general;
            cmditem.tb_command.Tag = "Allgemein";
            cmditem.image.Source = new BitmapImage(new Uri("images/settings.png", UriKind.Relative));
            cmditem.button1.Click += button2_Click;
            cmdContainer.Children.Add(cmditem);

            var cmddelete = new cmdItem();
            cmddelete.tb_command.Text = Properties.Language.btn_data;
            cmddelete.tb_command.Tag = "Datenbank";
            cmddelete.image.Source = new BitmapImage(new Uri("images/db.png", UriKind.Relative));
            cmddelete.button1.Click += button1_Click;
            cmdContainer.Children.Add(cmddelete);

            var cmdPs = new cmdItem();
            cmdPs.tb_command.Text = "PS";
            cmdPs.tb_command.Tag = "PowerShell";
            cmdPs.image.Source = new BitmapImage(new Uri("images/electricity.png", UriKind.Relative));
            cmdPs.button1.Click += ps_Click;
            cmdContainer.Children.Add(cmdPs);

            var cmdGraph = new cmdItem();
            cmdGraph.tb_command.Text = "Graph";
            cmdGraph.tb_command.Tag = "Graph";
            cmdGraph.image.Source = new BitmapImage(new Uri("images/graph.png", UriKind.Relative));
            cmdGraph.button1.Click += graph_Click;
            cmdContainer.Children.Add(cmdGraph);

            var cmdCert = new cmdItem();
            cmdCert.tb_command.Text = "Cert";
            cmdCert.tb_command.Tag = "Cert";
            cmdCert.image.Source = new BitmapImage(new Uri("images/cert1.png", UriKind.Relative));
            cmdCert.button1.Click += cert_Click;
            cmdContainer.Children.Add(cmdCert);

            var cmdlic = new cmdItem();
            cmdlic.tb_command.Text = Properties.Language.btn_license;
            cmdlic.tb_command.Tag = "Lizenz";
            cmdlic.image.Source = new BitmapImage(new Uri("images/lizenz.png", UriKind.Relative));
            cmdlic.button1.Click += lic_Click;
            cmdContainer.Children.Add(cmdlic);
        }

        /// <summary>
        /// Each navigation handler puts a new page instance into the main window's mainContainer.
        /// The cast requires Application.Current.MainWindow to be a MainWindow; otherwise the
        /// access throws.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_Setting_PS();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        private void graph_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_Setting_Graph();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        private void lic_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_Settings_Lic();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        /// <summary>
        /// Builds a fresh instance of this same page, so the path and backup value are read again.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_Settings_DB();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_Settings();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        private void cert_Click(object sender, RoutedEventArgs e)
        {
            var page = new view_SettingsCert();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = page;
        }

        private void btn_change_Click(object sender, RoutedEventArgs e)
        {
            var currentPath = Settings.Default.DBPath;
            var dlgsave = new SaveFileDialog
            {
                Title = "Datenbank verschieben",
                Filter = "Datenbank |*.db3",
                FileName = "Paula"
            };

            // Only a confirmed dialog returns true; cancel and close leave the file and the
            // settings untouched.
            if (dlgsave.ShowDialog() == true)
            {
                var filepath = dlgsave.FileName;
                // The file is closed first: an open connection and SQLite's pool hold it.
                App.DBconn.Close();
                SqliteConnection.ClearAllPools();
                // If the first move fails, for example because a file already exists at the
                // target, the target is deleted and the move is retried. A second failure
                // propagates.
                try
                {
                    File.Move(currentPath, filepath);
                }
                catch
                {
                    File.Delete(filepath);
                    File.Move(currentPath, filepath);
                }

                txt_DBPath.Text = filepath;
                // The new connection starts closed; the open-if-closed checks before each query
                // open it on first use.
                App.DBconn.Dispose();
                App.DBconn = new SqliteConnection(@"Data Source=" + filepath);
                // Saving the setting makes later starts use the moved file.
                Settings.Default.DBPath = filepath;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Only repoints the app at another existing file; nothing is copied or moved.
        /// </summary>
        private void btn_sync_Click(object sender, RoutedEventArgs e)
        {
            var dlgopen = new OpenFileDialog();
            dlgopen.Title = "Andere Datenbank wählen";
            dlgopen.Filter = "Datenbank |*.db3";
            dlgopen.FileName = "Office365Checker";

            if (dlgopen.ShowDialog() != false)
            {
                var filepath = dlgopen.FileName;
                txt_DBPath.Text = filepath;
                App.DBconn.Dispose();
                App.DBconn = new SqliteConnection(@"Data Source=" + filepath);
                Settings.Default.DBPath = filepath;
                Settings.Default.Save();
            }
            // AppStart runs whether or not a file was chosen.
            MainWindow.AppStart();
        }

        private void btn_pricelist_Click(object sender, RoutedEventArgs e)
        {
            var dlgopen = new OpenFileDialog
            {
                Title = "Import Pfad wählen",
                Filter = "Preislistendatei |*.plex"
            };

            dlgopen.ShowDialog();
        }

        /// <summary>
        /// Parses sDate with the current culture and rebuilds it as month.day.year without zero
        /// padding. For example, month 3 and day 5 give "3.5." followed by the year. Unparseable
        /// text throws FormatException.
        /// </summary>
        private string makeSQLDate(string sDate)
        {
            var dt = Convert.ToDateTime(sDate);
            sDate = dt.Month + "." + dt.Day + "." + dt.Year;
            return sDate;
        }
    }
}
