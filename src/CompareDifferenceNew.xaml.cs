/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for CompareDifferenceNew.xaml
    /// </summary>
    public partial class CompareDifferenceNew : UserControl
    {
        public CompareDifferenceNew()
        {
            InitializeComponent();
        }
    }
}
