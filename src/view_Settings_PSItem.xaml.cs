using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for view_Settings_PSItem.xaml: one row of the module and certificate lists.
    /// </summary>
    public partial class view_Settings_PSItem : UserControl
    {
        public view_Settings_PSItem()
        {
            InitializeComponent();
        }
    }
}
