/*
 * Shows the license state held in App.license on a settings page that carries the same navigation
 * strip as the Graph settings page. The constructor sets the localized group and label captions
 * and builds the strip. It then copies the type, expiry date and domain into text fields and picks
 * the status text from the enabled flag. A license that is not enabled gets an extra suffix and a
 * light pink background. Nothing on this page changes the license.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Data.Sqlite;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;

namespace Office365Checker
{
    /// <summary>
    /// Interaktionslogik für view_Settings_Lic.xaml
    /// </summary>
    public partial class view_Settings_Lic : UserControl, IComponentConnector
    {
        public view_Settings_Lic()
        {
            InitializeComponent();
            // Captions come from the Language resources, so they follow the current UI culture.
            // They can only be set after InitializeComponent, because the named controls exist
            // only from then on.
            grp_box1.Header = Office365Checker.Properties.Language.str_licensestatus;
            grp_box2.Header = Office365Checker.Properties.Language.str_licenser;
            label0.Content = Office365Checker.Properties.Language.str_type;
            label1.Content = Office365Checker.Properties.Language.str_expires;
            label2.Content = Office365Checker.Properties.Language.str_domain;
            fillCommands();
            txt_Typ.Text = App.license.Type;
            // The status text depends only on App.license.enabled, not on expiresOn. With enabled
            // false it shows the no-license text, and the block below then appends the outdated
            // text, so both texts appear together.
            txt_Status.Text = (App.license.enabled ? Office365Checker.Properties.Language.str_active : Office365Checker.Properties.Language.str_nolicense);
            // ToShortDateString uses the current culture, so the same date is written differently
            // depending on the system locale.
            txt_Expires.Text = App.license.expiresOn.ToShortDateString();
            txt_Domain.Text = App.license.Domain;
            if (!App.license.enabled)
            {
                txt_Status.Text = txt_Status.Text + Office365Checker.Properties.Language.str_outdated;
                // The pink background is set only for a disabled license. An enabled one keeps the
                // background from the XAML.
                txt_Status.Background = Brushes.LightPink;
            }
        }

        /// <summary>
        /// Builds the same six entries, in the same order and with the same handlers, as
        /// view_Setting_Graph. A change to the strip has to be made in both places to keep the
        /// pages alike.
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
        /// Each handler replaces the main window's content with a new view instance and drops this
        /// page.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)

        {
            view_Setting_PS tmp_content = new view_Setting_PS();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;

        }
        private void graph_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_Graph tmp_content = new view_Setting_Graph();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;
        }

        private void lic_Click(object sender, RoutedEventArgs e)
        {
            // Builds a new copy of this page, which reads App.license again and rebuilds its
            // strip.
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
            // Like the other handlers, this relies on Application.Current.MainWindow being a
            // MainWindow, whose mainContainer hosts the settings pages.
            view_SettingsCert tmp_content = new view_SettingsCert();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = tmp_content;
        }
    }
}
