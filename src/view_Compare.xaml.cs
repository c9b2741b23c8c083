/*
 * Screen for picking two stored runs of a template and showing how they differ area by area.
 * UserControl_Loaded fills the left list with every report whose Result is not 'Fehlgeschlagen',
 * baselines first and tinted green; picking one lists comparable reports on the right, and picking
 * one there shows the compare command. cmd2_click loads the data rows of both reports into
 * strOriginal and strCompare, replaces the lists with one tile per area and asks
 * getDifferenceCount for each differing area's counts. The Word command writes those counts to a
 * document, Details builds a full PDF through getDifference, and Close swaps in a fresh view.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using ObjectsComparer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for view_Compare.xaml
    /// </summary>
    public partial class view_Compare : UserControl
    {
        //
        // See 'view_Compare.cs'
        //

        public view_Compare()
        {
            // The commands are built right after the XAML parts exist, because fillCommands adds
            // to cmdContainer and the handlers below address those buttons by their child index.
            InitializeComponent();
            fillCommands();
        }
        /// <summary>
        /// Fills the left list. The query joins each report with its template to get the template
        /// name, drops rows whose Result is 'Fehlgeschlagen', and sorts baselines first and then by
        /// RunDate, newest first, through SQLite's datetime().
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            using SqliteCommand cmd = new SqliteCommand("select a.GUID, a.TemplateId, a.RunDate, a.Result, a.Comment, a.Baseline,b.Name  from Reports as a, Templates as b  Where (a.TemplateID=b.ID  AND a.Result !='Fehlgeschlagen') ORDER By Baseline desc, datetime(RunDate) DESC", App.DBconn);
            // App.DBconn is shared by the whole application; it is opened here only when it is not
            // already open, and it is left open afterwards.
            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            using SqliteDataReader reader = cmd.ExecuteReader();
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    // Column positions follow the select list: 0 GUID, 1 TemplateId, 2 RunDate, 3
                    // Result, 4 Comment, 5 Baseline and 6 template name. RunDate is read without a
                    // null check; a NULL in the other columns becomes an empty string, 0 or false.
                    CompareItem myUC = new CompareItem
                    {
                        lbl_RunDate = { Text = reader.GetString(2) },
                        lbl_Comment = { Text = !reader.IsDBNull(4) ? reader.GetString(4) : "" },
                        reportGUID = !reader.IsDBNull(0) ? reader.GetString(0) : "",
                        templateID = !reader.IsDBNull(1) ? reader.GetInt32(1) : 0,
                        baseline = !reader.IsDBNull(5) ? reader.GetBoolean(5) : false
                    };
                    // Appended rather than assigned, so the template name follows whatever text
                    // the tile's label already holds.
                    myUC.lbl_Template.Text += !reader.IsDBNull(6) ? reader.GetString(6) : "";
                    // Baseline reports stand out with a light green background in the left list.
                    if (myUC.baseline == true)
                    {
                        myUC.border1.Background = System.Windows.Media.Brushes.LightGreen;
                    }
                    stpOriginal.Items.Add(myUC);
                }
            }

        }

        /// <summary>
        /// Adds four command tiles to cmdContainer in a fixed order that the other handlers rely
        /// on: child 0 closes, child 1 compares, child 2 writes the Word summary and child 3 the
        /// Details PDF. Only Close starts visible; the selection handlers and cmd2_click show or
        /// hide the others by index, so inserting a tile here shifts every index they use.
        /// </summary>
        public void fillCommands()
        {
            cmdItem item1 = new cmdItem
            {
                tb_command = { Text = Office365Checker.Properties.Language.btn_close },
                image = { Source = new BitmapImage(new Uri("/Images/okay.png", UriKind.Relative)) }
            };
            item1.button1.Click +=
            new RoutedEventHandler(cmd1_click);
            cmdContainer.Children.Add(item1);

            cmdItem item2 = new cmdItem
            {
                tb_command = { Text = Office365Checker.Properties.Language.btn_compare },
                image = { Source = new BitmapImage(new Uri("/Images/scan.png", UriKind.Relative)) }
            };
            item2.button1.Click +=
            new RoutedEventHandler(cmd2_click);
            cmdContainer.Children.Add(item2);

            // Hidden until a report has been picked in the right-hand list.
            item2.Visibility = Visibility.Hidden;

            cmdItem item3 = new cmdItem
            {
                tb_command = { Text = "Word" },
                image = { Source = new BitmapImage(new Uri("/Images/word.png", UriKind.Relative)) }
            };
            item3.button1.Click +=
            new RoutedEventHandler(cmd3_click);
            cmdContainer.Children.Add(item3);
            // Word and Details stay hidden until cmd2_click finds an area that differs.
            item3.Visibility = Visibility.Hidden;

            cmdItem item4 = new cmdItem
            {
                tb_command = { Text = "Details" },
                image = { Source = new BitmapImage(new Uri("/Images/pdf.png", UriKind.Relative)) }
            };
            item4.button1.Click +=
            new RoutedEventHandler(details_click);
            cmdContainer.Children.Add(item4);
            // The Details tile shows the pdf image; details_click saves its result as a PDF.
            item4.Visibility = Visibility.Hidden;

        }


        /// <summary>
        /// Builds the detailed report in Word through COM and saves it as a PDF in the folder from
        /// the docPath setting. Any exception, including Word not being installed, is shown in a
        /// message, and a Word that has already started is quit.
        /// </summary>
        private void details_click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            Microsoft.Office.Interop.Word.Application wordApp = null;
            try
            {
                // order stays 0 while the original's RunDate is the same as or earlier than the
                // compare date, and becomes 1 when it is later. It is passed to getDifference for
                // every section and also decides which date the header labels Original.
                int order = 0;
                Microsoft.Office.Interop.Word.Documents docs;

                // Format order of dates
                try
                {
                    // The dates are first parsed with the current culture and then, on a
                    // FormatException, as German dates. A date that fails both throws from inside
                    // the catch and ends in the outer catch, so no report is made.
                    if (DateTime.Parse(strOriginalDate) > DateTime.Parse(strCompareDate))
                    {
                        order = 1;
                    }
                }
                catch (FormatException)
                {
                    // The fallback reads both dates with de-DE rules, day before month; when
                    // either date fails this parse too, the FormatException leaves the inner catch
                    // and the outer catch shows it, before Word is started.
                    if (DateTime.Parse(strOriginalDate, new System.Globalization.CultureInfo("de-DE", false)) > DateTime.Parse(strCompareDate, new System.Globalization.CultureInfo("de-DE", false)))
                    {
                        order = 1;
                    }
                }

                //Start docx
                wordApp = new Microsoft.Office.Interop.Word.Application();
                docs = wordApp.Documents;
                // Kept hidden while the document is built, so the user never sees this Word
                // window.
                wordApp.Visible = false;
                // Missing.Value fills the optional COM parameters of Documents.Add and
                // TablesOfContents.Add.
                object missing = System.Reflection.Missing.Value;
                Microsoft.Office.Interop.Word.Document doc = docs.Add(ref missing, ref missing, ref missing, ref missing);
                Microsoft.Office.Interop.Word.Selection selection = wordApp.Selection;
                // Kept in an object because Selection.set_Style takes the style by reference.
                Object styleHeading1 = Microsoft.Office.Interop.Word.WdBuiltinStyle.wdStyleHeading1;

                // Header
                selection.Font.Size = 32;
                selection.TypeText("Microsoft 365 Checker\n");
                selection.TypeParagraph();
                selection.TypeText(Office365Checker.Properties.Language.str_comparison + "\n");

                selection.Font.Size = 12;
                selection.TypeText("Original\n");
                // With order 1 the compare date is printed under Original, so that heading always
                // names the earlier run.
                if (order == 0) { selection.TypeText(strOriginalDate); } else { selection.TypeText(strCompareDate); }
                selection.TypeText("\n" + Office365Checker.Properties.Language.str_comparison + "\n");
                if (order == 0) { selection.TypeText(strCompareDate); } else { selection.TypeText(strOriginalDate); }
                selection.TypeParagraph();
                selection.TypeParagraph();

                // Table of Contents
                Microsoft.Office.Interop.Word.Range range = selection.Range;
                Microsoft.Office.Interop.Word.TablesOfContents toc = doc.TablesOfContents;
                toc.Add(range, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                // The page break puts the table of contents on a page of its own before the first
                // area section.
                selection.InsertBreak(Microsoft.Office.Interop.Word.WdBreakType.wdPageBreak);

                // Main
                for (int i = 0; i <= strOriginal.GetLength(0) - 1; i++)
                {
                    if (String.Equals(strOriginal[i, 1], strCompare[i, 1], StringComparison.OrdinalIgnoreCase) == false)
                    {
                        // The audit areas are recognised by their display name from column 2,
                        // which holds the German or English name, and get a fixed note instead of
                        // a difference listing.
                        if ((strOriginal[i, 2] == "AuditLogs") || (strOriginal[i, 2] == "Unified Audit Log"))
                        {
                            selection.set_Style(ref styleHeading1);
                            selection.TypeText(strOriginal[i, 2]);
                            selection.TypeParagraph();
                            selection.TypeText(Office365Checker.Properties.Language.str_NoAuditLog);
                            // Audit sections end without a page break, so the next section
                            // continues on the same page.
                            selection.TypeParagraph();
                        }
                        else
                        {




                            selection.set_Style(ref styleHeading1);
                            selection.TypeText(strOriginal[i, 2]);
                            selection.TypeParagraph();


                            // This changes the JSON in strOriginal and strCompare in place. Making
                            // a second Details report after a comparison can wrap the five
                            // single-object areas again, and their sections then show an error
                            // line.
                            List<String> lines = getDifference(i, order);

                            for (int j = 0; j < lines.Count(); j++)
                            {
                                // Each line from getDifference already begins with a newline, so
                                // typing them back to back puts every entry on its own line.
                                selection.TypeText(lines[j]);
                            }

                            selection.TypeParagraph();
                            selection.InsertBreak(Microsoft.Office.Interop.Word.WdBreakType.wdPageBreak);

                        }
                    }
                }




                // Finish and save word
                doc.Range().ParagraphFormat.SpaceAfter = 0;
                // Fills the table of contents now that every heading exists; the document holds
                // exactly one table of contents, the one added above.
                doc.TablesOfContents[1].Update();

                object missingValue = System.Type.Missing;
                object fileFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF;

                // The file name comes from view_ReportDetails.docFileName with the localized
                // comparison word, and the PDF is written into the folder from
                // App.Settings["docPath"], joined with a backslash.
                string file = view_ReportDetails.docFileName(Office365Checker.Properties.Language.str_comparison) + ".pdf";

                // SaveAs2 with wdFormatPDF writes only the PDF; the Word document itself is never
                // saved as a file.
                doc.SaveAs2(App.Settings["docPath"] + "\\" + file, fileFormat);

                object doNotSaveChanges = false;
                ((Microsoft.Office.Interop.Word._Document)doc).Close(ref doNotSaveChanges, ref missing, ref missing);
                Cursor = Cursors.Arrow;

                ((Microsoft.Office.Interop.Word._Application)wordApp).Quit(ref missingValue, ref missingValue, ref missingValue);
                wordApp = null;

                if (System.Windows.MessageBox.Show(Office365Checker.Properties.Language.str_PDFtext, Office365Checker.Properties.Language.str_SavePDF, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // UseShellExecute opens the PDF with the program the system associates with
                    // the file type.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = App.Settings["docPath"] + "\\" + file, UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                object missingValue = System.Type.Missing;
                // Word is quit only when it was started; a failure in the date parsing happens
                // before that point and leaves wordApp null.
                if (wordApp != null) ((Microsoft.Office.Interop.Word._Application)wordApp).Quit(ref missingValue, ref missingValue, ref missingValue);
                System.Windows.MessageBox.Show(ex.Message, Office365Checker.Properties.Language.str_error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Reached after both the success path and the catch, so the wait cursor is cleared
            // either way.
            Cursor = Cursors.Arrow;

        }
        /// <summary>
        /// Schreibt den Vergleich, wie ihn die Kacheln zeigen, in ein Word-Dokument: the two report
        /// dates, then each area that differs with its deleted, added and changed counts. The
        /// document is saved into the docPath folder, and Word stays open with it for the user.
        /// </summary>
        private void cmd3_click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            try
            {
                // newWordDocument and saveWordDocument in view_ReportDetails handle the Word
                // session; this method only types into the selection it receives.
                Microsoft.Office.Interop.Word.Selection selection = view_ReportDetails.newWordDocument();
                Object styleHeading1 = Microsoft.Office.Interop.Word.WdBuiltinStyle.wdStyleHeading1;

                selection.TypeText(Office365Checker.Properties.Language.str_comparison + "\n");
                selection.Font.Size = 12;
                // The dates are written in selection order, left list first, without the date sort
                // that details_click applies, so "Original" here can name the later run.
                selection.TypeText("Original\n" + strOriginalDate);
                selection.TypeText("\n" + Office365Checker.Properties.Language.str_comparison + "\n" + strCompareDate);
                selection.TypeParagraph();
                selection.TypeParagraph();

                // At this point stpCompare holds only the difference tiles added by cmd2_click,
                // because the Word button becomes visible only after they are added; any other
                // item type would make the foreach cast throw into the catch.
                foreach (CompareDifferenceNew area in stpCompare.Items)
                {
                    selection.set_Style(ref styleHeading1);
                    selection.TypeText(area.lbl_Text.Text);
                    selection.TypeParagraph();
                    // The counts are copied from the tile labels as shown, so a tile whose count
                    // failed writes an empty caption followed by the error text on its added line.
                    selection.TypeText(area.lbl_Deleted.Content + ": " + area.lbl_DeletedNo.Content + "\n");
                    selection.TypeText(area.lbl_Added.Content + ": " + area.lbl_AddedNo.Content + "\n");
                    selection.TypeText(area.lbl_Changed.Content + ": " + area.lbl_ChangedNo.Content + "\n");
                    selection.TypeParagraph();
                }
                view_ReportDetails.saveWordDocument(Office365Checker.Properties.Language.str_comparison);
            }
            catch (Exception ex)
            {
                // A Word that the user has closed is started again on the next click.
                App.WordApp = null;
                // Failures are only written to the log; the user sees no message from this
                // command.
                writeLog("Word: " + ex.Message);
            }
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Loads both selected reports and turns the two lists into the result view. It needs a
        /// pick in both lists, which holds in practice because the compare button becomes visible
        /// only after StpCompare_SelectionChanged has handled a pick on the right.
        /// </summary>
        private void cmd2_click(object sender, RoutedEventArgs e)
        {
            strReportOriginal = ((CompareItem)stpOriginal.SelectedItem).reportGUID;
            strReportCompare = ((CompareItem)stpCompare.SelectedItem).reportGUID;

            // The button stays hidden from now on, because the selection handlers that show it run
            // only while clearStacks is 0.
            cmdContainer.Children[1].Visibility = Visibility.Hidden;

            // Joins each data row of the report with its Services entry on key and subkey to get
            // the display names and the picture, ordered by key and subkey, so both reports list
            // their areas in the same sequence. A data row without a matching Services entry is
            // left out.
            string query = "SELECT a.objectType, a.JSON,b.name,b.picture, b.name_en FROM DATA as a, Services as b WHERE a.reportUid=@reportUid AND a.[key]=b.[key] AND a.subkey=b.subkey ORDER By  a.[key], a.subkey";
            SqliteCommand cmd = new SqliteCommand(query, App.DBconn);
            cmd.Parameters.AddWithValue("@reportUid", ((CompareItem)stpOriginal.SelectedItem).reportGUID ?? "");
            if (App.DBconn.State != ConnectionState.Open)
            {
                App.DBconn.Open();
            }
            SqliteDataReader reader = cmd.ExecuteReader();
            int i = 0;
            int language = 0;
            // language is an offset from column 2: 0 reads the name column for a de-DE user
            // interface, while 2 reads name_en, column 4, for every other culture.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag != "de-DE") { language = 2; } else { language = 0; }
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    // A NULL column becomes an empty string, so an area whose JSON is NULL is
                    // compared as empty text.
                    strOriginal[i, 0] = !reader.IsDBNull(0) ? reader.GetString(0) : "";
                    strOriginal[i, 1] = !reader.IsDBNull(1) ? reader.GetString(1) : "";
                    strOriginal[i, 2] = !reader.IsDBNull(2 + language) ? reader.GetString(2 + language) : "";
                    strOriginal[i, 3] = !reader.IsDBNull(3) ? reader.GetString(3) : "";
                    i++;
                }
            }
            // The reader is closed before the same command object runs again with a new parameter
            // value.
            reader.Close();

            query = "SELECT a.objectType, a.JSON,b.name,b.picture, b.name_en  FROM DATA as a, Services as b WHERE a.reportUid=@reportUid AND a.[key]=b.[key] AND a.subkey=b.subkey ORDER By  a.[key], a.subkey";
            cmd.CommandText = query;
            // Reuses the parameter created above; only its value changes, to the GUID of the
            // report picked on the right.
            cmd.Parameters["@reportUid"].Value = ((CompareItem)stpCompare.SelectedItem).reportGUID ?? "";
            reader = cmd.ExecuteReader();
            if (reader.HasRows)
            {
                // i restarts only when the compare report has rows, so after both reads it holds
                // the compare report's row count when that report has rows, and the original's row
                // count otherwise; the loop below runs over that many rows.
                i = 0;
                while (reader.Read())
                {
                    strCompare[i, 0] = !reader.IsDBNull(0) ? reader.GetString(0) : "";
                    strCompare[i, 1] = !reader.IsDBNull(1) ? reader.GetString(1) : "";
                    strCompare[i, 2] = !reader.IsDBNull(2 + language) ? reader.GetString(2 + language) : "";
                    strCompare[i, 3] = !reader.IsDBNull(3) ? reader.GetString(3) : "";
                    i++;
                }
            }
            reader.Close();
            // Set before the clearing, because ListBox.Items.Clear drops the selection and raises
            // the SelectionChanged handlers, which return at once unless clearStacks is 0.
            clearStacks = 1;

            stpOriginal.Items.Clear();
            stpCompare.Items.Clear();

            // Same date rule as in details_click: order becomes 1 when the original report ran
            // later. When neither the current culture nor de-DE can parse a date, the
            // FormatException from the catch leaves this handler with both lists already cleared.
            int order = 0;
            try
            {
                if (DateTime.Parse(strOriginalDate) > DateTime.Parse(strCompareDate))
                {
                    order = 1;
                }
            }
            catch (FormatException)
            {
                if (DateTime.Parse(strOriginalDate, new System.Globalization.CultureInfo("de-DE", false)) > DateTime.Parse(strCompareDate, new System.Globalization.CultureInfo("de-DE", false)))
                {
                    order = 1;
                }
            }

            for (int j = 0; j <= i - 1; j++)
            {
                // Objects are the same
                if (String.Equals(strOriginal[j, 1], strCompare[j, 1], StringComparison.OrdinalIgnoreCase) == true)
                {
                    // Equal areas get a plain tile in the left list saying there is no difference;
                    // the comparison runs on the raw JSON text and ignores letter case.
                    CompareItem compareItem = new CompareItem
                    {
                        img_Service = { Source = new BitmapImage(new Uri("/Images/" + strCompare[j, 3], UriKind.Relative)) },
                        lbl_RunDate = { Text = strOriginal[j, 2] },
                        lbl_Comment = { Text = Office365Checker.Properties.Language.str_nodifference }
                    };
                    stpOriginal.Items.Add(compareItem);
                }
                else // Objects differ :-(
                {
                    // The audit areas, found by display name, are never diffed; they get a note
                    // tile on the left and no difference tile on the right.
                    if ((strOriginal[j, 2] == "AuditLogs") || (strOriginal[j, 2] == "Unified Audit Log"))
                    {
                        CompareItem compareItem = new CompareItem
                        {
                            img_Service = { Source = new BitmapImage(new Uri("/Images/" + strCompare[j, 3], UriKind.Relative)) },
                            lbl_RunDate = { Text = strOriginal[j, 2] },
                            lbl_Comment = { Text = Office365Checker.Properties.Language.str_nocompare }
                        };
                        stpOriginal.Items.Add(compareItem);
                    }
                    else
                    {
                        // Differing areas get an orange tile on the left and a count tile on the
                        // right, so the right-hand list holds only the differing areas and no
                        // longer lines up row for row with the left one.
                        CompareItem compareItem = new CompareItem
                        {
                            img_Service = { Source = new BitmapImage(new Uri("/Images/" + strCompare[j, 3], UriKind.Relative)) },
                            lbl_RunDate = { Text = strOriginal[j, 2] },
                            lbl_Comment = { Text = Office365Checker.Properties.Language.str_difference },
                            border1 = { Background = System.Windows.Media.Brushes.Orange }
                        };
                        stpOriginal.Items.Add(compareItem);


                        //
                        CompareDifferenceNew differenceTile = new CompareDifferenceNew
                        {
                            lbl_Text = { Text = strOriginal[j, 2] },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[j, 3], UriKind.Relative)) },
                            lbl_Added = { Content = Office365Checker.Properties.Language.str_Added },
                            lbl_Deleted = { Content = Office365Checker.Properties.Language.str_Deleted },
                            lbl_Changed = { Content = Office365Checker.Properties.Language.str_Changed }
                        };
                        // Uses the same order that Details will use. The call also rewrites row j
                        // in place, and getDifference later relies on that rewrite for the five
                        // single-object areas.
                        string[] counts = getDifferenceCount(j, order).Split('#');
                        if (counts.Count() < 3)
                        {
                            // On error the three caption labels are blanked and the error text
                            // goes into the added count, so that text is what the tile shows next
                            // to the area name.
                            differenceTile.lbl_AddedNo.Content = Office365Checker.Properties.Language.str_error;

                            differenceTile.lbl_Added.Content = "";
                            differenceTile.lbl_Deleted.Content = "";
                            differenceTile.lbl_Changed.Content = "";
                        }
                        else
                        {
                            // counts[0] is the first side's unpaired items and is shown as
                            // deleted, counts[1] the second side's as added, and counts[2] the
                            // number of change entries.
                            differenceTile.lbl_AddedNo.Content = counts[1];
                            differenceTile.lbl_DeletedNo.Content = counts[0];
                            differenceTile.lbl_ChangedNo.Content = counts[2];
                        }
                        stpCompare.Items.Add(differenceTile);
                        // Word and Details become visible as soon as one area differs; with no
                        // differing area, or only audit areas, they stay hidden.
                        cmdContainer.Children[2].Visibility = Visibility.Visible;
                        cmdContainer.Children[3].Visibility = Visibility.Visible;
                    }
                }
            }
            // Leaves the selection handlers off for the rest of this view's life; the Close
            // command creates a new view to start over.
            clearStacks = 2;
        }

        /// <summary>
        /// Replaces the whole view with a new instance, which resets the tables, the dates and
        /// clearStacks, and clears the area title in the main window. The cast assumes that the
        /// application's main window is a MainWindow.
        /// </summary>
        private void cmd1_click(object sender, RoutedEventArgs e)
        {
            MainWindow mw = (MainWindow)System.Windows.Application.Current.MainWindow;
            view_Compare view = new view_Compare();
            mw.mainContainer.Content = view;
            mw.areaTitle.Text = "";
        }

        /// <summary>
        /// Marks the picked report and lists the reports it can be compared with. It runs only
        /// before a comparison, while clearStacks is 0; after that the lists hold result tiles
        /// instead of report tiles.
        /// </summary>
        private void StpOriginal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (clearStacks == 0)
            {
                // Both colours are parsed from HTML hex text and copied into WPF colours, alpha
                // included; every tile is reset to the normal border before the picked one gets
                // the highlight.
                System.Drawing.Color normalColor = System.Drawing.ColorTranslator.FromHtml("#1435AD");
                System.Drawing.Color selectedColor = System.Drawing.ColorTranslator.FromHtml("#Ef7F1A");
                foreach (CompareItem item in stpOriginal.Items)
                {
                    item.border1.BorderBrush = new SolidColorBrush(Color.FromArgb(normalColor.A, normalColor.R, normalColor.G, normalColor.B));
                }
                CompareItem selected = (CompareItem)stpOriginal.SelectedItem;
                selected.border1.BorderBrush = new SolidColorBrush(Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B));
                // Clearing the right list drops any earlier pick there, so the compare button is
                // hidden until a new partner is chosen.
                stpCompare.Items.Clear();
                cmdContainer.Children[1].Visibility = Visibility.Hidden;
                strOriginalDate = selected.lbl_RunDate.Text;

                // Lists the other reports of the same template, leaving out the picked one and
                // those whose Result is 'Fehlgeschlagen', ordered by RunDate descending as stored.
                string query = "SELECT * FROM Reports WHERE TemplateId=@templateId AND GUID !=@guid AND Result !='Fehlgeschlagen' ORDER By  RunDate desc";
                using SqliteCommand cmd = new SqliteCommand(query, App.DBconn);
                cmd.Parameters.AddWithValue("@templateId", selected.templateID);
                cmd.Parameters.AddWithValue("@guid", selected.reportGUID ?? "");
                // Holding Left Shift while picking swaps in a query for every report, the picked
                // one and those with Result 'Fehlgeschlagen' included, and drops the parameters it
                // no longer uses.
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    cmd.CommandText = "SELECT * FROM Reports";
                    cmd.Parameters.Clear();
                }
                if (App.DBconn.State != ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                using SqliteDataReader reader = cmd.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // SELECT * makes the column positions follow the Reports table's layout;
                        // this code reads GUID at 0, TemplateId at 1, RunDate at 2, Comment at 4
                        // and Baseline at 7, while the Loaded query reads Baseline at 5 from its
                        // own select list.
                        CompareItem myUC = new CompareItem
                        {
                            lbl_RunDate = { Text = reader.GetString(2) },
                            lbl_Comment = { Text = !reader.IsDBNull(4) ? reader.GetString(4) : "" },
                            reportGUID = !reader.IsDBNull(0) ? reader.GetString(0) : "",
                            templateID = !reader.IsDBNull(1) ? reader.GetInt32(1) : 0,
                            baseline = !reader.IsDBNull(7) ? reader.GetBoolean(7) : false
                        };
                        if (myUC.baseline == true)
                        {
                            myUC.border1.Background = System.Windows.Media.Brushes.LightGreen;
                        }
                        stpCompare.Items.Add(myUC);
                    }
                }
            }
        }

        /// <summary>
        /// Items.Count &gt; 0 also covers the clear in StpOriginal_SelectionChanged: clearing the
        /// right list raises this handler with nothing selected, and the check keeps it from
        /// casting a null SelectedItem.
        /// </summary>
        private void StpCompare_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (clearStacks == 0 && stpCompare.Items.Count > 0)
            {
                System.Drawing.Color normalColor = System.Drawing.ColorTranslator.FromHtml("#1435AD");
                System.Drawing.Color selectedColor = System.Drawing.ColorTranslator.FromHtml("#Ef7F1A");
                foreach (CompareItem item in stpCompare.Items)
                {
                    item.border1.BorderBrush = new SolidColorBrush(Color.FromArgb(normalColor.A, normalColor.R, normalColor.G, normalColor.B));
                }
                CompareItem selected = (CompareItem)stpCompare.SelectedItem;
                selected.border1.BorderBrush = new SolidColorBrush(Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B));
                // The RunDate text stored here is parsed later to decide which report is the
                // earlier one.
                strCompareDate = selected.lbl_RunDate.Text;
                // The compare command becomes visible only now, once both lists have a pick.
                cmdContainer.Children[1].Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds one CompareDifference tile for row x by deserializing both JSON texts into the
        /// area's model type and comparing them with ObjectsComparer; each difference becomes a
        /// text block with its difference type and both values. The case is chosen by objectType in
        /// column 0. An objectType without a case adds nothing, although the character replacements
        /// on row x still happen. Except in Ex_Litigation, exceptions leave the method uncaught.
        /// </summary>
        private void showDifference(int x)
        {
            IEnumerable<Difference> differences = null;
            string root = strOriginal[x, 0];
            // Same '§' and '€' replacement as in getDifference; it runs before the typed
            // deserialization in each case.
            strOriginal[x, 1] = strOriginal[x, 1].Replace('§', '\'');
            strOriginal[x, 1] = strOriginal[x, 1].Replace('€', '"');
            strCompare[x, 1] = strCompare[x, 1].Replace('§', '\'');
            strCompare[x, 1] = strCompare[x, 1].Replace('€', '"');
            string values;

            switch (root)
            {
                case "AAD_Info":
                    {
                        // Each case writes its name to the log before the work and "Done" after
                        // it, so a name without a following "Done" shows which area threw.
                        writeLog(root);
                        ObjectsComparer.Comparer<AAD_Info> comparer = new ObjectsComparer.Comparer<AAD_Info>();
                        AAD_Info original = JsonConvert.DeserializeObject<AAD_Info>(strOriginal[x, 1]);
                        AAD_Info compare = JsonConvert.DeserializeObject<AAD_Info>(strCompare[x, 1]);
                        // Compare fills differences with every member that differs between the two
                        // models, each with its path, its difference type and both values.
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            // For this single-object model each block is labelled with the member
                            // path, or with the original's displayName when the path is null.
                            if (difference.MemberPath != null) { values = difference.MemberPath; }
                            else { values = original.displayName; }
                            values = values + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "AAD_Roles":
                    {
                        writeLog(root);
                        ObjectsComparer.Comparer<AAD_Roles> comparer = new ObjectsComparer.Comparer<AAD_Roles>();
                        AAD_Roles original = JsonConvert.DeserializeObject<AAD_Roles>(strOriginal[x, 1]);
                        AAD_Roles compare = JsonConvert.DeserializeObject<AAD_Roles>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            // A path such as "[3].displayName" names a list position: bracketPos
                            // is 2, Substring(1, 1) gives "3", and the block is labelled with
                            // original[3].displayName. A path that does not start with a bracketed
                            // number makes Substring or Convert.ToInt32 throw out of this method;
                            // an empty path gets a generic mismatch block for the roles as a
                            // whole.
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].displayName + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                // Roles blocks end with two separator lines, one from the text
                                // above and one added here.
                                values = values + "--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_roles + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                values = values + "--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "AAD_Apps":
                    {
                        writeLog(root);
                        ObjectsComparer.Comparer<AAD_Apps> comparer = new ObjectsComparer.Comparer<AAD_Apps>();
                        AAD_Apps original = JsonConvert.DeserializeObject<AAD_Apps>(strOriginal[x, 1]);
                        AAD_Apps compare = JsonConvert.DeserializeObject<AAD_Apps>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            // Apps use the same position parsing, and each block is labelled with
                            // the app's name from the original list.
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                myUC.lbl_Text.Text += values;
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "Apps\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                myUC.lbl_Text.Text += values;

                            }
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_Info":
                    {
                        writeLog("EX_Info");
                        ObjectsComparer.Comparer<Ex_Info> comparer = new ObjectsComparer.Comparer<Ex_Info>();
                        Ex_Info original = JsonConvert.DeserializeObject<Ex_Info>(strOriginal[x, 1]);
                        Ex_Info compare = JsonConvert.DeserializeObject<Ex_Info>(strCompare[x, 1]);
                        // Ex_Info is deserialized as one model, so the differences are member
                        // paths inside that single object.
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            // bracketPos is not used here. The area is a single object, so the
                            // object's displayName is the label for every difference.
                            int bracketPos = difference.MemberPath.IndexOf("]");
                            values = original.displayName + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_TrpRules":
                    {
                        writeLog("EX_TrpRules");
                        ObjectsComparer.Comparer<Ex_TrpRules> comparer = new ObjectsComparer.Comparer<Ex_TrpRules>();
                        Ex_TrpRules original = JsonConvert.DeserializeObject<Ex_TrpRules>(strOriginal[x, 1]);
                        Ex_TrpRules compare = JsonConvert.DeserializeObject<Ex_TrpRules>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {

                            // Transport rule blocks are labelled with the rule's identity and also
                            // show the member path, so the changed field appears in the text.
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].identity + "\n" + difference.DifferenceType.ToString() + "\n" + difference.MemberPath + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_transportrules + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_Litigation":
                    {
                        writeLog("Ex_Litigation");
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        // Only this case catches its own errors: a failed parse, comparison or
                        // position lookup replaces all text collected so far with one fixed error
                        // message, and the tile is still added.
                        try
                        {
                            ObjectsComparer.Comparer<Ex_Litigation> comparer = new ObjectsComparer.Comparer<Ex_Litigation>();
                            Ex_Litigation original = JsonConvert.DeserializeObject<Ex_Litigation>(strOriginal[x, 1]);
                            Ex_Litigation compare = JsonConvert.DeserializeObject<Ex_Litigation>(strCompare[x, 1]);
                            comparer.Compare(original, compare, out differences);

                            foreach (var difference in differences)
                            {
                                if (difference.MemberPath.Length > 0)
                                {

                                    int bracketPos = difference.MemberPath.IndexOf("]");
                                    int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                    // index is not used; the label is always the object's
                                    // displayName.
                                    values = original.displayName + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                }
                                else
                                {
                                    values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_litigation + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                }
                                myUC.lbl_Text.Text += values;
                            }
                        }
                        catch
                        {
                            myUC.lbl_Text.Text = "Error comparing Litigation Holds";
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_DLPs":
                    {
                        writeLog("Ex_DLPs");
                        ObjectsComparer.Comparer<Ex_DLPs> comparer = new ObjectsComparer.Comparer<Ex_DLPs>();
                        Ex_DLPs original = JsonConvert.DeserializeObject<Ex_DLPs>(strOriginal[x, 1]);
                        Ex_DLPs compare = JsonConvert.DeserializeObject<Ex_DLPs>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // DLP blocks are labelled with the policy name found at the parsed
                                // list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "DLPs\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_Journal":
                    {
                        writeLog("Ex_Journal");
                        ObjectsComparer.Comparer<Ex_Journals> comparer = new ObjectsComparer.Comparer<Ex_Journals>();
                        Ex_Journals original = JsonConvert.DeserializeObject<Ex_Journals>(strOriginal[x, 1]);
                        Ex_Journals compare = JsonConvert.DeserializeObject<Ex_Journals>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Journal blocks show the difference type and the member path on
                                // the same line, after the journal's name.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + " " + difference.MemberPath + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_journal + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Ex_eDiscoveries":
                    {
                        writeLog("Ex_eDiscoveries");
                        ObjectsComparer.Comparer<Ex_eDiscoveries> comparer = new ObjectsComparer.Comparer<Ex_eDiscoveries>();
                        Ex_eDiscoveries original = JsonConvert.DeserializeObject<Ex_eDiscoveries>(strOriginal[x, 1]);
                        Ex_eDiscoveries compare = JsonConvert.DeserializeObject<Ex_eDiscoveries>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // eDiscovery blocks are labelled with the case name found at the
                                // parsed list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "eDiscoveries\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_DLPs":
                    {
                        writeLog("SC_DLPs");
                        ObjectsComparer.Comparer<SC_DLPs> comparer = new ObjectsComparer.Comparer<SC_DLPs>();
                        SC_DLPs original = JsonConvert.DeserializeObject<SC_DLPs>(strOriginal[x, 1]);
                        SC_DLPs compare = JsonConvert.DeserializeObject<SC_DLPs>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                // The mismatch text reads DLPs, just as in Ex_DLPs, so the two
                                // areas are told apart only by the tile's area name.
                                values = Office365Checker.Properties.Language.str_mismatch + "DLPs\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_Audits":
                    {
                        writeLog("SC_Audits");
                        ObjectsComparer.Comparer<SC_Audits> comparer = new ObjectsComparer.Comparer<SC_Audits>();
                        SC_Audits original = JsonConvert.DeserializeObject<SC_Audits>(strOriginal[x, 1]);
                        SC_Audits compare = JsonConvert.DeserializeObject<SC_Audits>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Audit blocks are labelled with the name found at the parsed list
                                // position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "Audits\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_ActivityAlerts":
                    {
                        writeLog("SC_ActivityAlerts");
                        ObjectsComparer.Comparer<SC_ActivityAlerts> comparer = new ObjectsComparer.Comparer<SC_ActivityAlerts>();
                        SC_ActivityAlerts original = JsonConvert.DeserializeObject<SC_ActivityAlerts>(strOriginal[x, 1]);
                        SC_ActivityAlerts compare = JsonConvert.DeserializeObject<SC_ActivityAlerts>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Activity alert blocks are labelled with the alert name found at
                                // the parsed list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_activity + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_ProtectionAlerts":
                    {
                        writeLog("SC_ProtectionAlerts");
                        ObjectsComparer.Comparer<SC_ProtectionAlerts> comparer = new ObjectsComparer.Comparer<SC_ProtectionAlerts>();
                        SC_ProtectionAlerts original = JsonConvert.DeserializeObject<SC_ProtectionAlerts>(strOriginal[x, 1]);
                        SC_ProtectionAlerts compare = JsonConvert.DeserializeObject<SC_ProtectionAlerts>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Protection alert blocks are labelled with the alert name found
                                // at the parsed list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_security + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_Adminlogging":
                    {
                        writeLog("SC_AdminLogging");
                        ObjectsComparer.Comparer<SC_Adminlogging> comparer = new ObjectsComparer.Comparer<SC_Adminlogging>();
                        SC_Adminlogging original = JsonConvert.DeserializeObject<SC_Adminlogging>(strOriginal[x, 1]);
                        SC_Adminlogging compare = JsonConvert.DeserializeObject<SC_Adminlogging>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // index is not used; every difference is labelled with the fixed
                                // text "Admin Logging".
                                values = "Admin Logging \n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "Loggings\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_Searches":
                    {
                        writeLog("SC_Searches");
                        ObjectsComparer.Comparer<SC_Searches> comparer = new ObjectsComparer.Comparer<SC_Searches>();
                        SC_Searches original = JsonConvert.DeserializeObject<SC_Searches>(strOriginal[x, 1]);
                        SC_Searches compare = JsonConvert.DeserializeObject<SC_Searches>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Search blocks are labelled with the search name found at the
                                // parsed list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_content + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_eDiscoveries":
                    {
                        writeLog("SC_eDiscoberies");
                        ObjectsComparer.Comparer<SC_eDiscoveries> comparer = new ObjectsComparer.Comparer<SC_eDiscoveries>();
                        SC_eDiscoveries original = JsonConvert.DeserializeObject<SC_eDiscoveries>(strOriginal[x, 1]);
                        SC_eDiscoveries compare = JsonConvert.DeserializeObject<SC_eDiscoveries>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Labelled like the Exchange eDiscovery blocks; only the tile's
                                // area name tells the two apart.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "eDiscoveries\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("DOne");
                        break;
                    }
                case "SC_eDiscoveriesAdvances":
                    {
                        writeLog("SC_AeD");
                        // Advanced eDiscoveries reuse the SC_eDiscoveries model, and their blocks
                        // add " advanced" after the name.
                        ObjectsComparer.Comparer<SC_eDiscoveries> comparer = new ObjectsComparer.Comparer<SC_eDiscoveries>();
                        SC_eDiscoveries original = JsonConvert.DeserializeObject<SC_eDiscoveries>(strOriginal[x, 1]);
                        SC_eDiscoveries compare = JsonConvert.DeserializeObject<SC_eDiscoveries>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].name + " advanced\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "Advanced eDiscoveries\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_DSRs":
                    {
                        writeLog("SC_DSRs");
                        ObjectsComparer.Comparer<SC_DSRs> comparer = new ObjectsComparer.Comparer<SC_DSRs>();
                        SC_DSRs original = JsonConvert.DeserializeObject<SC_DSRs>(strOriginal[x, 1]);
                        SC_DSRs compare = JsonConvert.DeserializeObject<SC_DSRs>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Data subject request blocks are labelled with the name found at
                                // the parsed list position.
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + "Data Subject Requests\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_CompBoundaries":
                    {
                        writeLog("SC_CompBoundaries");
                        // The compliance boundaries are parsed with the SC_Roles model and reuse
                        // the roles mismatch text, so the tile's area name is what tells the two
                        // areas apart.
                        ObjectsComparer.Comparer<SC_Roles> comparer = new ObjectsComparer.Comparer<SC_Roles>();
                        SC_Roles original = JsonConvert.DeserializeObject<SC_Roles>(strOriginal[x, 1]);
                        SC_Roles compare = JsonConvert.DeserializeObject<SC_Roles>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_roles + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "SC_Roles":
                    {
                        {
                            writeLog("SC_Roles");
                            ObjectsComparer.Comparer<SC_Roles> comparer = new ObjectsComparer.Comparer<SC_Roles>();
                            SC_Roles original = JsonConvert.DeserializeObject<SC_Roles>(strOriginal[x, 1]);
                            SC_Roles compare = JsonConvert.DeserializeObject<SC_Roles>(strCompare[x, 1]);
                            comparer.Compare(original, compare, out differences);
                            CompareDifference myUC = new CompareDifference
                            {
                                lbl_Area = { Text = root },
                                img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                            };
                            foreach (var difference in differences)
                            {
                                if (difference.MemberPath.Length > 0)
                                {
                                    int bracketPos = difference.MemberPath.IndexOf("]");
                                    int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                    values = original[index].name + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                }
                                else
                                {
                                    values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_roles + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                                }
                                myUC.lbl_Text.Text += values;
                            }
                            stpCompare.Items.Add(myUC);
                            writeLog("Done");
                            break;
                        }
                    }
                case "Tms_Info":
                    {
                        writeLog("Tms_Info");
                        ObjectsComparer.Comparer<Tms_Info> comparer = new ObjectsComparer.Comparer<Tms_Info>();
                        Tms_Info original = JsonConvert.DeserializeObject<Tms_Info>(strOriginal[x, 1]);
                        Tms_Info compare = JsonConvert.DeserializeObject<Tms_Info>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            // Like AAD_Info, this single-object model labels each block with the
                            // member path, or with the original's name when the path is null.
                            if (difference.MemberPath != null) { values = difference.MemberPath; }
                            else { values = original.name; }
                            values = values + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Tms_MsgRules":
                    {
                        writeLog("Tms_MsgRules");
                        ObjectsComparer.Comparer<Tms_MsgRules> comparer = new ObjectsComparer.Comparer<Tms_MsgRules>();
                        Tms_MsgRules original = JsonConvert.DeserializeObject<Tms_MsgRules>(strOriginal[x, 1]);
                        Tms_MsgRules compare = JsonConvert.DeserializeObject<Tms_MsgRules>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Teams messaging policy blocks are labelled with the policy's
                                // identity, without the member path.
                                values = original[index].identity + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_messagepolicies + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Tms_MeetingRules":
                    {
                        writeLog("Tms_MeetingRules");
                        ObjectsComparer.Comparer<Tms_MeetingRules> comparer = new ObjectsComparer.Comparer<Tms_MeetingRules>();
                        Tms_MeetingRules original = JsonConvert.DeserializeObject<Tms_MeetingRules>(strOriginal[x, 1]);
                        Tms_MeetingRules compare = JsonConvert.DeserializeObject<Tms_MeetingRules>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Meeting policy blocks show the identity, then the member path,
                                // then the difference type.
                                values = original[index].identity + "\n" + difference.MemberPath + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_meetingpolicies + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;

                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Tms_EventRules":
                    {
                        writeLog("Tms_EventRules");
                        ObjectsComparer.Comparer<Tms_EventRules> comparer = new ObjectsComparer.Comparer<Tms_EventRules>();
                        Tms_EventRules original = JsonConvert.DeserializeObject<Tms_EventRules>(strOriginal[x, 1]);
                        Tms_EventRules compare = JsonConvert.DeserializeObject<Tms_EventRules>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // Event policy blocks use the same layout as the meeting policies:
                                // identity, member path, difference type.
                                values = original[index].identity + "\n" + difference.MemberPath + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_eventpolicies + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
                case "Tms_AppPermissions":
                    {
                        writeLog("Tms_AppPermissions");
                        ObjectsComparer.Comparer<Tms_AppPermissions> comparer = new ObjectsComparer.Comparer<Tms_AppPermissions>();
                        Tms_AppPermissions original = JsonConvert.DeserializeObject<Tms_AppPermissions>(strOriginal[x, 1]);
                        Tms_AppPermissions compare = JsonConvert.DeserializeObject<Tms_AppPermissions>(strCompare[x, 1]);
                        comparer.Compare(original, compare, out differences);
                        CompareDifference myUC = new CompareDifference
                        {
                            lbl_Area = { Text = root },
                            img_right = { Source = new BitmapImage(new Uri("/Images/" + strCompare[x, 3], UriKind.Relative)) }
                        };
                        foreach (var difference in differences)
                        {
                            if (difference.MemberPath.Length > 0)
                            {
                                int bracketPos = difference.MemberPath.IndexOf("]");
                                int index = Convert.ToInt32(difference.MemberPath.Substring(1, bracketPos - 1));
                                // App permission blocks use the same layout: identity, member
                                // path, difference type, then both values.
                                values = original[index].identity + "\n" + difference.MemberPath + "\n" + difference.DifferenceType.ToString() + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            else
                            {
                                values = Office365Checker.Properties.Language.str_mismatch + Office365Checker.Properties.Language.str_permissions + "\nOriginal: " + difference.Value1 + "\n" + Office365Checker.Properties.Language.str_comparison + difference.Value2 + "\n--------\n";
                            }
                            myUC.lbl_Text.Text += values;
                        }
                        stpCompare.Items.Add(myUC);
                        writeLog("Done");
                        break;
                    }
            }
        }
    }
}
