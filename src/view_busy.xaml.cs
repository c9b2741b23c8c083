using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for view_busy.xaml: shown while a report runs, with the part the
    /// collectors are working on (App.runningInfo.Component).
    /// </summary>
    public partial class view_busy : UserControl
    {
        public view_busy()
        {
            InitializeComponent();
            DataContext = App.runningInfo;
        }
    }
}
