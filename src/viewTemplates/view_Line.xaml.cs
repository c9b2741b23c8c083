using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_Line : UserControl
    {
        /// <summary>
        /// Separator between the entries of a role list.
        /// </summary>
        public view_Line()
        {
            InitializeComponent();
        }
    }
}
