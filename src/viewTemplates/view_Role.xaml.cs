/*
 * WPF control that loads its XAML, then labels its name and description fields from the language
 * resources.
 */
using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_Role : UserControl
    {
        public view_Role()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates both label fields.
            lbl_Name.Content = Properties.Language.str_name;
            lbl_Description.Content = Properties.Language.str_description;
        }
    }
}
