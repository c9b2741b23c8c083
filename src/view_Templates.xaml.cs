/*
 * Shows all templates in a data grid and, for the selected one, its services in a side panel, with
 * new, edit and delete commands. The list is read once in the constructor from the Templates table
 * into templateList, which becomes the grid's DataContext. New, edit and row double-click all open
 * view_TemplateDetails by replacing the main window content, after setting its Mode and
 * templateID. Delete removes a template only when no Reports row refers to it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Data.Sqlite;
using System.Data;

namespace Office365Checker
{
    /// <summary>
    /// Interaction Logic for view_Templates.xaml
    /// </summary>
    public partial class view_Templates : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Backing list for the grid; the constructor fills it once, and deleteTemplate removes
        /// entries from it directly.
        /// </summary>
        private TemplateList templateList = new TemplateList();

        public view_Templates()
        {
            InitializeComponent();
            dataGrid.Columns[0].Header = Properties.Language.str_name;
            dataGrid.Columns[1].Header = Properties.Language.str_description;
            dataGrid.Columns[2].Header = Properties.Language.str_active;
            fillCommands();
            getTemplateList();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataGrid.SelectedItem != null)
            {
                Template ti = dataGrid.SelectedItem as Template;
                // Reloads the selected template's services on each selection before binding them
                // to serviceGrid; a cleared selection leaves the panel as it is.
                ti.getServices(ti.id);
                serviceGrid.DataContext = ti.services;
                servicePanel.Visibility = System.Windows.Visibility.Visible;
            }
        }
        public bool getTemplateList()
        {

            // Rows arrive in Id order, with column 0 as Id, 1 as Name, 2 as Description and 3 as
            // Active; null values become 0, empty text or false.
            SqliteCommand cmd = new SqliteCommand("SELECT * FROM Templates ORDER BY Id", App.DBconn);
            if (App.DBconn.State != System.Data.ConnectionState.Open)
                App.DBconn.Open();

            SqliteDataReader rdr = cmd.ExecuteReader();
            while (rdr.Read())
            {
                Office365Checker.Template Zeile = new Office365Checker.Template();
                Zeile.id = rdr.IsDBNull(0) ? 0 : rdr.GetInt32(0);
                Zeile.name = rdr.IsDBNull(1) ? "" : rdr.GetString(1);
                Zeile.description = rdr.IsDBNull(2) ? "" : rdr.GetString(2);
                Zeile.active = rdr.IsDBNull(3) ? false : rdr.GetBoolean(3);
                Zeile.getServices(rdr.GetInt32(0));
                templateList.Add(Zeile);
            }
            rdr.Close();
            // The shared connection is closed after loading; the other methods reopen it when they
            // find it closed.
            App.DBconn.Close();
            dataGrid.DataContext = templateList;
            // Returns true once the list is bound.
            return true;
        }
        public void fillCommands()
        {
            cmdItem i1 = new Office365Checker.cmdItem();
            i1.tb_command.Text = Properties.Language.btn_new;
            i1.image.Source = new BitmapImage(new Uri(@"/Images/plus.png", UriKind.Relative));
            i1.button1.Click += newTemplate;
            cmdContainer.Children.Add(i1);
            cmdItem i2 = new Office365Checker.cmdItem();
            i2.tb_command.Text = Properties.Language.btn_edit;
            i2.image.Source = new BitmapImage(new Uri(@"/Images/rz1.png", UriKind.Relative));
            i2.button1.Click += changeTemplate;
            cmdContainer.Children.Add(i2);
            cmdItem i3 = new Office365Checker.cmdItem();
            i3.tb_command.Text = Properties.Language.btn_delete;
            i3.image.Source = new BitmapImage(new Uri(@"/Images/delete.png", UriKind.Relative));
            i3.button1.Click += deleteTemplate;
            cmdContainer.Children.Add(i3);
        }

        private void newTemplate(object sender, RoutedEventArgs e)
        {
            Office365Checker.view_TemplateDetails u = new view_TemplateDetails();
            MainWindow win = System.Windows.Application.Current.MainWindow as MainWindow;

            // Mode 0 with id -1 makes the details view start as a new template with a service
            // tree. Both are set before the view is shown, because its Loaded handler reads them.
            u.Mode = 0;
            u.templateID = -1;
            win.mainContainer.Content = u;
        }
        private void changeTemplate(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItem != null)
            {
                Office365Checker.view_TemplateDetails u = new view_TemplateDetails();
                MainWindow win = System.Windows.Application.Current.MainWindow as MainWindow;

                // Mode 1 loads the selected row into the details form.
                u.Mode = 1;
                u.templateID = (dataGrid.SelectedItem as Template).id;
                win.mainContainer.Content = u;
            }
            else
                System.Windows.MessageBox.Show(Properties.Language.str_selecttemplate, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Stop);
        }
        private void deleteTemplate(object sender, RoutedEventArgs e)
        {
            if (dataGrid.SelectedItem != null)
            {
                // Deletion is refused when any Reports row uses this template.
                int ID = (dataGrid.SelectedItem as Template).id;

                SqliteCommand cmd = new SqliteCommand("SELECT * FROM Reports Where TemplateId=" + ID.ToString(), App.DBconn);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                    App.DBconn.Open();
                using SqliteDataReader rdr = cmd.ExecuteReader();
                rdr.Read();
                if (rdr.HasRows)
                {
                    MessageBox.Show(Properties.Language.str_templateused, Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
                // Service links are deleted before the template row, so no Template_config row is
                // left pointing at a removed Id.
                SqliteCommand cmd1 = new SqliteCommand("Delete From Template_config WHERE TemplateId=" + ID.ToString(), App.DBconn);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                    App.DBconn.Open();

                cmd1.ExecuteNonQuery();
                SqliteCommand cmdn = new SqliteCommand("DELETE FROM Templates WHERE Id=" + ID.ToString(), App.DBconn);

                cmdn.ExecuteNonQuery();
                (dataGrid.DataContext as TemplateList).Remove(dataGrid.SelectedItem as Template);
                dataGrid.Refresh();
                servicePanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
                System.Windows.MessageBox.Show(Properties.Language.str_selecttemplate, Properties.Language.str_selection2, MessageBoxButton.OK, MessageBoxImage.Stop);
        }

        private void RowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking opens the selected row in edit mode, like the edit command; without
            // a selection, nothing happens.
            if (dataGrid.SelectedItem == null)
                return;
            Office365Checker.view_TemplateDetails u = new view_TemplateDetails();
            MainWindow win = System.Windows.Application.Current.MainWindow as MainWindow;
            u.Mode = 1;
            u.templateID = (dataGrid.SelectedItem as Template).id;
            win.mainContainer.Content = u;
        }

    }
}
