/*
 * WPF control that loads its XAML, then shows the str_aadroles language resource as its header.
 */
using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_AADRoles : UserControl
    {
        public view_AADRoles()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates lbl_Header.
            lbl_Header.Content = Properties.Language.str_aadroles;
        }
    }
}
