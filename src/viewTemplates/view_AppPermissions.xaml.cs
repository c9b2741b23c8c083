/*
 * WPF control that loads its XAML, then sets its header to the str_aadapps language resource.
 */
using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_AppPermissions : UserControl
    {
        public view_AppPermissions()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates lbl_Header.
            lbl_Header.Content = Properties.Language.str_aadapps;
        }
    }
}
