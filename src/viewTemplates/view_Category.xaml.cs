using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_Category : UserControl
    {
        /// <summary>
        /// One area of a report: header and image, its entries are added to stackItems by other code.
        /// </summary>
        public view_Category()
        {
            InitializeComponent();
        }
    }
}
