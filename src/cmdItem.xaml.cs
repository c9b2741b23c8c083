using System.Windows;
using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for cmdItem.xaml
    /// </summary>
    public partial class cmdItem : UserControl
    {
        public cmdItem()
        {
            // button1, image and tb_command stay null until InitializeComponent runs.
            InitializeComponent();
        }
    }
}
