/*
 * Shows a dialog with localized labels and reports through the public cancel field whether it
 * closed via OK.
 */
using System.Windows;
using System.Windows.Controls;
using Office365Checker.Properties;
using Window = System.Windows.Window;

namespace Office365Checker;

/// <summary>
///     Interaction logic for view_CertData.xaml
/// </summary>
public partial class view_CertData : Window
{
    /// <summary>
    /// Stays true unless OK is clicked, so closing by Cancel or the window frame counts as
    /// cancelled.
    /// </summary>
    public bool cancel = true;

    public view_CertData()
    {
        InitializeComponent();
        lbl_Filename.Content = Properties.Language.str_fileName;
        lbl_CertPwd.Content = Properties.Language.str_certPwd;
        lbl_CertText.Text = Properties.Language.str_CertCreateText;
        txt_btnCAncel.Text = Properties.Language.str_cancel;
    }

    private void btn_OK_Click(object sender, RoutedEventArgs e)
    {
        // Cleared before Close so callers see the result once the window has closed.
        cancel = false;
        Close();
    }

    private void btn_cancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
