/*
 * WPF control that loads its XAML, then labels its three fields with the name, description and
 * status language strings.
 */
using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_Item : UserControl
    {
        public view_Item()
        {
            InitializeComponent();
            // These labels exist only once InitializeComponent has run.
            lbl_Label1.Content = Properties.Language.str_name;
            lbl_Label2.Content = Properties.Language.str_description;
            lbl_Label3.Content = Properties.Language.str_status;
        }
    }
}
