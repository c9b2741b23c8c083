/*
 * Code-behind for a WPF user control; its constructor only builds the visual tree declared in the
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for compareDifference.xaml
    /// </summary>
    public partial class CompareDifference : UserControl
    {
        public CompareDifference()
        {
            InitializeComponent();
        }
    }
}
