/*
 * Shows how many reports and templates are stored: when the control loads, it counts rows in the
 * Reports and Templates tables through the shared App.DBconn and writes each count into a text
 * box. The constructor sets the group header and two labels from the language resources, and the
 * selection handler does nothing.
 */
using Office365Checker.Properties;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Data.Sqlite;
using System.Data;


namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for view_Overview.xaml
    /// </summary>
    public partial class view_Overview
    {
        public view_Overview()
        {
            InitializeComponent();
            groupBox1.Header = Properties.Language.str_data;
            label0.Content = Properties.Language.str_noReports;
            label01.Content = Properties.Language.str_noTemplates;
        }

        private void ListSelection_Changed(object sender, SelectionChangedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The connection is opened only if it is closed, and it stays open afterwards. A Count
            // query without GROUP BY returns a single row, so a table with 12 rows shows as "12".
            using var q1 = new SqliteCommand("SELECT Count(GUID) FROM Reports", App.DBconn);
            if (App.DBconn.State != ConnectionState.Open) App.DBconn.Open();
            var sdr = q1.ExecuteReader();
            if (sdr.HasRows)
            {
                sdr.Read();
                txt_User.Text = sdr.GetInt32(0).ToString();
            }

            using var q2 = new SqliteCommand("SELECT Count(Id) FROM Templates", App.DBconn);
            if (App.DBconn.State != ConnectionState.Open) App.DBconn.Open();
            // The first reader is closed before the second query runs on the same connection.
            sdr.Close();
            sdr = q2.ExecuteReader();
            if (sdr.HasRows)
            {
                sdr.Read();
                txt_Zusatz.Text = sdr.GetInt32(0).ToString();
            }
            sdr.Close();
        }
    }
}
