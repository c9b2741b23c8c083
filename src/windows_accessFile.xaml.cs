/*
 * Builds an access file for a certificate-based login. The user picks a .pfx certificate and tests
 * the tenant, client and secret values by requesting a Graph access token. Create then writes a
 * single '#'-separated line to the certs folder. Window_Loaded reads certFile, so it must be set
 * before the window loads, and it locks the domain box, which is filled from the certificate's
 * friendly name. Create is enabled by matching passwords plus a file name, or by the Graph test
 * when certChecked is set, but it still refuses to write until the Graph test has succeeded.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Office365Checker.Properties;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for windows_accessFile.xaml
    /// </summary>
    public partial class windows_AccessFile : Window
    {
        /// <summary>
        /// Kept across clicks; disposed and replaced each time a certificate is chosen.
        /// </summary>
        X509Certificate2 certificate = new X509Certificate2();
        public string certFile;
        /// <summary>
        /// Set only by a successful token request; btn_Create_Click refuses to write without it.
        /// </summary>
        bool graphChecked = false;
        bool certChecked = false;

        public windows_AccessFile()
        {
            InitializeComponent();

            this.Title = Properties.Language.str_create + " " + Properties.Language.str_certAccess;
            tab_Cert.Header = Properties.Language.str_cert;
            this.txt_btnFunction11.Text = Properties.Language.str_checkLogin;
            this.txt_btnFunction.Text = Properties.Language.str_create;
            this.txt_btnFunction1.Text = Properties.Language.str_cancel;
            this.lbl_certFile.Content = Properties.Language.str_certFile;
            this.lbl_certPwd.Content = Properties.Language.str_certPwd;
            this.lbl_Domain.Content = Properties.Language.str_domain;
            this.lbl_comment.Content = Properties.Language.str_comment;
            this.lbl_password1.Content = Properties.Language.str_repeat;
            this.lbl_certValidity.Content = Properties.Language.str_valid;
            this.txt_getCert.Text = Properties.Language.str_chooseCert;
            this.lbl_Field.Content = Properties.Language.str_Field;
            this.lbl_Value.Content = Properties.Language.str_Value;
            this.chk_AdminCountOnly.Content = Properties.Language.str_AdminCountOnly;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The written line holds domain, expiry, comment and certificate file name as plain text,
        /// each followed by '#'. The result of Encrypt.EncryptString over the remaining settings,
        /// keyed by pwd_password, follows them.
        /// </summary>
        private void btn_Create_Click(object sender, RoutedEventArgs e)
        {
            if (!graphChecked)
            {
                MessageBox.Show(Properties.Language.str_graphMissing, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // assemble file as follows:
            // domain#expiry date#comment of file#certificate file name#ObfuscatedsettingString

            var filePath = "c:\\data\\office365checker\\certs\\";
            // Keeps only the name, so a path ending in "\tenant.pfx" gives "tenant.pfx".
            var certfileName = Path.GetFileName(lbl_cert.Content.ToString());
            string obfuscatedOutput;
            string obfuscated;
            string clear;

            obfuscated = txt_Domain.Text + "#" + lbl_certValidity.Content.ToString() + "#" +
                  txt_comment.Text + "#" + certfileName + "#";
            // Inner fields, in order: marker text, certificate password, tenant Id, client Id,
            // client secret, restriction field, restriction value, and the admin checkbox state as
            // text such as "True".
            clear = "office365checker#" + txt_certPwd.Text + "#" + txt_tenantId.Text + "#" + txt_clientId.Text + "#" +
                  txt_clientSecret.Text + "#" + cmb_Field.Text + "#" + txt_Value.Text + "#" + chk_AdminCountOnly.IsChecked.ToString();
            obfuscatedOutput = Encrypt.EncryptString(clear, pwd_password.Text);
            obfuscated += obfuscatedOutput;

            // The file is named from txt_FileName plus .o3s, and any existing file of that name is
            // overwritten.
            using (StreamWriter writer = new StreamWriter(filePath + txt_FileName.Text + ".o3s", false))
            {
                writer.WriteLine(obfuscated);
            }
            Close();
        }

        private void cmb_Field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Any non-empty token counts as success. The credential boxes and the test button are then
        /// disabled, so the tested values can't change before Create.
        /// </summary>
        private async void btn_testGraph_Click(object sender, RoutedEventArgs e)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                var apiResult = await GraphHelper.GetAccessToken(txt_tenantId.Text, txt_clientId.Text, txt_clientSecret.Text);
                if (apiResult.Length > 0)
                {
                    txt_clientId.IsEnabled = false;
                    txt_clientSecret.IsEnabled = false;
                    txt_tenantId.IsEnabled = false;
                    tab_Client.Background = Brushes.LightGreen;
                    grid_Client.Background = Brushes.LightGreen;
                    btn_testGraph.IsEnabled = false;
                    graphChecked = true;
                    if (certChecked) btn_Create.IsEnabled = true;
                    // call successful
                }

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.lbl_cert.Content = certFile;
            txt_Domain.IsEnabled = false;
        }

        private void pwd_password1_LostFocus(object sender, RoutedEventArgs e)
        {
            // Enables Create once both password boxes match and a file name exists; it does not
            // check graphChecked, which Create tests itself.
            if (pwd_password.Text == pwd_password1.Text && txt_FileName.Text.Length > 0) btn_Create.IsEnabled = true;
        }

        private void CheckCertFile(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the labels and disposes the previous certificate before the dialog opens, so
        /// cancelling or a load failure leaves them empty.
        /// </summary>
        private void btn_chooseCert_Click(object sender, RoutedEventArgs e)
        {

            bool error = false;
            string errorText = "";

            lbl_cert.Content = "";
            lbl_certValidity.Content = "";
            certificate.Dispose();

            var location = @"c:\data\office365checker\certs";
            Microsoft.Win32.OpenFileDialog OFD = new Microsoft.Win32.OpenFileDialog();
            OFD.Title = Properties.Language.str_certChoose;
            OFD.Filter = "Certificate |*.pfx";
            OFD.FileName = "";
            OFD.InitialDirectory = location;

            string fileName;
            if (OFD.ShowDialog() == true)
            {
                fileName = OFD.FileName;
                try
                {
                    // Loads with the password already typed in txt_certPwd; a wrong password or
                    // unreadable file lands in the catch, and its message is shown.
                    certificate = new X509Certificate2(fileName, txt_certPwd.Text, X509KeyStorageFlags.PersistKeySet);
                    lbl_cert.Content = fileName;
                    lbl_certValidity.Content = certificate.NotAfter.ToString();
                    // The friendly name fills the locked domain box, which becomes the first field
                    // of the output line.
                    txt_Domain.Text = certificate.FriendlyName;
                }
                catch (Exception ex)
                {
                    error = true;
                    errorText = ex.Message;

                }
                if (error)
                {
                    MessageBox.Show(errorText, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }
    }
}
