/*
 * Reads organization-wide tenant settings through a PowerShell module and stores each one as a
 * JSON row in the SQLite Data table under report key 50. getInfo ends in one of three ways. In
 * certificate mode it writes a single placeholder row and stops. Otherwise it opens a runspace,
 * extends the module search path, imports the module and signs in, and writes a placeholder row if
 * sign-in reports errors. After sign-in it walks the passed services; for each key-50 entry it
 * picks a cmdlet by subKey, maps the output into an Org_* object, serializes it, swaps quote
 * characters and inserts the row. App supplies the connection, credentials and settings, and
 * receives progress and debug markers for the log.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Office365Checker
{   
    /// <summary>
    /// Has no fields of its own; getInfo reads and writes only through App, so every call shares
    /// App's database connection, settings and progress fields.
    /// </summary>
    public class OrgSettings
    {

        /// <summary>
        /// Returns false only when the sign-in call throws. A sign-in that reports errors, an
        /// exception while reading settings, and full success all return true. Exceptions raised
        /// outside the try blocks are not caught here and reach the caller; that includes the
        /// certificate branch's insert and the opening of the runspace. A null reportGUID is stored
        /// as an empty string in every insert.
        /// </summary>
        public bool getInfo(string reportGUID, Services services )
        {
            

            // In certificate mode no PowerShell session is started and services is never read;
            // exactly one row is written and the method returns.
            if (App.useCertificate)
            {
                // The display name carries a localized notice and every other field is an empty
                // string, so the row has the same shape as a real Org_Info result.
                Org_Info data = new Org_Info()
                {
                    displayname = Properties.Language.str_OrgCertificate,
                    notificationLanguage = "",
                    technicalContact = "",
                    globalPrivacyContact = "",
                    privacyStatementURL = ""
                };
                string objectType = "Org_Info";

                string serializedParameters = JsonConvert.SerializeObject(data);
                // Each double quote in the JSON becomes € and each single quote becomes §, so the
                // stored text is not valid JSON until both swaps are reversed. For example,
                // {"displayname":"x"} is stored as {€displayname€:€x€}.
                serializedParameters = serializedParameters.Replace('"', '€');
                serializedParameters = serializedParameters.Replace('\'', '§');
                // The literal 00 is the integer 0, the same subkey used by the sign-in error row
                // and by the subKey 00 branch; only the report id, type and JSON go in as
                // parameters.
                string Cmd = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID,50,00,@objectType, @json)";
                // The command runs on the shared App.DBconn connection, which this method never
                // closes.
                Microsoft.Data.Sqlite.SqliteCommand cmd = new Microsoft.Data.Sqlite.SqliteCommand(Cmd, App.DBconn);
                cmd.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                cmd.Parameters.AddWithValue("@objectType", objectType);
                cmd.Parameters.AddWithValue("@json", serializedParameters);
                // The connection is opened on demand just before the write and is left open for
                // later writers in the same run.
                if (App.DBconn.State != System.Data.ConnectionState.Open)
                {
                    App.DBconn.Open();
                }


                cmd.ExecuteNonQuery();
                return (true);

            }
            // The runspace and ps are created outside the try blocks; the finally block at the end
            // closes and disposes them after every return inside the try.
            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            PowerShell ps = PowerShell.Create();
            ps.Runspace = runspace;
            // Component names the current step in App.runningInfo; it stays "OrgSettings_Login"
            // until the first key-50 service sets "OrgSettings".
            App.runningInfo.Component = "OrgSettings_Login";
            // Presetting $p in the session state gives the scripts below a defined variable to
            // read and reassign.
            ps.Runspace.SessionStateProxy.SetVariable("p", "");
            // Together with the next two scripts, this prepends a module folder to PSModulePath
            // for the current process, so that Import-Module can find the module there ahead of
            // the existing path entries.
            ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            ps.AddScript("$p = 'C:\\Data\\Office365Checker\\PS\\; ' + $p");
            ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            // Must run before Import-Module; assigning ps.Commands later replaces these scripts,
            // so they do not run again.
            ps.Invoke();

            try
            {
                // A new PSCommand is built for every call and assigned to ps.Commands, which
                // replaces the previous command list; adding to the old object would chain onto
                // commands that already ran.
                PSCommand pscmd = new PSCommand();
                try
                {
                    // Modul importieren
                    pscmd = new PSCommand();
                    // Import happens once per call, before sign-in and before any settings cmdlet
                    // is invoked.
                    pscmd.AddCommand("Import-Module");
                    pscmd.AddParameter("Name", "O365Essentials");
                    // Force reloads the module even if it is already loaded. Global scope makes
                    // its cmdlets visible to the script blocks that Invoke-Command runs later in
                    // this runspace.
                    pscmd.AddParameter("Force", true);
                    pscmd.AddParameter("Scope", "Global");
                    ps.Commands = pscmd;
                    ps.Invoke();

                    // an O365Essentials mit Credentials anmelden
                    pscmd = new PSCommand();
                    pscmd.AddCommand("Connect-O365Admin");
                    // Only the setting value "0" adds a Credential parameter; any other value
                    // invokes Connect-O365Admin with no parameters and leaves the choice of
                    // sign-in method to the module.
                    if (App.Settings["useMFA"] == "0")
                    {
                        // Built from App.userName and App.password as they are at this point; the
                        // password is passed as App holds it.
                        PSCredential Credential = new PSCredential(App.userName, App.password);
                        pscmd.AddParameter("Credential", Credential);
                    }

                    ps.Commands = pscmd;

                    try
                    {
                        // Errors that the cmdlet writes to the error stream do not throw here and
                        // are picked up by the HadErrors check; only terminating errors reach the
                        // catch below.
                        ps.Invoke();

                        if (ps.HadErrors)
                        {
                            // The log file is opened for appending, so earlier entries are kept;
                            // each error block is framed by dashed lines and tagged Logon050
                            // together with the local time.
                            using (StreamWriter log = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                            {
                                log.WriteLine("-------------------------------------------------------");
                                log.WriteLine( DateTime.Now.ToString() + ": (Logon050) Error logging in to O365Essentials" + Environment.NewLine);
                                // Each record in the error stream is written on its own line, in
                                // stream order.
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    log.WriteLine(err.ToString());

                                }
                                log.WriteLine("-------------------------------------------------------");
                                log.Close();
                            }

                            // A placeholder row with two localized error texts takes the place of
                            // real data, so the report still has a key 50, subkey 0 entry after a
                            // failed sign-in.
                            Org_Info dLoader = new Org_Info()
                            {
                                displayname = Properties.Language.str_OrgSettingsError,
                                notificationLanguage = "",
                                technicalContact = Properties.Language.str_OrgSettingsError2,
                                globalPrivacyContact = "",
                                privacyStatementURL = ""
                            };

                            string objectType = "Org_Info";

                            string serializedDataLoader = JsonConvert.SerializeObject(dLoader);
                            serializedDataLoader = serializedDataLoader.Replace('"', '€');
                            serializedDataLoader = serializedDataLoader.Replace('\'', '§');
                            // Same table, key and subkey as the certificate placeholder, so either
                            // placeholder occupies the slot that subKey 00 data would fill.
                            string dLoaderCmd = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID,50,0,@objectType, @json)";
                            Microsoft.Data.Sqlite.SqliteCommand cmdDataLoader = new Microsoft.Data.Sqlite.SqliteCommand(dLoaderCmd, App.DBconn);
                            cmdDataLoader.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                            cmdDataLoader.Parameters.AddWithValue("@objectType", objectType);
                            cmdDataLoader.Parameters.AddWithValue("@json", serializedDataLoader);
                            if (App.DBconn.State != System.Data.ConnectionState.Open)
                            {
                                App.DBconn.Open();
                            }
                            cmdDataLoader.ExecuteNonQuery();
                            // Returns true after the placeholder and skips every service; the
                            // finally block still closes and disposes the runspace.
                            return (true);
                        }

                    }
                    catch (Exception E)
                    {
                        // When an inner exception exists, its message is appended on a new line;
                        // otherwise a fixed German note saying there is no further information is
                        // appended.
                        string message = E.Message + (E.InnerException != null ? "\n" + E.InnerException.Message : " -Keine zusätzlichen Infos-");

                        using (StreamWriter log = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(DateTime.Now.ToString() + ": (Logon050) " + message + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }

                        // Cleanup is done here before returning; the finally block then runs the
                        // same calls again.
                        runspace.Close();
                        ps.Dispose();
                        runspace.Dispose();
                        // The only false result: sign-in threw, and nothing has been written to
                        // the Data table.
                        return (false);
                    }

                    // services is walked in its own order. Each key-50 entry produces exactly one
                    // INSERT, even when its subKey matches none of the branches below; in that
                    // case objectType and the JSON are both empty strings.
                    foreach (Service service in services)
                    {
                        // Entries with any other key are skipped without a row and without
                        // counting toward Elapsed.
                        if (service.key == 50)
                        {
                            // App.debugKey records the step reached, and the outer catch writes it
                            // to the log; "050-0" stands only until a subKey branch overwrites it,
                            // for example with "50-30".
                            App.debugKey = "050-0";
                            string objectType = "";
                            string serializedParameters = "";
                            App.runningInfo.Component = "OrgSettings";
                            // Elapsed grows by one for each key-50 service before any work is
                            // done, so a service that later fails has already been counted.
                            App.runningInfo.Elapsed += 1;

                            // Mandantenparameter Anzeigename, Benachrichtigungssprache, Kontakte, Datenschutzerklärung
                            if (service.subKey == 00)
                            {
                                App.debugKey = "50-00";
                                // Only the first result object is read; any further objects are
                                // ignored.
                                Org_Info JSON = new Org_Info();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                // Invoke-Command runs the script block in this runspace, where the
                                // cmdlets from the earlier import are available.
                                ScriptBlock sb = ScriptBlock.Create("Get-O365AzureProperties"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();
                                // If the cmdlet returns nothing, objectType and
                                // serializedParameters stay empty, and the row is stored with an
                                // empty type and empty JSON.
                                if (Result != null && Result.Count > 0)
                                {
                                    JSON.displayname = Result[0].Properties["DisplayName"].Value.ToString();
                                    // A null value for any of these four properties is stored as
                                    // an empty string rather than JSON null.
                                    JSON.notificationLanguage = (Result[0].Properties["NotificationLanguage"].Value != null ? Result[0].Properties["NotificationLanguage"].Value.ToString() : "");
                                    JSON.technicalContact = (Result[0].Properties["TechnicalContact"].Value != null ? Result[0].Properties["TechnicalContact"].Value.ToString() : "");
                                    JSON.globalPrivacyContact = (Result[0].Properties["GlobalPrivacyContact"].Value != null ? Result[0].Properties["GlobalPrivacyContact"].Value.ToString() : "");
                                    JSON.privacyStatementURL = (Result[0].Properties["PrivacyStatementURL"].Value != null ? Result[0].Properties["PrivacyStatementURL"].Value.ToString() : "");
                                    objectType = "Org_Info";
                                    serializedParameters = JsonConvert.SerializeObject(JSON);
                                }

                            }

                            // Alle Mandantenparameter mit Datenstandort
                            if (service.subKey == 10)
                            {
                                App.debugKey = "50-10";
                                // Holds data-location pairs, each a display name and a location,
                                // for each workload, plus two summary flags.
                                Org_Location JSON = new Org_Location();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgDataLocation"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();
                                // Only the first result object is read, the same as for subKey 00.
                                if (Result != null)
                                {
                                    if (Result.Count > 0)
                                    {
                                        JSON.exoDisplayName = (Result[0].Properties["EXODisplayName"].Value != null ? Result[0].Properties["EXODisplayName"].Value.ToString() : "");
                                        JSON.exoDataLocation = (Result[0].Properties["EXODataLocation"].Value != null ? Result[0].Properties["EXODataLocation"].Value.ToString() : "");
                                        JSON.spoDisplayName = (Result[0].Properties["SPODisplayName"].Value != null ? Result[0].Properties["SPODisplayName"].Value.ToString() : "");
                                        JSON.spoDataLocation = (Result[0].Properties["SPODataLocation"].Value != null ? Result[0].Properties["SPODataLocation"].Value.ToString() : "");
                                        JSON.teamsDisplayName = (Result[0].Properties["TeamsDisplayName"].Value != null ? Result[0].Properties["TeamsDisplayName"].Value.ToString() : "");
                                        JSON.teamsDataLocation = (Result[0].Properties["TeamsDataLocation"].Value != null ? Result[0].Properties["TeamsDataLocation"].Value.ToString() : "");
                                        JSON.EOPDisplayName = (Result[0].Properties["EOPDisplayName"].Value != null ? Result[0].Properties["EOPDisplayName"].Value.ToString() : "");
                                        JSON.EOPDataLocation = (Result[0].Properties["EOPDataLocation"].Value != null ? Result[0].Properties["EOPDataLocation"].Value.ToString() : "");
                                        JSON.VivaTopicDisplayName = (Result[0].Properties["VivaTopicDisplayName"].Value != null ? Result[0].Properties["VivaTopicDisplayName"].Value.ToString() : "");
                                        JSON.VivaTopicDataLocation = (Result[0].Properties["VivaTopicDataLocation"].Value != null ? Result[0].Properties["VivaTopicDataLocation"].Value.ToString() : "");
                                        JSON.VivaConnDisplayName = (Result[0].Properties["VivaConnDisplayName"].Value != null ? Result[0].Properties["VivaConnDisplayName"].Value.ToString() : "");
                                        JSON.VivaConnDataLocation = (Result[0].Properties["VivaConnDataLocation"].Value != null ? Result[0].Properties["VivaConnDataLocation"].Value.ToString() : "");
                                        JSON.OneDriveDisplayName = (Result[0].Properties["OneDriveDisplayName"].Value != null ? Result[0].Properties["OneDriveDisplayName"].Value.ToString() : "");
                                        JSON.OneDriveDataLocation = (Result[0].Properties["OneDriveDataLocation"].Value != null ? Result[0].Properties["OneDriveDataLocation"].Value.ToString() : "");

                                        // The two flags are stored as text, so a boolean True is
                                        // stored as "True".
                                        JSON.isDataLocationPartial = (Result[0].Properties["IsDataLocationPartial"].Value != null ? Result[0].Properties["IsDataLocationPartial"].Value.ToString() : "");
                                        JSON.isDataLocationEmpty = (Result[0].Properties["IsDataLocationEmpty"].Value != null ? Result[0].Properties["IsDataLocationEmpty"].Value.ToString() : "");

                                    }
                                }
                                // Unlike subKey 00, the object is serialized even when no result
                                // came back, so the row then holds the object's default field
                                // values under type Org_Location.
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Location";
                            }

                            // Customer Lockbox
                            if (service.subKey == 20)
                            {
                                App.debugKey = "50-20";
                                // Filled with one name/value pair per result object.
                                Org_Lockbox JSON = new Org_Lockbox();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgCustomerLockbox"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        var Param = new KeyValue();
                                        string strEntry = Entry.ToString();
                                        // Each result prints as @{...}; Substring(2, Length - 3)
                                        // strips the leading "@{" and the trailing "}". Only the
                                        // first '=' splits, so "@{Enabled=True}" gives name
                                        // "Enabled" and value "True", and "@{a=1; b=2}" gives name
                                        // "a" and value "1; b=2". Text shorter than three
                                        // characters makes Substring throw, which ends all
                                        // remaining services.
                                        string[] tmp = strEntry.Substring(2, strEntry.Length - 3).Split(new[] { '=' }, 2);
                                        Param.name = tmp[0];
                                        Param.value = tmp[1];
                                        JSON.Add(Param);
                                    }
                                }
                                // With no results the object is still serialized with nothing
                                // added, and the row is written under type Org_Lockbox.
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Lockbox";

                            }

                            // Office Productivity
                            if (service.subKey == 30)
                            {
                                App.debugKey = "50-30";
                                // Filled with one name/value pair per ';'-separated item of every
                                // result object.
                                Org_Productivity JSON = new Org_Productivity();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgOfficeProductivity"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;

                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        // Unlike subKey 20, the inner text is also split on ';'.
                                        // For "@{a=1; b=2}", the text "a=1; b=2" yields "a=1" and
                                        // " b=2", so every name after the first keeps a leading
                                        // space and is stored as " b".
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            // The text after the first '=' is kept as the value. An
                                            // item without '=' throws and ends processing of all
                                            // remaining sub-keys.
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                // An empty result still serializes the empty object under type
                                // Org_Productivity.
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Productivity";
                            }

                            // Graph Data Connect
                            if (service.subKey == 40)
                            {
                                App.debugKey = "50-40";
                                // Same parsing as subKey 30: one pair per ';'-separated item of
                                // every result object, with leading spaces kept on later names.
                                Org_GraphDataConnect JSON = new Org_GraphDataConnect();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgGraphDataConnect"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        // For a result object with a single property, the split
                                        // yields one item and therefore one pair.
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_GraphDataConnect";
                            }

                            // Organisation Reports
                            if (service.subKey == 41)
                            {
                                App.debugKey = "50-41";
                                // Also used by subKeys 81 and 82; here its rows are stored under
                                // type Org_Reports.
                                Org_Reports JSON = new Org_Reports();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgReports"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        // Items split the same way as subKey 30, so "@{x=1; y=2}"
                                        // adds "x" = "1" and " y" = "2".
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Reports";
                            }

                            // MS Bookings
                            if (service.subKey == 50)
                            {
                                App.debugKey = "50-50";
                                // Same pair parsing as subKey 30, stored under type Org_Bookings.
                                Org_Bookings JSON = new Org_Bookings();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgBookings"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Bookings";
                            }

                            // MS Forms
                            if (service.subKey == 60)
                            {
                                App.debugKey = "50-60";
                                // Same pair parsing as subKey 30, stored under type Org_Forms.
                                Org_Forms JSON = new Org_Forms();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgForms"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Forms";
                            }

                            // Cortana in Office
                            if (service.subKey == 70)
                            {
                                App.debugKey = "50-70";
                                // Same pair parsing as subKey 30, stored under type Org_Cortana.
                                Org_Cortana JSON = new Org_Cortana();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgCortana"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Cortana";
                            }

                            // MyAnalytics
                            if (service.subKey == 80)
                            {
                                App.debugKey = "50-80";
                                // Same pair parsing as subKey 30, stored under type Org_Analytics.
                                Org_Analytics JSON = new Org_Analytics();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365OrgMyAnalytics"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Analytics";
                            }

                            // Item-Insights
                            if (service.subKey == 81)
                            {
                                App.debugKey = "50-81";
                                // Item insights are collected in an Org_Reports object, so the
                                // JSON has the same shape as subKey 41 rows; the objectType label
                                // set below is what separates them in the table.
                                Org_Reports JSON = new Org_Reports();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365SearchIntelligenceItemInsights"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                // The label Org_ItemInsights differs from the class used above, so
                                // a reader keyed on objectType sees these rows as their own type.
                                objectType = "Org_ItemInsights";
                            }

                            // Meeting-Insights
                            if (service.subKey == 82)
                            {
                                App.debugKey = "50-82";
                                // Same Org_Reports shape as subKeys 41 and 81, stored under its
                                // own label, Org_MeetingInsights.
                                Org_Reports JSON = new Org_Reports();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365SearchIntelligenceMeetingInsights"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        foreach (var item in tmpPar)
                                        {
                                            var Param = new KeyValue();
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            Param.name = tmp[0];
                                            Param.value = tmp[1];
                                            JSON.Add(Param);
                                        }
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_MeetingInsights";
                            }

                            // Microsoft 365-Lizenz
                            if (service.subKey == 90)
                            {
                                App.debugKey = "50-90";
                                // Collects one Org_License per result object, rather than flat
                                // name/value pairs.
                                Org_Licenses JSON = new Org_Licenses();
                                pscmd = new PSCommand();
                                pscmd.AddCommand("Invoke-Command");
                                ScriptBlock sb = ScriptBlock.Create("Get-O365AzureLicenses"); // Achtung: Invoke-Command-Scriptblock muss in " eingeschlossen werden!
                                pscmd.AddParameter("ScriptBlock", sb);
                                ps.Commands = pscmd;
                                Collection<PSObject> Result;
                                Result = ps.Invoke();

                                if (Result != null)
                                {
                                    foreach (PSObject Entry in Result)
                                    {
                                        // Created fresh for each result object so that values from
                                        // one license do not carry over into the next.
                                        Org_License LicenseEntry = new Org_License();

                                        string strEntry = Entry.ToString();
                                        string[] tmpPar = strEntry.Substring(2, strEntry.Length - 3).Split(';');
                                        // name=; accountSkuId=; totalUnits=2; consumedUnits=0; availableUnits=0}
                                        foreach (var item in tmpPar)
                                        {
                                            // Fields are matched by name after the same "@{...}"
                                            // stripping and ';' split. Every name after the first
                                            // keeps the space left by "; ", which is why the
                                            // comparisons below include it; "name" without a space
                                            // matches only when it is the first pair. Names that
                                            // match none of the comparisons are ignored.
                                            string[] tmp = item.Split(new[] { '=' }, 2);
                                            if (tmp[0] == "name")
                                            {
                                                LicenseEntry.name = tmp[1];
                                            }
                                            else if (tmp[0] == " accountSkuId")
                                            {
                                                LicenseEntry.accountSkuId = tmp[1];
                                            }
                                            else if (tmp[0] == " totalUnits")
                                            {
                                                // Convert.ToInt32 parses the text, so "2" becomes 2;
                                                // an empty or non-numeric value throws and ends all
                                                // remaining services through the outer catch.
                                                LicenseEntry.totalUnits = Convert.ToInt32(tmp[1]);
                                            }
                                            else if (tmp[0] == " consumedUnits")
                                            {
                                                LicenseEntry.consumedUnits = Convert.ToInt32(tmp[1]);
                                            }
                                            else if (tmp[0] == " availableUnits")
                                            {
                                                LicenseEntry.availableUnits = Convert.ToInt32(tmp[1]);
                                            }
                                        }
                                        // Added once per result object even if no name matched, in
                                        // which case the entry keeps its default values.
                                        JSON.Add(LicenseEntry);
                                    }
                                }
                                serializedParameters = JsonConvert.SerializeObject(JSON);
                                objectType = "Org_Licenses";
                            }

                            // Eintrag speichern
                            serializedParameters = serializedParameters.Replace('"', '€');
                            // Applies the same € and § swap as the certificate branch to whatever
                            // JSON the branch produced; an empty string stays empty.
                            serializedParameters = serializedParameters.Replace('\'', '§');
                            // key and subKey are written into the SQL text itself. For example,
                            // key 50 and subKey 10 give VALUES(@reportUID,50,10,@objectType,
                            // @json); the other three values go in as parameters.
                            string Cmd = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID," + service.key + "," + service.subKey + ",@objectType, @json)";
                            using Microsoft.Data.Sqlite.SqliteCommand cmd = new Microsoft.Data.Sqlite.SqliteCommand(Cmd, App.DBconn);
                            cmd.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                            cmd.Parameters.AddWithValue("@objectType", objectType);
                            cmd.Parameters.AddWithValue("@json", serializedParameters);
                            // Checked before each row, so a connection closed elsewhere during the
                            // loop is reopened.
                            if (App.DBconn.State != System.Data.ConnectionState.Open)
                            {
                                App.DBconn.Open();
                            }
                            // Each row is inserted by its own command as soon as its service has
                            // been read, before the next service starts.
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // Cleanup on success; the finally block runs after this return as well.
                    ps.Dispose();
                    runspace.Dispose();
                    return (true);

                }
                catch (Exception E)
                {
                    // Any exception while reading a service ends the whole loop, and services
                    // after it are skipped.
                    string message = E.Message + (E.InnerException != null ? "\n" + E.InnerException.Message : " -Keine zusätzlichen Infos-");
                    using (StreamWriter log = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        log.WriteLine("-------------------------------------------------------");
                        // The log line carries App.debugKey, so it names the subKey being read
                        // when the failure happened, for example "50-90".
                        log.WriteLine(DateTime.Now.ToString() + ": " + App.debugKey + " " + message + Environment.NewLine);
                        log.WriteLine("The PowerShell module for OrgSettings occasionally has problems when it is in the same template as other services.");
                        log.WriteLine("Try to read out the OrgSettings with a separate template.");
                        log.WriteLine("-------------------------------------------------------");
                        log.Close();
                    }
                    runspace.Close();
                    ps.Dispose();
                    runspace.Dispose();
                    // From the return value alone, the caller cannot tell this outcome from a
                    // complete run.
                    return (true); //trotz Fehler soll der interne Rest noch dargestellt werden
                }
            }
            finally
            {
                // Runspace beenden
                runspace.Close();
                // Runs after every return inside the try, including returns that have already
                // closed and disposed the runspace.
                ps.Dispose();
                runspace.Dispose();
            }

        }
    }
}
