/*
 * A WPF settings page that lists the stored access files in a certs folder and lets the user
 * create, delete or generate certificates for them. The constructor builds the side navigation
 * with fillCommands, fills the list through StartUp and getCertificates, then sets the localized
 * captions. Each navigation handler swaps the main window's content for a new settings view. The
 * self-signed button collects data in a dialog, then starts a separate MakeCert.exe elevated, with
 * arguments escaped by QuoteArgument. CreateSelfSignedCertificate builds and installs a
 * certificate in process through CertEnroll COM objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Office365Checker
{
    public partial class view_SettingsCert : UserControl
    {
        /// <summary>
        /// Base data folder. getCertificates reads its certs subfolder. btn_CertSelf_Click declares
        /// a local variable of the same name, so this field is not used there.
        /// </summary>
        private string path = @"c:\data\office365checker";
   
        public view_SettingsCert()
        {
            InitializeComponent();
            fillCommands();
            StartUp();

            // The captions are set after InitializeComponent because the named text elements exist
            // only once the XAML has loaded.
            txt_btnFunction1.Text = Properties.Language.str_createCert;
            txt_btnFunction.Text = Properties.Language.str_createLoginFile;
            grpCertificates.Header = Properties.Language.str_cert;
        }

        /// <summary>
        /// Adds six navigation entries to cmdContainer in a fixed order. Each entry gets a
        /// localized or fixed caption, a Tag key, a relative icon and a click handler that replaces
        /// the main window's content.
        /// </summary>
        public void fillCommands()
        {
            cmdItem item6 = new cmdItem();
            item6.tb_command.Text = Properties.Language.btn_general;
            item6.tb_command.Tag = "Allgemein";
            item6.image.Source = new BitmapImage(new System.Uri("images/settings.png", UriKind.Relative));
            item6.button1.Click += new RoutedEventHandler(button2_Click);
            cmdContainer.Children.Add(item6);

            cmdItem item1 = new cmdItem();
            item1.tb_command.Text = Properties.Language.btn_data;
            item1.tb_command.Tag = "Datenbank";
            item1.image.Source = new BitmapImage(new System.Uri("images/db.png", UriKind.Relative));
            item1.button1.Click += new RoutedEventHandler(button1_Click);
            cmdContainer.Children.Add(item1);

            cmdItem item2 = new cmdItem();
            item2.tb_command.Text = "PS";
            item2.tb_command.Tag = "PowerShell";
            item2.image.Source = new BitmapImage(new System.Uri("images/electricity.png", UriKind.Relative));
            item2.button1.Click += new RoutedEventHandler(ps_Click);
            cmdContainer.Children.Add(item2);

            cmdItem item3 = new cmdItem();
            item3.tb_command.Text = "Graph";
            item3.tb_command.Tag = "Graph";
            item3.image.Source = new BitmapImage(new System.Uri("images/graph.png", UriKind.Relative));
            item3.button1.Click += new RoutedEventHandler(graph_Click);
            cmdContainer.Children.Add(item3);

            cmdItem item4 = new cmdItem();
            item4.tb_command.Text = "Cert";
            item4.tb_command.Tag = "Cert";
            item4.image.Source = new BitmapImage(new System.Uri("images/cert1.png", UriKind.Relative));
            item4.button1.Click += new RoutedEventHandler(cert_Click);
            cmdContainer.Children.Add(item4);

            cmdItem item5 = new cmdItem();
            item5.tb_command.Text = Properties.Language.btn_license;
            item5.tb_command.Tag = "Lizenz";
            item5.image.Source = new BitmapImage(new System.Uri("images/lizenz.png", UriKind.Relative));
            item5.button1.Click += new RoutedEventHandler(lic_Click);
            cmdContainer.Children.Add(item5);
        }

        public void StartUp()
        {
            //Zugangsdateien
            getCertificates();
        }

        #region Commandbutton --------------------------------------------

        /// <summary>
        /// The navigation handlers all build a fresh view instance on each click, so no state from
        /// an earlier visit to a page is carried over.
        /// </summary>
        private void ps_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_PS view_Setting_PS = new view_Setting_PS();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Setting_PS;
        }

        private void graph_Click(object sender, RoutedEventArgs e)
        {
            view_Setting_Graph view_Setting_Graph = new view_Setting_Graph();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Setting_Graph;
        }

        private void lic_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_Lic view_Settings_Lic = new view_Settings_Lic();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Settings_Lic;
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            view_Settings_DB view_Settings_DB = new view_Settings_DB();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Settings_DB;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            view_Settings view_Settings = new view_Settings();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Settings;
        }

        /// <summary>
        /// Opens a new instance of this same page, which reruns the constructor and so reloads the
        /// certificate list from disk.
        /// </summary>
        private void cert_Click(object sender, RoutedEventArgs e)
        {
            view_SettingsCert view_Settings = new view_SettingsCert();
            (Application.Current.MainWindow as MainWindow).mainContainer.Content = view_Settings;
        }

        #endregion

        private void chk_useGraph_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void chk_useGraph_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// ShowDialog blocks until the access-file window closes. The list is then reloaded, so any
        /// file that window wrote to the certs folder shows up.
        /// </summary>
        private void btn_CertCreate_Click(object sender, RoutedEventArgs e)
        {
            windows_AccessFile window1 = new windows_AccessFile();
            window1.Owner = Application.Current.MainWindow;
            window1.ShowDialog();

            getCertificates();
        }
        private void btn_CertSelf_Click(object sender, RoutedEventArgs e)
        {
            view_CertData neu = new view_CertData();
            neu.Owner = Application.Current.MainWindow;
            neu.ShowDialog();

            // The rest runs only when the data dialog was not cancelled. The dialog's text boxes
            // are still readable after it has closed.
            if (!neu.cancel)
            {
                string file = "";
                // MakeCert.exe is located relative to this application's base directory, which
                // ends with a backslash.
                string path = AppDomain.CurrentDomain.BaseDirectory;
                // In a packaged install the path contains WindowsApps. There the MakeCert folder
                // is a sibling, so "...\Office365Checker\" becomes "...\MakeCert\MakeCert.exe".
                if (path.Contains("WindowsApps"))
                { 
                    file = path.Replace(@"Office365Checker\", @"MakeCert\") + "MakeCert.exe";
                }
                else
                {
                    // In a build-output layout,
                    // "C:\src\Office365Checker\Office365Checker\bin\x64\Debug\" becomes
                    // "C:\src\Office365Checker\MakeCert\bin\x64\Debug\MakeCert.exe". The next line
                    // drops "\x64" to give "...\MakeCert\bin\Debug\MakeCert.exe". String.Replace
                    // changes every occurrence, not just the first.
                    file = path.Replace(@"Office365Checker\Office365Checker", @"Office365Checker\MakeCert") + "MakeCert.exe";
                    file = file.Replace(@"\x64", "");
                }

                string filename = neu.txt_File.Text;
                string subject = neu.txt_Domain.Text;
                string pwd = neu.txt_pwd.Text;
                
                // The "runas" verb only takes effect with UseShellExecute set to true. MakeCert
                // receives three positional arguments in this order: subject, file name, password.
                ProcessStartInfo info = new ProcessStartInfo()
                {
                    FileName = file,
                    UseShellExecute = true,
                    Verb = "runas", //Als Admin,
                    Arguments = QuoteArgument(subject) + " " + QuoteArgument(filename) + " " + QuoteArgument(pwd),
                };

                // Process.Start throws when the user declines the elevation prompt or the exe is
                // missing. Any exception is logged and reported as a user cancel. WaitForExit
                // blocks the UI thread until MakeCert ends.
                try
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start(info);
                    process.WaitForExit();
                }
                catch (Exception ex)
                {
                    // Appends to a log file at a fixed path. The call fails if that folder does
                    // not exist.
                    using (StreamWriter outputFile = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        outputFile.WriteLine("-------------------------------------------------------");
                        outputFile.WriteLine(DateTime.Now.ToString() + ": MakeCert " + ex.Message + Environment.NewLine);
                        outputFile.WriteLine(file);
                        outputFile.WriteLine("-------------------------------------------------------");
                        outputFile.Close();
                    }

                    MessageBox.Show(Properties.Language.str_userCanceled, Properties.Language.str_cancel, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Wraps a value in double quotes so that the standard Windows command-line parsing hands
        /// it back unchanged. Backslashes are counted rather than copied at once. Before a quote,
        /// each one is doubled and one more escapes the quote. Before any other character they stay
        /// literal. At the end they are doubled because the closing quote follows. For example,
        /// a\"b yields "a\\\"b" and C:\dir\ yields "C:\dir\\". A null value yields "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? "")
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled here so the closing quote is not read as escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the list from every *.o3s file in the certs folder. Each file's text is split
        /// on '#'. Directory.GetFiles throws if the folder is missing. The return value only
        /// reports whether any file was found.
        /// </summary>
        private bool getCertificates()
        {
            stp_Certificates.Items.Clear();

            string[] files = Directory.GetFiles(path + "\\certs", "*.o3s");
            if (files.Length>0)
            {
                foreach (string item in files)
                {
                    string[] align = File.ReadAllText(item).Split('#');
                    view_Settings_PSItem _borders = new view_Settings_PSItem();
                    _borders.border1.Background = Brushes.LightGray;
                    // Needs at least three '#' fields, and the second must have at least 10
                    // characters, or this line throws. For example, "alpha#0123456789xyz#ok" shows
                    // as "alpha (0123456789)" with status "ok".
                    _borders.lbl_Modul.Text = align[0] + " (" + align[1].Substring(0,10) + ")";
                    _borders.lbl_Status.Text = align[2];
                    _borders.image.Source = new BitmapImage(new System.Uri("/Images/cert1.png", UriKind.Relative));
                    // The full file path is kept in Tag, and MenuItem_Click deletes by it.
                    _borders.Tag = item;
                    stp_Certificates.Items.Add(_borders);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
       
        /// <summary>
        /// Builds a self-signed certificate with CertEnroll. The name is CN=subjectName. The key is
        /// 2048 bits, signature-only, in the machine context and plaintext-exportable. The hash is
        /// SHA512, and the only extended key usage is server authentication. The certificate is
        /// installed in the machine store and then exported.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName)
        {
            var dn = (CERTENROLLLib.CX500DistinguishedName)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2003-217D-11DA-B2A4-000E7BBB2B09")));
            dn.Encode($"CN={subjectName}", CERTENROLLLib.X500NameFlags.XCN_CERT_NAME_STR_NONE);

            var key = (CERTENROLLLib.CX509PrivateKey)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E200C-217D-11DA-B2A4-000E7BBB2B09")));
            key.ProviderName = "Microsoft Base Cryptographic Provider v1.0";
            // A machine-context key and the ContextMachine request below require the process to
            // run elevated.
            key.MachineContext = true;
            key.Length = 2048;
            key.KeySpec = CERTENROLLLib.X509KeySpec.XCN_AT_SIGNATURE;
            key.ExportPolicy = CERTENROLLLib.X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG;
            key.Create();

            var hashobj = (CERTENROLLLib.CObjectId)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2000-217D-11DA-B2A4-000E7BBB2B09")));
            hashobj.InitializeFromAlgorithmName(
                CERTENROLLLib.ObjectIdGroupId.XCN_CRYPT_HASH_ALG_OID_GROUP_ID,
                CERTENROLLLib.ObjectIdPublicKeyFlags.XCN_CRYPT_OID_INFO_PUBKEY_ANY,
                CERTENROLLLib.AlgorithmFlags.AlgorithmFlagsNone,
                "SHA512");

            var serverauthoid = (CERTENROLLLib.CObjectId)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2000-217D-11DA-B2A4-000E7BBB2B09")));
            serverauthoid.InitializeFromValue("1.3.6.1.5.5.7.3.1"); // Server Authentication

            var ekuoids = (CERTENROLLLib.CObjectIds)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2001-217D-11DA-B2A4-000E7BBB2B09")));
            ekuoids.Add(serverauthoid);

            var ekuext = (CERTENROLLLib.CX509ExtensionEnhancedKeyUsage)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2010-217D-11DA-B2A4-000E7BBB2B09")));
            ekuext.InitializeEncode(ekuoids);

            var cert = (CERTENROLLLib.CX509CertificateRequestCertificate)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2043-217D-11DA-B2A4-000E7BBB2B09")));
            cert.InitializeFromPrivateKey(CERTENROLLLib.X509CertificateEnrollmentContext.ContextMachine, key, "");
            // Subject and issuer are the same name, which makes the certificate self-signed.
            cert.Subject = dn;
            cert.Issuer = dn;
            // Validity starts one day back, so the certificate is already valid on a machine whose
            // clock runs slightly behind. It ends two years from now.
            cert.NotBefore = DateTime.Now.AddDays(-1);
            cert.NotAfter = DateTime.Now.AddYears(2);
            cert.X509Extensions.Add((CERTENROLLLib.CX509Extension)ekuext);
            cert.HashAlgorithm = hashobj;
            cert.Encode();

            var enrollment = (CERTENROLLLib.IX509Enrollment2)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("884E2046-217D-11DA-B2A4-000E7BBB2B09")));
            enrollment.InitializeFromRequest(cert);
            enrollment.CertificateFriendlyName = subjectName; // Optional: add a friendly name
            // For a self-signed request, CreateRequest returns the signed certificate itself, and
            // InstallResponse installs it. AllowUntrustedCertificate is needed because no trusted
            // root vouches for it.
            string csr = enrollment.CreateRequest(CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64);
            enrollment.InstallResponse(CERTENROLLLib.InstallResponseRestrictionFlags.AllowUntrustedCertificate, csr, CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64, "");

            // The certificate is exported as a base64 PFX with an empty password and the chain.
            // The bytes are loaded with that same empty password and marked exportable.
            return new X509Certificate2(
                Convert.FromBase64String(enrollment.CreatePFX("", CERTENROLLLib.PFXExportOptions.PFXExportChainWithRoot, CERTENROLLLib.EncodingType.XCN_CRYPT_STRING_BASE64)),
                "",
                X509KeyStorageFlags.Exportable);
        }

        private void stp_Certificates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Deletes the selected access file after confirmation. SelectedIndex is -1 when nothing is
        /// selected. The file is removed through the path in Tag, then the item is removed at the
        /// same index, so the list matches the disk without a reload.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            int intIndex = stp_Certificates.SelectedIndex;

            if (intIndex != -1)
            {
                if (MessageBox.Show(Properties.Language.str_DeleteAccessFile, Properties.Language.str_DeleteAccessFileHeader, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    //Datei löschen
                    File.Delete((stp_Certificates.SelectedItem as view_Settings_PSItem).Tag.ToString());
                    stp_Certificates.Items.RemoveAt(intIndex);
                }
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Not yet implemented", "Message", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
