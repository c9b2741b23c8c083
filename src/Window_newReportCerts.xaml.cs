/*
 * Runs the dialog that picks a report template and a way to sign in before a new report starts.
 * The constructor fills the template list from the SQLite Templates table and the certificate list
 * from .o3s files in a fixed folder. The two radio buttons switch the form between account login
 * and certificate login. On OK, btn_save_Click checks the licensed domain and, in certificate
 * mode, decrypts the chosen file with the typed password and writes credentials and settings into
 * static App state. The caller reads cancel and templateId after the window closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Security;
using System.Windows.Media;
using Microsoft.Data.Sqlite;

namespace Office365Checker {
	/// <summary>
	/// Interaction logic for Window_newReportCerts.xaml
	/// </summary>
	public partial class Window_newReportCerts : Window {
		/// <summary>
		/// Starts true, so any close other than a successful OK reads as cancelled; only
		/// btn_save_Click sets it to false.
		/// </summary>
		public bool cancel = true;
		/// <summary>
		/// The Id of the chosen Templates row, taken from the item's Tag; set only when the dialog
		/// succeeds.
		/// </summary>
		public int templateId;
		public SecureString securePW;
		public string userhash = "";
		public bool lockedMode = false;
		public string lockFile = "";

		public Window_newReportCerts() {
			InitializeComponent();
			lbl_template.Content = Office365Checker.Properties.Language.str_template;
			lbl_comment.Content = Office365Checker.Properties.Language.str_comment;
			lbl_user.Content = Office365Checker.Properties.Language.str_user1;
			lbl_pw.Content = Office365Checker.Properties.Language.str_pw;
			lbl_login.Content = Office365Checker.Properties.Language.str_Login;
			textBlock8.Text = Office365Checker.Properties.Language.str_ok;
			textBlock9.Text = Office365Checker.Properties.Language.str_cancel;
			rd_User.Content = Office365Checker.Properties.Language.str_account;
			rd_Certificate.Content = Office365Checker.Properties.Language.str_cert;
			Title = Office365Checker.Properties.Language.btn_new + " " + Office365Checker.Properties.Language.btn_reports;

			// getCerts runs second because, with no certificate files, it calls rd_User_Click and
			// switches the form to account mode.
			getTemplates();
			getCerts();
		}

		/// <summary>
		/// Only checks for an '@' and marks the box pink; it does not stop saving.
		/// </summary>
		private void txt_userName_LostFocus(object sender, RoutedEventArgs e) {
			if(txt_userName.Text.Contains('@') == false) {
				System.Console.Beep();
				txt_userName.Background = Brushes.LightPink;
			} else {
				txt_userName.Background = Brushes.White;
			}
		}

		private void btn_cancel_Click(object sender, RoutedEventArgs e) {
			cancel = true;
			Close();
		}

		private void btn_save_Click(object sender, RoutedEventArgs e) {
			// Without a chosen template the dialog stays open.
			if(drp_Template.SelectedItem == null) return;
			Boolean licensed = false;

			if(rd_Certificate.IsChecked == true) {
				// The Tag is the full file path stored by getCerts; the file is '#'-separated,
				// with the encrypted block in field 4, the domain in field 0 and the certificate
				// file name in field 3.
				string[] certString = System.IO.File.ReadAllText(((ComboBoxItem)drp_Certficate.SelectedItem).Tag.ToString()).Split('#');
				// The key is the plain text in txt_pw_1, not the asterisks shown in txt_pw.
				string[] certContent = Encrypt.DecryptString(certString[4], txt_pw_1.Text).Split('#');

				//test for correct password
				if(certContent[0] != "office365checker") {
					// Both password boxes are cleared and focus returns, so the dialog stays open
					// for another try.
					MessageBox.Show(Office365Checker.Properties.Language.str_wrongUserPW, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
					txt_pw.Text = "";
					txt_pw_1.Text = "";
					txt_pw_1.Focus();
					return;
				}

				//test for correct domain
				if(App.license.Domain.Length > 0) {
					// Only the license side is lowercased before the substring test; a license
					// domain "Contoso.com" accepts a field value of "contoso".
					var chkDomain = certString[0];
					if(App.license.Domain.ToLower().Contains(chkDomain) == false) {
						licensed = false;
						MessageBox.Show(Office365Checker.Properties.Language.str_NotLicensedDomain, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
					} else {
						licensed = true;
					}
				} else {
					licensed = true;
				}

				// App state is written here even when the domain check failed and the dialog stays
				// open.
				App.useCertificate = true;
				App.password.Clear();
				foreach(char c in certContent[1]) {
					App.password.AppendChar(c);
				}
				App.certPassword = certContent[1];
				App.certPath = "c:\\data\\office365checker\\certs\\" + certString[3];
				App.certDomain = certString[0];
				App.Settings["TenantId"] = certContent[2];
				App.Settings["ClientId"] = certContent[3];
				App.Settings["ClientSecret"] = certContent[4];
				App.Settings["useGraph"] = "1";
				// An empty field 5 leaves App.isRestricted as it was.
				if(certContent[5] != "") {
					App.isRestricted = true;
					App.restrictionField = certContent[5];
					App.restrictionValue = certContent[6];
				}
				// Only the exact text "True" turns on admin-only counting.
				App.adminCountOnly = certContent[7] == "True";

				if(licensed == true) {
					App.Settings["useMFA"] = "1";
					cancel = false;
					templateId = (int)((ComboBoxItem)drp_Template.SelectedItem).Tag;
					Close();
				}
			} else {

				// In account mode the restriction fields change only when Restricted is "1";
				// otherwise App keeps its earlier values.
				if(App.Settings["Restricted"] == "1") {
					App.isRestricted = true;
					if(App.Settings["RestrictField"] != "") {
						App.restrictionField = App.Settings["RestrictField"];
					} else {
						App.restrictionField = "";
					}
					if(App.Settings["RestrictValue"] != "") {
						App.restrictionValue = App.Settings["RestrictValue"];
					} else {
						App.restrictionValue = "";
					}
					if(App.Settings["RestrictAdmin"] == "1") {
						App.adminCountOnly = true;
					} else {
						App.adminCountOnly = false;
					}
				}

				if(App.license.Domain.Length > 0) {
					//test for correct domain
					string checkstring = "";
					string user = txt_userName.Text;
					int start = user.LastIndexOf('@');
					int end = user.LastIndexOf('.');
					// If the name has no usable '@' or '.', licensed stays false, so the dialog
					// stays open without a message.
					if(start > 0 && end > 0) {
						checkstring = user.Substring(start + 1, end - start - 1).ToLower();
						checkstring = checkstring.Replace(".onmicrosoft", "");

						if(App.license.Domain.ToLower().Contains(checkstring) == false) {
							licensed = false;
							MessageBox.Show(Office365Checker.Properties.Language.str_NotLicensedDomain, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
						} else {
							licensed = true;
						}
					}
				} else {
					licensed = true;
				}

				if(licensed == true) {
					cancel = false;
					templateId = (int)((ComboBoxItem)drp_Template.SelectedItem).Tag;
					Close();
				}
			}
		}

		private void rd_User_Click(object sender, RoutedEventArgs e) {
			clearUserNameAndPassword();

			drp_Certficate.Visibility = Visibility.Hidden;
			txt_userName.Visibility = Visibility.Visible;
			txt_userName.Text = App.Settings["AuditUser"];
			lbl_user.Content = Office365Checker.Properties.Language.str_user1;
			lbl_pw.Visibility = Visibility.Hidden;
			txt_password.Visibility = Visibility.Hidden;
			txt_pw.Visibility = Visibility.Hidden;
			txt_pw_1.Visibility = Visibility.Hidden;
		}

		private void rd_Certificate_Click(object sender, RoutedEventArgs e) {
			clearUserNameAndPassword();
			txt_userName.Visibility = Visibility.Hidden;
			drp_Certficate.Visibility = Visibility.Visible;
			lbl_user.Content = Office365Checker.Properties.Language.str_cert;
			lbl_pw.Visibility = Visibility.Visible;
			txt_password.Visibility = Visibility.Hidden;
			txt_pw.Visibility = Visibility.Visible;
			txt_pw_1.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Rebuilds the mask on each change, one asterisk per character; five typed characters show
		/// "*****".
		/// </summary>
		private void Txt_pw_1_TextChanged(object sender, TextChangedEventArgs e) {
			string password = txt_pw_1.Text;
			txt_pw.Text = "";
			for(int x = 1; x <= password.Length; x++) {
				txt_pw.Text += "*";
			}
		}

		/// <summary>
		/// Each item's Tag holds the Id as an int, which btn_save_Click casts back. With no active
		/// templates, a message appears and cancel is set, but the window still opens.
		/// </summary>
		public void getTemplates() {
			SqliteCommand cmd = new SqliteCommand("SELECT Name, Id FROM Templates WHERE Active=1 ORDER  By Name", App.DBconn);
			if(App.DBconn.State != ConnectionState.Open) {
				App.DBconn.Open();
			}
			SqliteDataReader reader = cmd.ExecuteReader();
			if(reader.HasRows) {
				while(reader.Read()) {
					ComboBoxItem item = new ComboBoxItem();
					item.Content = reader.GetString(0);
					item.Tag = reader.GetInt32(1);
					drp_Template.Items.Add(item);
				}
			} else {
				MessageBox.Show(Office365Checker.Properties.Language.str_noTemplate, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK);
				this.cancel = true;
			}
		}

		/// <summary>
		/// Each item shows fields 0 and 2 of its file and keeps the file path as its Tag. With no
		/// files, the certificate option is disabled and account mode is applied by calling its
		/// click handler with a null event.
		/// </summary>
		private void getCerts() {
			string[] certList = Directory.GetFiles(@"c:\data\office365checker\certs", "*.o3s");

			if(certList.Length != 0) {
				drp_Certficate.Items.Clear();
				foreach(string cert in certList) {
					string[] certData = System.IO.File.ReadAllText(cert).Split('#');

					ComboBoxItem item = new ComboBoxItem();
					item.Content = certData[0] + " " + certData[2];
					item.Tag = cert;
					drp_Certficate.Items.Add(item);
				}
			} else {
				rd_Certificate.IsChecked = false;
				rd_Certificate.IsEnabled = false;
				rd_User.IsChecked = true;
				rd_User_Click(rd_User, null);
			}
		}

		/// <summary>
		/// Called on each mode switch so text from one mode does not carry into the other.
		/// </summary>
		private void clearUserNameAndPassword() {
			txt_password.Clear();
			txt_pw.Text = String.Empty;
			txt_pw_1.Text = String.Empty;
			txt_userName.Text = String.Empty;
		}
	}
}
