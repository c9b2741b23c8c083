/*
 * Holds the data classes for templates, their services, reports, exported reports, stored
 * datasets, grid rows and licenses. It also holds ObservableCollection subclasses that give each
 * of these a list type able to notify bound views of changes. Template.getServices is the only
 * logic here: it reads the services linked to a template from SQLite through the Template_config
 * table and puts them into the template's services collection. The key and subKey values of those
 * services decide what collectors such as VivaGraph.getInfo gather.
 */
using System;
using System.Collections.ObjectModel;
using Office365Checker.Properties;

namespace Office365Checker
{
    public class Template  //  Class to display all templates in Templates view
    {
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public Services services { get; set; }

        /// <summary>
        /// Loads the services for the template whose id is passed in, which need not be this.id.
        /// Each call replaces services with a new collection. On an exception it returns false, and
        /// services keeps either its earlier value or the rows read so far.
        /// </summary>
        public bool getServices(int id)
        {

            string strSQL = "SELECT Services.Id, Services.[key], Services.subkey, Services.name, Services.picture " +
                "FROM Templates INNER JOIN " +
                "Template_config ON Templates.Id = Template_config.TemplateId INNER JOIN " +
                "Services ON Template_config.ServiceId = Services.Id " +
                "WHERE(Templates.Id = " + id.ToString() + ")";
            // Only the exact tag "de-DE" reads the German name column. Any other UI culture, such
            // as "de-AT" or "en-US", reads name_en instead.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.IetfLanguageTag != "de-DE")
            {
                strSQL = "SELECT Services.Id, Services.[key], Services.subkey, Services.name_en, Services.picture " +
                "FROM Templates INNER JOIN " +
                "Template_config ON Templates.Id = Template_config.TemplateId INNER JOIN " +
                "Services ON Template_config.ServiceId = Services.Id " +
                "WHERE(Templates.Id = " + id.ToString() + ")";
            }

            using var dbCmd = new Microsoft.Data.Sqlite.SqliteCommand(strSQL, App.DBconn);
            try
            {
                // Opens the shared App.DBconn only if needed and leaves it open.
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                using var rdr = dbCmd.ExecuteReader();

                services = new Services();
                while (rdr.Read())
                {
                    Service srv = new Service();
                    // Column 0 is the service's own row id.
                    srv.id = rdr.IsDBNull(0) ? 0 : rdr.GetInt32(0);
                    // A NULL column becomes 0 or an empty string rather than throwing.
                    srv.key = rdr.IsDBNull(1) ? 0 : rdr.GetInt32(1);
                    srv.subKey = rdr.IsDBNull(2) ? 0 : rdr.GetInt32(2);
                    srv.name = rdr.IsDBNull(3) ? "" : rdr.GetString(3);

                    services.Add(srv);
                }
                return true;
            }
            catch
            {
                return false;
            }

        }


    }

    public class Service  //  one service (key/subkey) of a template
    {
        public int id { get; set; }
        public int key { get; set; }
        public int subKey { get; set; }
        public string name { get; set; }
        public int graphEnabled { get; set; }
    }

    public class Report  //  one row of the report list
    {
        public string GUID { get; set; }
        public int template { get; set; }
        public string templateName { get; set; }
        public DateTime runDate { get; set; }
        public string result { get; set; }
        public string comment { get; set; }
        public int export { get; set; }
        public int print { get; set; }
        public bool baseline { get; set; }
        /// <summary>
        /// Starts as an empty collection, so a new Report never has a null services list.
        /// </summary>
        public Services services { get; set; } = new Services();
    }

    public class ExportReport  //  a report with its data, as written to the .tra export file
    {
        public string GUID { get; set; }
        public int template { get; set; }
        public string templateName { get; set; }
        /// <summary>
        /// runDate is text here, unlike the DateTime on Report.
        /// </summary>
        public string runDate { get; set; }
        public string result { get; set; }
        public string comment { get; set; }
        public string DBID { get; set; }
        public Datasets datasets { get; set; } = new Datasets();
    }

    public class TemplateList : ObservableCollection<Template>
    {
    }
    public class ReportList : ObservableCollection<Report>
    {
    }



    /// <summary>
    /// The list type that getServices fills and getInfo iterates.
    /// </summary>
    public class Services : ObservableCollection<Service>
    {
    }



    /// <summary>
    /// Mirrors one row of the Data table: key, subkey, objectType and JSON, which are the columns
    /// VivaGraph.getInfo writes.
    /// </summary>
    public class Dataset
    {
        public int key { get; set; }
        public int subkey { get; set; }
        public string objectType { get; set; }
        public string json { get; set; }


    }
    public class Datasets : ObservableCollection<Dataset>
    {
    }

    public class GridRowContent
    {
        public string InOut { get; set; }
        public string Exchange { get; set; }
        public string PublicFolder { get; set; }
        public string SharePoint { get; set; }
        public string OneDrive { get; set; }
    }

    public class GridContent : ObservableCollection<GridRowContent>
    {
    }

    public class GridRowContent2
    {
        public string Name { get; set; }
        public string Wert { get; set; }
    }

    public class GridContent2 : ObservableCollection<GridRowContent2>
    {
    }

    public class RetentionRuleGridRow
    {
        public string Name { get; set; }
        public string Query { get; set; }
        public string Type { get; set; }
        public string Days { get; set; }
        public string Action { get; set; }
    }

    public class RetentionRuleGrid : ObservableCollection<RetentionRuleGridRow>
    {
    }

    public class License
    {
        public string Software { get; set; }
        public string Type { get; set; }
        public DateTime expiresOn { get; set; }
        public string Domain { get; set; }
        public bool enabled { get; set; }
    }

}
