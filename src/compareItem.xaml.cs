/*
 * Code-behind for a WPF user control that loads its XAML layout and exposes three public fields,
 * which keep their default values until something assigns them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for compareItem.xaml
    /// </summary>
    public partial class CompareItem : UserControl
    {
        public string reportGUID;
        public int templateID;
        public bool baseline;

        public CompareItem()
        {
            InitializeComponent();
        }
    }
}
