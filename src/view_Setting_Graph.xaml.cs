/*
 * Lets the user enter the tenant id, client id and client secret for Microsoft Graph, save and
 * test them, and switch Graph use on or off, on a settings page with a strip of navigation
 * buttons. The constructor builds the strip and loads the current values from the shared
 * App.Settings store. Saving writes the three values to App.Settings and to the Settings table
 * through the shared App.DBconn connection. It then asks GraphHelper for a token and calls the
 * Graph organization endpoint with it. The useGraph checkbox holds the on/off flag, and the test
 * result sets or clears it.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Data.Sqlite;
using System.Windows.Media.Imaging;
using System.Windows;
using Microsoft.Identity.Client;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace Office365Checker
{
    /// <summary>
    /// Interaktionslogik für view_Setting_Graph.xaml
    /// </summary>
    public partial class view_Setting_Graph : UserControl, IComponentConnector
    {
        public view_Setting_Graph()
        {
            // InitializeComponent must run first, because fillCommands and showSettings both use
            // controls declared in the XAML.
            InitializeComponent();
            fillCommands();
            showSettings();
        }

        /// <summary>
        /// Adds six cmdItem buttons to cmdContainer, and the order of the Add calls is the order
        /// they appear in. Each button gets a caption, a Tag, a relative image path and one click
        /// handler that swaps the main window's content. view_Settings_Lic builds the same strip in
        /// its own copy of this method, so a new entry has to be added there too.
        /// </summary>
        public void fillCommands()

        {
            cmdItem tmp_PS = new cmdItem();
            tmp_PS.tb_command.Text = Office365Checker.Properties.Language.btn_general;
            tmp_PS.tb_command.Tag = "Allgemein";
            tmp_PS.image.Source = new BitmapImage(new Uri("images/settings.png", UriKind.Relative));
            tmp_PS.button1.Click += button2_Click;
            cmdContainer.Children.Add(tmp_PS);

            cmdItem tmp_DB = new cmdItem();
            tmp_DB.tb_command.Text = Office365Checker.Properties.Language.btn_data;
            tmp_DB.tb_command.Tag = "Datenbank";
            tmp_DB.image.Source = new BitmapImage(new Uri("images/db.png", UriKind.Relative));
            tmp_DB.button1.Click += button1_Click;
            cmdContainer.Children.Add(tmp_DB);

            cmdItem tmp_Powershell = new cmdItem();
            tmp_Powershell.tb_command.Text = "PS";
            tmp_Powershell.tb_command.Tag = "PowerShell";
            tmp_Powershell.image.Source = new BitmapImage(new Uri("images/electricity.png", UriKind.Relative));
            tmp_Powershell.button1.Click += ps_Click;
            cmdContainer.Children.Add(tmp_Powershell);

            cmdItem tmp_Graph = new cmdItem();
            tmp_Graph.tb_command.Text = "Graph";
            tmp_Graph.tb_command.Tag = "Graph";
            tmp_Graph.image.Source = new BitmapImage(new Uri("images/graph.png", UriKind.Relative));
            tmp_Graph.button1.Click += graph_Click;
            cmdContainer.Children.Add(tmp_Graph);

            cmdItem tmp_cert = new cmdItem();
            tmp_cert.tb_command.Text = "Cert";
            tmp_cert.tb_command.Tag = "Cert";
            tmp_cert.image.Source = new BitmapImage(new Uri("images/cert1.png", UriKind.Relative));
            tmp_cert.button1.Click += cert_Click;
            cmdContainer.Children.Add(tmp_cert);

            cmdItem tmp_lic = new cmdItem();
            tmp_lic.tb_command.Text = Office365Checker.Properties.Language.btn_license;
            tmp_lic.tb_command.Tag = "Lizenz";
            tmp_lic.image.Source = new BitmapImage(new Uri("images/lizenz.png", UriKind.Relative));
            tmp_lic.button1.Click += lic_Click;
            cmdContainer.Children.Add(tmp_lic);

        }

        /// <summary>
        /// Each navigation handler creates a fresh view and puts it into MainWindow.mainContainer
        /// in place of this one, so unsaved text box edits on this page are dropped.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)

        {
            view_Setting_PS tmp_content = new view_Setting_PS();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;

        }
        private void graph_Click(object sender, RoutedEventArgs e)
        {
            // Opening this same page again builds a new instance, which reloads the text boxes
            // from App.Settings through showSettings.
            view_Setting_Graph tmp_content = new view_Setting_Graph();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;
        }

        private void lic_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_Lic tmp_content = new view_Settings_Lic();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_DB tmp_content = new view_Settings_DB();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;

        }


        private void button2_Click(object sender, RoutedEventArgs e)
        {
            view_Settings tmp_content = new view_Settings();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;

        }
        private void cert_Click(object sender, RoutedEventArgs e)
        {
            view_SettingsCert tmp_content = new view_SettingsCert();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;
        }

        private async void btn_graph_Click(object sender, RoutedEventArgs e)
        {
            // The text box values go into App.Settings before anything else. The token request
            // below and later views therefore use what was just typed, even if the test then
            // fails.
            App.Settings["ClientSecret"] = txt_clientSecret.Text;
            App.Settings["TenantId"] = txt_tenantId.Text;
            App.Settings["ClientId"] = txt_clientId.Text;
            // One command is reused for the three updates, and its parameters are cleared before
            // each one because every statement uses the same @value name. The connection is opened
            // only if it is not already open and is left open afterwards. An UPDATE changes
            // nothing when no row with that Type exists.
            using var DBcommand = new SqliteCommand("", App.DBconn);

            if (App.DBconn.State != System.Data.ConnectionState.Open) App.DBconn.Open();

            DBcommand.CommandText = "UPDATE Settings SET Value=@value WHERE Type='ClientSecret'";
            DBcommand.Parameters.Clear();
            DBcommand.Parameters.AddWithValue("@value", App.Settings["ClientSecret"]);
            DBcommand.ExecuteNonQuery();
            DBcommand.CommandText = "UPDATE Settings SET Value=@value WHERE Type='TenantId'";
            DBcommand.Parameters.Clear();
            DBcommand.Parameters.AddWithValue("@value", App.Settings["TenantId"]);
            DBcommand.ExecuteNonQuery();
            DBcommand.CommandText = "UPDATE Settings SET Value=@value WHERE Type='ClientId'";
            DBcommand.Parameters.Clear();
            DBcommand.Parameters.AddWithValue("@value", App.Settings["ClientId"]);
            DBcommand.ExecuteNonQuery();
            using (HttpClient httpClient = new HttpClient())
            {
                // An empty token means no token was obtained; that case only shows a message box and
                // leaves the checkbox as it is.
                string token = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                if (token.Length > 0)
                {
                    txt_block.Text = "AccessToken: OK" + Environment.NewLine;
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    // The request reads the organization's displayName and city with the bearer
                    // token. Its status code alone decides whether Graph use is switched on or
                    // off.
                    var response = await httpClient.GetAsync("https://graph.microsoft.com/v1.0/organization?$select=displayName,city");
                    if (response.IsSuccessStatusCode)
                    {
                        var responseJSON = await response.Content.ReadAsStringAsync();
                        txt_block.Text += responseJSON + Environment.NewLine + "Login: OK";
                        // Setting IsChecked to true raises the Checked event. If
                        // chk_useGraph_Checked is wired to it, the flag is also stored as '1' in
                        // the table.
                        chk_useGraph.IsEnabled = true;
                        chk_useGraph.IsChecked = true;
                    }
                    else
                    {
                        txt_block.Text = Office365Checker.Properties.Language.str_GraphLoginError;
                        // The log path is absolute and fixed; its folder is created if it does not
                        // exist.
                        Directory.CreateDirectory("C:\\Data\\Office365Checker");
                        using (StreamWriter writer = new StreamWriter("C:\\Data\\Office365Checker\\log.txt", true))
                        {
                            writer.WriteLine(DateTime.Now.ToString() + ": (Graph-GetToken) " + response.StatusCode.ToString() + ":  " + response.ReasonPhrase + Environment.NewLine);
                            writer.Close();
                        }
                        // Unchecking raises the Unchecked event. If chk_useGraph_Unchecked handles
                        // it, '0' is stored and the three values in App.Settings are blanked,
                        // while the table keeps the values saved just above.
                        chk_useGraph.IsEnabled = false;
                        chk_useGraph.IsChecked = false;
                    }
                }
                else
                {
                    MessageBox.Show(Office365Checker.Properties.Language.str_GraphLoginError, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Copies the stored values into the text boxes. The checkbox is checked and enabled only
        /// when useGraph is exactly "1". Any other value leaves it in the state set by the XAML.
        /// </summary>
        private void showSettings()
        {
            txt_clientSecret.Text = App.Settings["ClientSecret"];
            txt_tenantId.Text = App.Settings["TenantId"];
            txt_clientId.Text = App.Settings["ClientId"];
            if (App.Settings["useGraph"] == "1") { 
                chk_useGraph.IsChecked = true; 
                chk_useGraph.IsEnabled = true;
            }
        }

        private void chk_useGraph_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the flag as '1', then copies the current text boxes into App.Settings. The
            // credentials are not written to the table here; only btn_graph_Click does that.
            using var DBcommand = new SqliteCommand("", App.DBconn);

            if (App.DBconn.State != System.Data.ConnectionState.Open) App.DBconn.Open();

            DBcommand.CommandText = "UPDATE Settings SET Value='1' WHERE Type='useGraph'";
            DBcommand.ExecuteNonQuery();
            App.Settings["useGraph"] = "1";
            chk_useGraph.IsEnabled = true;
            App.Settings["ClientSecret"] = txt_clientSecret.Text;
            App.Settings["TenantId"] = txt_tenantId.Text;
            App.Settings["ClientId"] = txt_clientId.Text;
        }

        private void chk_useGraph_Unchecked(object sender, RoutedEventArgs e)
        {
            // Stores '0' and disables the checkbox. Because App.Settings now also holds "0",
            // within this view only a successful test in btn_graph_Click enables and checks it
            // again. The three values are blanked in memory only, and the table rows keep the last
            // saved values.
            using var DBcommand = new SqliteCommand("", App.DBconn);

            if (App.DBconn.State != System.Data.ConnectionState.Open) App.DBconn.Open();

            DBcommand.CommandText = "UPDATE Settings SET Value='0' WHERE Type='useGraph'";
            DBcommand.ExecuteNonQuery();
            App.Settings["useGraph"] = "0";
            chk_useGraph.IsEnabled = false;
            txt_block.Text = "";
            App.Settings["ClientSecret"] = "";
            App.Settings["TenantId"] = "";
            App.Settings["ClientId"] = "";
        }
    }
}
