/*
 * Records the tenant's self-service purchase policies under key 30 of the report database by
 * reading them through a PowerShell runspace with the MSCommerce module. getInfo takes one of
 * three paths. Under certificate login, or when the .o3c file exists, it writes a single
 * placeholder policy row and returns true. Otherwise it builds a runspace, may set proxy options,
 * loads and connects MSCommerce, then walks the services and writes one row for each key-30
 * service. Every row is an SSP_Policies list serialized to JSON with its quotes swapped out and
 * inserted through the shared App.DBconn.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace Office365Checker
{
    /// <summary>
    /// Holds no state of its own. Settings, credentials, the database connection and the progress
    /// info all come from static members of App.
    /// </summary>
    class MSCommerce
    {
        /// <summary>
        /// Returns true when the chosen path finishes. Returns false when an exception from the
        /// connect step or the service loop is caught and logged. reportGUID fills the reportUID
        /// column, and services decides which (key, subkey) rows are written.
        /// </summary>
        public bool getInfo(String reportGUID, Services services)
        {
            // Leere Policy erzeugen
            if (App.useCertificate == true)      // Falls mit Zertifikat eingeloggt (GRAPH API wird benutzt) kann auf die Policy nicht zugegriffen werden)
            {
                // Placeholder list with one entry, so the report still gets a key 30 / subkey 0
                // row when the policy cannot be read under certificate login.
                SSP_Policies policies = new SSP_Policies();
                SSP_Policy policy = new SSP_Policy();
                policy.product = Office365Checker.Properties.Language.str_CommerceCert;
                policy.productID = "no data available";
                policy.setting = "--";
                policies.Add(policy);

                // In DB schreiben 
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(policies);
                // After these two swaps the stored text holds € for every double quote and § for
                // every apostrophe. It cannot be parsed as JSON until they are mapped back. Every
                // insert in this class applies the same swap.
                json = json.Replace('"', '€');
                json = json.Replace('\'', '§');

                // Key 30, subkey 0 and objectType MSCommerce are fixed literals here; only
                // reportUID and JSON are bound as parameters.
                String sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) " +
                         "VALUES($reportUID,30,0,'MSCommerce', $json)";

                using SqliteCommand insertCommand = new SqliteCommand(sql, App.DBconn);
                // A null reportGUID is stored as an empty string, not as NULL.
                insertCommand.Parameters.AddWithValue("$reportUID", reportGUID ?? "");
                insertCommand.Parameters.AddWithValue("$json", json);
                // The shared connection may be closed at this point, so it is opened on demand and
                // left open afterwards.
                if (App.DBconn.State != ConnectionState.Open)
                {
                    App.DBconn.Open();
                }
                insertCommand.ExecuteNonQuery();
                return true;
            }
            else
            {
                // Abfrage Daten nur wenn Zertifikat Authentifizierung nicht aktiv ist
                if (!File.Exists(@"c:\data\office365checker\office365checker.o3c"))
                {
                    /* PS Script */

                    PSCredential credentials = new PSCredential(App.userName, App.password);

                    // A new runspace is created on each call and is closed and disposed in the
                    // catch and finally blocks below.
                    Runspace runspace = RunspaceFactory.CreateRunspace();
                    runspace.Open();
                    // The PowerShell instance is bound to this runspace, so variables set through
                    // SessionStateProxy are visible to the scripts it runs.
                    PowerShell powershell = PowerShell.Create();
                    powershell.Runspace = runspace;
                    PSCommand command = new PSCommand();
                    // Process scope changes the execution policy only for the current process, not
                    // the machine-wide setting.
                    powershell.AddScript("Set-ExecutionPolicy -ExecutionPolicy RemoteSigned -Scope Process");
                    powershell.Invoke();

                    // Credential is set only when useMFA is exactly "0"; any other value leaves
                    // the variable unset in the session.
                    if (App.Settings["useMFA"] == "0")
                    {
                        powershell.Runspace.SessionStateProxy.SetVariable("Credential", credentials);
                    }

                    powershell.Runspace.SessionStateProxy.SetVariable("Session", ""); ;   // do not load session

                    Collection<PSObject> result = new Collection<PSObject>();
                    // Proxy settings are taken from the IE configuration. The resulting option
                    // object is stored as $PSSessionOption, the preference variable PowerShell
                    // reads for session options.
                    if (App.Settings["useProxy"] == "1")
                    {
                        // configure proxy settings
                        powershell.AddScript("New-PSSessionOption -ProxyAccessType IEConfig ");
                        result = powershell.Invoke();

                        if (!powershell.HadErrors)
                        {
                            // result[0] is the session option object that New-PSSessionOption
                            // wrote to the output.
                            powershell.Runspace.SessionStateProxy.SetVariable("PSSessionOption", result[0]);
                        }
                        else
                        {
                            // Proxy errors are only logged. Execution continues without the
                            // session option and still goes on to the connect step.
                            String lastError = "Fehler bei Proxy Einstellungen:" + Environment.NewLine;
                            foreach (ErrorRecord eRecord in powershell.Streams.Error)
                            {
                                lastError += eRecord.ToString() + Environment.NewLine;
                            }
                            using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                            {

                                w.WriteLine("-------------------------------------------------------");
                                w.WriteLine(DateTime.Now.ToString() + ": (Proxy MX) " + lastError + Environment.NewLine);
                                w.WriteLine("-------------------------------------------------------");
                                w.Close();
                            }
                        }
                    }

                    // Only when EXOV2 is "1" is the module path extended, MSCommerce imported and
                    // Connect-MSCommerce queued. These scripts run at the Invoke inside the try
                    // below.
                    if (App.Settings["EXOV2"] == "1")
                    {
                        // Einbinden des Updates für EXO V2
                        powershell.Runspace.SessionStateProxy.SetVariable("p", "");

                        // Appends the bundled PS folder to PSModulePath for this process, so
                        // Import-Module can find MSCommerce there.
                        powershell.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
                        powershell.AddScript(@"$p += '; C:\Data\Office365Checker\PS\'");
                        powershell.AddScript(@"[Environment]::SetEnvironmentVariable('PSModulePath',$p)");

                        powershell.AddScript(@"Import-Module -Name MSCommerce");

                        if (App.Settings["useMFA"] == "0")
                        {
                            if (App.Settings["useProxy"] == "0")
                            {
                                powershell.AddScript(@"Connect-MSCommerce ");

                            }
                            else
                            {
                                powershell.AddScript(@"Connect-MSCommerce");
                            }
                        }
                        else
                        {
                            if (App.Settings["useProxy"] == "0")
                            {
                                powershell.AddScript(@"Connect-MSCommerce ");

                            }
                            else
                            {
                                powershell.AddScript(@"Connect-MSCommerce");
                            }
                        }
                    }

                    // Progress report: sets the component name and adds a fixed 0.2 step to
                    // Elapsed. Another step is added when the subkey 0 policy is queried.
                    App.runningInfo.Component = "MSCommerce";
                    App.runningInfo.Elapsed += 0.2;
                    try
                    {
                        // Runs the scripts queued since the last Invoke, including the module
                        // import and connect when EXOV2 is "1".
                        result = powershell.Invoke();
                    }
                    catch (Exception e)
                    {
                        // Combines the exception message with the inner exception's message, or
                        // with a fixed German marker when there is none. The Logon030 tag marks
                        // this connect stage in the log.
                        string exceptionText = e.Message + ((e.InnerException != null) ? "\n" + e.InnerException.Message : " -Keine zusätzlichen Infos-");
                        using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                        {

                            w.WriteLine("-------------------------------------------------------");
                            w.WriteLine(DateTime.Now.ToString() + ": (Logon030) " + exceptionText + Environment.NewLine);
                            w.WriteLine("-------------------------------------------------------");
                            w.Close();
                        }
                        // Releases the runspace before returning false, so it does not outlive the
                        // call.
                        runspace.Close();
                        powershell.Dispose();
                        runspace.Dispose();
                        return false;
                    }
                    try
                    {
                        String cmdResult = "";
                        String objectType = "MSCommerce";
                        SSP_Policies policies = new SSP_Policies();

                        // Each service with key 30 gets its own row, and services with other keys
                        // are skipped. Example: services (30,0) and (30,1) give two rows, the
                        // first with the queried policies and the second with an empty list,
                        // because only subkey 0 is queried.
                        foreach (Service srv in services)
                        {
                            if (srv.key == 30)
                            {
                                // Reset per service, so one row's policies never carry over into
                                // the next.
                                policies = new SSP_Policies();
                                if (srv.subKey == 0)
                                {
                                    App.runningInfo.Component = "Self-Service Purchase";
                                    App.runningInfo.Elapsed += 0.2;
                                    App.debugKey = "30";
                                    // Only the AllowSelfServicePurchase policy is read.
                                    String cmd = "Get-MSCommerceProductPolicies -PolicyId AllowSelfServicePurchase ";
                                    command = new PSCommand();
                                    command.AddCommand("Invoke-Command");
                                    command.AddParameter("ScriptBlock", ScriptBlock.Create(cmd));
                                    // Assigning Commands replaces whatever was queued before, so
                                    // this Invoke runs only the policy query wrapped in
                                    // Invoke-Command.
                                    powershell.Commands = command;
                                    result = powershell.Invoke();

                                    // An empty result is treated as a failure: the error stream
                                    // goes to logError. The empty list is still written, and the
                                    // loop goes on.
                                    if (result.Count == 0)
                                    {
                                        //Logging
                                        cmdResult = "Fehler beim Lesen der MSCommerce Policy ";
                                        cmdResult += Environment.NewLine;
                                        foreach (var err in powershell.Streams.Error)
                                        {
                                            cmdResult += err.ToString() + Environment.NewLine;
                                        }

                                        logError(cmdResult);
                                    }
                                    else
                                    {
                                        foreach (var psObject in result)
                                        {
                                            SSP_Policy policy = new SSP_Policy();
                                             
                                            // A missing property gives null through ?. and falls
                                            // back to "--".
                                            policy.product = psObject.Properties["ProductName"]?.Value.ToString() ?? "--";
                                            policy.productID = psObject.Properties["ProductID"]?.Value.ToString() ?? "--";
                                            policy.setting = psObject.Properties["PolicyValue"]?.Value.ToString() ?? "--";
                                             
                                            policies.Add(policy);
                                        }
                                         
                                        
                                    }
                                }

                                var json = Newtonsoft.Json.JsonConvert.SerializeObject(policies);
                                json = json.Replace('"', '€');
                                json = json.Replace('\'', '§');

                                // srv.key and srv.subKey are integers written straight into the
                                // SQL text, and objectType is always MSCommerce.
                                String sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) " +
                                         "VALUES($reportUID,"
                                         + srv.key + ","
                                         + srv.subKey + ",'"
                                         + objectType + "', $json)";

                                using SqliteCommand insertCommand = new SqliteCommand(sql, App.DBconn);
                                insertCommand.Parameters.AddWithValue("$reportUID", reportGUID ?? "");
                                insertCommand.Parameters.AddWithValue("$json", json);
                                if (App.DBconn.State != ConnectionState.Open)
                                {
                                    App.DBconn.Open();
                                }
                                insertCommand.ExecuteNonQuery();

                            }
                        }

                    }
                    catch (Exception e)
                    {
                        // Any exception while querying or inserting ends the whole method: it is
                        // logged with tag (30)b and App.debugKey, then false is returned. Rows
                        // already inserted for earlier services stay in the table.
                        String exceptionText = e.Message + ((e.InnerException != null) ? "\n" + e.InnerException.Message : " -Keine zusätzlichen Infos-");
                        using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                        {

                            w.WriteLine("-------------------------------------------------------");
                            w.WriteLine(DateTime.Now.ToString() + ": (30)b " + App.debugKey + " " + exceptionText + Environment.NewLine);
                            w.WriteLine("-------------------------------------------------------");
                            w.Close();
                        }
                        runspace.Close();
                        powershell.Runspace.Close();
                        powershell.Dispose();
                        runspace.Dispose();
                        return false;
                    }
                    finally
                    {
                        // Releases the PowerShell objects once the service loop has completed,
                        // before true is returned.
                        runspace.Close();
                        powershell.Runspace.Close();
                        powershell.Dispose();
                        runspace.Dispose();
                    }
                    return true;
                }
                else
                {
                    // Locked Mode
                    SSP_Policies policies = new SSP_Policies();
                    // Used when the .o3c file exists. It writes the same single placeholder row as
                    // the certificate path, but with product "Locked Mode", and no PowerShell is
                    // started.
                    SSP_Policy policy = new SSP_Policy();
                    policy.product = "Locked Mode";
                    policy.productID = "no data available";
                    policy.setting = "--";
                    policies.Add(policy);

                    // In DB schreiben 
                    var json = Newtonsoft.Json.JsonConvert.SerializeObject(policies);
                    json = json.Replace('"', '€');
                    json = json.Replace('\'', '§');

                    String sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) " +
                             "VALUES($reportUID,30,0,'MSCommerce', $json)";

                    using SqliteCommand insertCommand = new SqliteCommand(sql, App.DBconn);
                    insertCommand.Parameters.AddWithValue("$reportUID", reportGUID ?? "");
                    insertCommand.Parameters.AddWithValue("$json", json);
                    if (App.DBconn.State != ConnectionState.Open)
                    {
                        App.DBconn.Open();
                    }
                    insertCommand.ExecuteNonQuery();
                    return true;
                }
                
            }
        }

        /// <summary>
        /// Appends the message to the shared log file, tagged (MSCommerce) and framed by dashed
        /// lines. The StreamWriter opens in append mode, so earlier entries are kept.
        /// </summary>
        public void logError(string message)
        {
            using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {

                w.WriteLine("-------------------------------------------------------");
                w.WriteLine(DateTime.Now.ToString() + ": (MSCommerce) " + message + Environment.NewLine);
                w.WriteLine("-------------------------------------------------------");
                w.Close();
            }
        }

    }

}
