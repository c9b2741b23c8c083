/*
 * Lets the user create a template or edit the name, description and active flag of an existing
 * one, then returns to the template list. The hosting view sets Mode and templateID before placing
 * the control in the main window, and UserControl_Loaded reads them: Mode 0 builds a tree of
 * ImageTreeViewItem nodes from the Services table, and any other value loads the stored Templates
 * row. Selecting a node runs onChange, which flips its check box and copies the new state down two
 * levels. On save, GetSelectedCheckBoxes and GetChildControl walk the tree's visuals to collect
 * the ticked check boxes, whose Tag holds the service id written to Template_config.
 */
using Microsoft.Data.Sqlite;
using Office365Checker.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for view_TemplateDetails.xaml
    /// </summary>
    public partial class view_TemplateDetails : System.Windows.Controls.UserControl

    {
        /// <summary>
        /// Zero means a new template; any other value edits the row whose Id is templateID. It is
        /// read only in UserControl_Loaded and saveTemplate, so it must be set before the control
        /// loads, as the list view does before assigning it to the main window.
        /// </summary>
        public int Mode = 0;
        /// <summary>
        /// Id of the Templates row edited when Mode is not 0; the list view passes -1 for new
        /// templates.
        /// </summary>
        public int templateID = -1;
        public view_TemplateDetails()
        {
            InitializeComponent();
            lbl_name.Content = Properties.Language.str_name;
            lbl_description.Content = Properties.Language.str_description;
            chk_Active.Content = Properties.Language.str_active;
            // Adds the cancel and save buttons to the command bar; both leave this view by
            // replacing the main window content with a fresh template list.
            fillCommands();
        }
        public void fillCommands()
        {
            cmdItem i1 = new Office365Checker.cmdItem();
            i1.tb_command.Text = Properties.Language.str_cancel;
            i1.image.Source = new BitmapImage(new Uri(@"/Images/cancel.png", UriKind.Relative));
            i1.button1.Click += cancelemplate;
            cmdContainer.Children.Add(i1);
            cmdItem i2 = new Office365Checker.cmdItem();
            i2.tb_command.Text = Properties.Language.btn_save;
            i2.image.Source = new BitmapImage(new Uri(@"/Images/save.png", UriKind.Relative));
            i2.button1.Click += saveTemplate;
            cmdContainer.Children.Add(i2);
        }

        private void cancelemplate(object sender, RoutedEventArgs e)
        {
            // The new list view reads the Templates table in its constructor, so nothing is
            // written here and the list shows the stored state.
            Office365Checker.view_Templates u = new view_Templates();
            MainWindow win = System.Windows.Application.Current.MainWindow as MainWindow;
            win.areaImage.Source = new BitmapImage(new Uri(@"/Images/invoice.png", UriKind.Relative));
            win.areaTitle.Text = Properties.Language.btn_templates;
            win.mainContainer.Content = u;
        }

        private void saveTemplate(object sender, RoutedEventArgs e)
        {
            // An empty name stops the save and shows an error message box instead.
            if (txt_Name.Text.Length > 0)
            {
                // The Active flag is stored as 1 or 0.
                int Act = (bool)chk_Active.IsChecked ? 1 : 0;
                if (Mode == 0)
                {
                    // Name and description are passed as parameters; only the 0 or 1 Active value
                    // is joined into the SQL text.
                    SqliteCommand cmd1 = new SqliteCommand("INSERT INTO Templates(Name, Description,Active) Values(@name, @description," + Act.ToString() + ")", App.DBconn);
                    cmd1.Parameters.AddWithValue("@name", txt_Name.Text);
                    cmd1.Parameters.AddWithValue("@description", txt_Description.Text);
                    // The shared connection may have been closed by the list view's
                    // getTemplateList, so it is reopened before use.
                    if (App.DBconn.State != System.Data.ConnectionState.Open)
                        App.DBconn.Open();

                    cmd1.ExecuteNonQuery();
                    // The id of the new row is taken as the highest Id in Templates after the
                    // insert, and the service links below are written under it.
                    SqliteCommand cmd2 = new SqliteCommand("SELECT MAX(Id) FROM Templates", App.DBconn);
                    SqliteDataReader rdr2 = cmd2.ExecuteReader();
                    rdr2.Read();
                    int Id = rdr2.GetInt32(0);
                    rdr2.Close();
                    List<System.Windows.Controls.CheckBox> selectedCheckBoxes = new List<System.Windows.Controls.CheckBox>();
                    // Collects every ticked check box in the service tree, parents before their
                    // children; each one's Tag is the service id set through
                    // ImageTreeViewItem.Service, for example "17" for the Office 365 root node.
                    selectedCheckBoxes = GetSelectedCheckBoxes(treeView.Items);
                    foreach (CheckBox cb in selectedCheckBoxes)
                    {
                        // Writes one Template_config row per ticked service; an empty selection
                        // leaves the template with no service rows.
                        SqliteCommand cmdb = new SqliteCommand("INSERT INTO Template_config(TemplateID, ServiceId) VALUES(" + Id.ToString() + "," + cb.Tag.ToString() + ")", App.DBconn);
                        cmdb.ExecuteNonQuery();
                    }

                }
                else
                {
                    // In edit mode UserControl_Loaded builds no service tree, so only the
                    // Templates row is updated and its Template_config rows stay as they are.
                    SqliteCommand cmd1 = new SqliteCommand("UPDATE Templates SET Name=@name, Description=@description,Active=" + Act.ToString() + " where Id=" + templateID.ToString(), App.DBconn);
                    cmd1.Parameters.AddWithValue("@name", txt_Name.Text);
                    cmd1.Parameters.AddWithValue("@description", txt_Description.Text);
                    if (App.DBconn.State != System.Data.ConnectionState.Open)
                        App.DBconn.Open();

                    cmd1.ExecuteNonQuery();
                }
                Office365Checker.view_Templates u = new view_Templates();
                MainWindow win = System.Windows.Application.Current.MainWindow as MainWindow;
                // The new list view reads the table in its constructor, so it shows the saved row.
                win.mainContainer.Content = u;
            }
            else
                System.Windows.MessageBox.Show("Die Vorlage benötigt einen Namen!", "Fehler", MessageBoxButton.OK, MessageBoxImage.Stop);

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Offset added to the name column index: 0 reads column 3 for a de-DE UI culture, and
            // 2 reads column 5 for every other culture.
            int isDE = 0;
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag != "de-DE")
            {
                isDE = 2;
            }

            // For a new template, build the service tree under one root node; in edit mode, fill
            // the form from the stored row instead.
            if (Mode == 0)
            {
                ImageTreeViewItem rootItem = new ImageTreeViewItem();
                rootItem.name = "Office 365";
                rootItem.ImageUrl = new Uri(@"/images/O365.png", UriKind.Relative);
                rootItem.Service = "17";
                rootItem.IsExpanded = true;
                // Each row with subkey 0 yields one main service key; key 10 is skipped in the
                // loop below.
                SqliteCommand cmdS = new SqliteCommand("SELECT [key] FROM Services WHERE subkey=0 ORDER BY [key]", App.DBconn);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                    App.DBconn.Open();

                using SqliteDataReader rdrS = cmdS.ExecuteReader();
                if (rdrS.HasRows)
                {
                    while (rdrS.Read())
                    {
                        // Main services
                        int serviceKey = rdrS.GetInt32(0);
                        if (serviceKey != 10)
                        {
                            // Reads every row for this key. Ordering by subkey puts the subkey 0
                            // row, which fills serviceItem, ahead of its sub-services when subkeys
                            // are not negative.
                            SqliteCommand cmd = new SqliteCommand("SELECT * FROM Services WHERE [key]=" + serviceKey.ToString() + " ORDER BY [subkey]", App.DBconn);
                            if (App.DBconn.State != System.Data.ConnectionState.Open)
                                App.DBconn.Open();

                            SqliteDataReader rdr = cmd.ExecuteReader();

                            // One node per main key; the sub-service rows below attach to it even
                            // when it is not added to the root.
                            ImageTreeViewItem serviceItem = new ImageTreeViewItem();
                            while (rdr.Read())
                            {
                                // A 0 in column 2 marks the row that describes the main service
                                // itself.
                                if (rdr.GetInt32(2) == 0)
                                {

                                    // The name comes from column 3 or 5 depending on isDE; column
                                    // 4 holds the icon file name under /images/.
                                    serviceItem.name = rdr.GetString(3 + isDE);
                                    // service ID
                                    serviceItem.Service = rdr.GetInt32(0).ToString();
                                    serviceItem.ImageUrl = new Uri(" /images/" + rdr.GetString(4), UriKind.Relative);
                                    serviceItem.IsExpanded = true;
                                    if (rdr.GetInt32(1) == 300)
                                    {
                                        // This node is disabled, so the user cannot select it; its
                                        // check box still follows the root when onChange
                                        // propagates from there.
                                        serviceItem.IsEnabled = false;
                                    }
                                    // The node is left out when its column 1 value is 30 and the
                                    // MSCommerce setting is "0", or 50 and OrgSettings is "0";
                                    // every other value is added.
                                    if ((rdr.GetInt32(1) != 30 || App.Settings["MSCommerce"] != "0") && (rdr.GetInt32(1) != 50 || App.Settings["OrgSettings"] != "0"))
                                        rootItem.Items.Add(serviceItem);

                                }
                                else
                                {
                                    // sub services
                                    ImageTreeViewItem childitem = new ImageTreeViewItem();
                                    childitem.name = rdr.GetString(3 + isDE);
                                    childitem.Service = rdr.GetInt32(0).ToString();
                                    childitem.ImageUrl = new Uri(" /images/" + rdr.GetString(4), UriKind.Relative);
                                    childitem.IsExpanded = true;
                                    // Under key 200, the sub-services with id 8 and 10 are not
                                    // shown.
                                    if (serviceKey == 200 && (childitem.Service == "8" || childitem.Service == "10"))
                                        continue;
                                    // This sub-service appears only when the useAADPreview setting
                                    // is "1".
                                    if (childitem.name == "Privileged Identity Management")
                                    {
                                        if (App.Settings["useAADPreview"] == "1")
                                            serviceItem.Items.Add(childitem);
                                    }
                                    else serviceItem.Items.Add(childitem);
                                }
                            }
                            // Each per-key reader is closed before the next key's command runs.
                            rdr.Close();
                        }
                    }
                    // The root is added only when the services query returned rows, after all its
                    // children are attached.
                    treeView.Items.Add(rootItem);
                    rdrS.Close();
                }
            }
            else
            {
                // Edit mode loads the name, description and active flag of templateID into the
                // form.
                SqliteCommand cmd = new SqliteCommand("SELECT Name, Description,  Active FROM Templates where Id=" + templateID.ToString(), App.DBconn);
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                    App.DBconn.Open();

                SqliteDataReader rdr = cmd.ExecuteReader();
                rdr.Read();
                txt_Name.Text = rdr.GetString(0);
                txt_Description.Text = rdr.GetString(1);
                // Active is read as a boolean from the 0 or 1 stored by saveTemplate.
                chk_Active.IsChecked = rdr.GetBoolean(2);
                rdr.Close();
            }
        }

        /// <summary>
        /// Walks the items depth-first. For each item it tests the item's own check box, then
        /// appends the ticked boxes of its descendants, so a parent is listed before its children.
        /// The check box is found by name through GetChildControl in the item's visual tree, and an
        /// item whose template has not been applied has no visual children, so it adds nothing of
        /// its own. Every item must be a TreeViewItem, or the foreach cast throws.
        /// </summary>
        private List<System.Windows.Controls.CheckBox> GetSelectedCheckBoxes(ItemCollection items)
        {
            List<System.Windows.Controls.CheckBox> checkedCheckBoxes = new List<System.Windows.Controls.CheckBox>();

            foreach (TreeViewItem item in items)
            {
                UIElement checkBoxElement = GetChildControl((UIElement)item, "chk");
                if (checkBoxElement != null)
                {
                    CheckBox checkBox1 = (CheckBox)checkBoxElement;
                    // A null IsChecked counts as not ticked.
                    if (checkBox1.IsChecked.HasValue)
                    {
                        if (checkBox1.IsChecked.Value)
                        {
                            checkedCheckBoxes.Add(checkBox1);
                        }
                    }
                }
                List<System.Windows.Controls.CheckBox> subs = GetSelectedCheckBoxes(item.Items);
                checkedCheckBoxes = checkedCheckBoxes.Concat(subs).ToList();
            }
            return checkedCheckBoxes;
        }
        /// <summary>
        /// Searches the visual tree below parentObject depth-first for the first FrameworkElement
        /// whose Name equals childName; the parent itself is not tested. Returns null when
        /// parentObject is null or no match exists.
        /// </summary>
        private UIElement GetChildControl(DependencyObject parentObject, string childName)
        {
            UIElement control = null;
            if (parentObject != null)
            {
                int childCounts = VisualTreeHelper.GetChildrenCount(parentObject);
                for (int i = 0; i < childCounts; i++)
                {
                    DependencyObject childObject = VisualTreeHelper.GetChild(parentObject, i);
                    if ((childObject is System.Windows.FrameworkElement) && (((FrameworkElement)childObject).Name == childName))
                    {
                        control = childObject as UIElement;
                        break;
                    }
                    else
                    {
                        // Descends into a non-matching child and stops at the first hit, so later
                        // siblings are not searched.
                        control = GetChildControl(childObject, childName);
                        if (control != null)
                            break;
                    }
                }

            }
            return control;
        }
        /// <summary>
        /// Selection acts as the tick gesture, because each node's check box is disabled. Example:
        /// selecting an unticked service ticks it and its sub-services; because it is then
        /// deselected, selecting it again unticks them all.
        /// </summary>
        private void onChange(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Toggle the ticked / unticked state of the TreeViewItem
            // we just selected.

            ImageTreeViewItem newSelectedItem = e.NewValue as ImageTreeViewItem;

            // When NewValue is not an ImageTreeViewItem, for example null, nothing changes.
            if (newSelectedItem != null)
            {
                // Set IsChecked to the opposite of its current value.
                bool newState = !newSelectedItem.isChecked;
                newSelectedItem.isChecked = newState;

                // As this item will still be Selected, the colour will not
                // change from SystemColors.HighlightBrushKey when the treeview
                // loses focus.  This is not the norm, so we manually Deselect
                // this item to get the typical appearance.
                newSelectedItem.IsSelected = false;

                // Set the IsChecked state of the TreeViewItem's descendants
                // to be the same as our newSelectedItem item.
                foreach (ImageTreeViewItem item in newSelectedItem.Items)
                {
                    // Box returns the node's name. Children named str_OrgSettings, str_MSCommerce
                    // or "Microsoft Viva" keep their state, and so do their sub-services, so
                    // ticking the root leaves those branches unchanged. Only children and
                    // grandchildren are set; deeper levels are not reached.
                    if (item.Box != Properties.Language.str_OrgSettings && item.Box != Properties.Language.str_MSCommerce && item.Box != "Microsoft Viva")
                    {
                        item.isChecked = newState;
                        foreach (ImageTreeViewItem item2 in item.Items)
                        {
                            item2.isChecked = newState;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// TreeViewItem whose header is an icon and a disabled check box named chk. The check box
        /// holds the display text, the tick state and, in its Tag, the service id.
        /// </summary>
        public class ImageTreeViewItem : TreeViewItem
        {
            private string _name = "";
            public ImageTreeViewItem()
            {
                // Builds _image and _checkBox first; every property below dereferences them, so
                // they must exist before any setter runs.
                CreateTreeViewItemTemplate();
            }

            private Uri _imageUrl;
            private Image _image;
            public Uri ImageUrl
            {
                get { return _imageUrl; }
                set
                {
                    _imageUrl = value;
                    _image.Source = new BitmapImage(value);
                }
            }
            private CheckBox _checkBox;
            /// <summary>
            /// Stored in the check box Tag so that GetSelectedCheckBoxes, which only sees check
            /// boxes, can recover the service id.
            /// </summary>
            public string Service
            {
                get { return _checkBox.Tag.ToString(); }
                set { _checkBox.Tag = value; }
            }
            /// <summary>
            /// Reads the stored name, but writing changes only the shown text and leaves _name, and
            /// so the getter, unchanged.
            /// </summary>
            public string Box
            {
                get { return _name; }
                set { _checkBox.Content = value; }
            }
            public string name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    _checkBox.Content = value;
                }
            }
            /// <summary>
            /// Maps straight to the check box state, which starts as unticked for a new CheckBox.
            /// </summary>
            public bool isChecked
            {
                get { return _checkBox.IsChecked.Value ; }
                set { _checkBox.IsChecked = value; }
            }

            /// <summary>
            /// Builds our TreeViewItem's header (image and check box) at runtime.
            /// </summary>
            private void CreateTreeViewItemTemplate()
            {
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                _image = new Image();
                _image.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                _image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                _image.Width = 16;
                _image.Height = 16;
                _image.Margin = new Thickness(2);
                sp.Children.Add(_image);

                _checkBox = new CheckBox();
                // GetSelectedCheckBoxes finds the box through this name.
                _checkBox.Name = "chk";
                _checkBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                _checkBox.Content = _name;
                // Disabled so a click cannot tick it directly; onChange toggles it when the node
                // is selected.
                _checkBox.IsEnabled = false;
                sp.Children.Add(_checkBox);

                this.Header = sp;
            }
        }

    }
}
