/*
 * Connects to Azure AD through an in-process PowerShell runspace and writes Viva data rows for one
 * report into the shared SQLite Data table. getInfo first prepends a local module folder to
 * PSModulePath, imports the AzureAD module and signs in with a credential or an account id. With
 * certificate authentication it instead stores a single info row and stops. Otherwise, for each
 * requested service item with key 500, it builds either an info object (subkey 0) or the Workplace
 * app roles with their assigned users (subkey 10). Each result is serialized to JSON, has its
 * quote characters replaced, and is inserted under the report id. The runspace is opened at the
 * start and released on every exit path; the return value reports success.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Office365Checker.Properties;
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows;
using static Office365Checker.Records.UsersTeams;
using Application = System.Windows.Application;

namespace Office365Checker
{
    /// <summary>
    /// Stateless wrapper; all state it reads and writes lives in static App members and the
    /// App.DBconn connection.
    /// </summary>
    public class Viva
    {
        ///<summary>
        ///<para>load info in background</para>
        ///</summary>
        public bool getInfo(string reportGUID, Services services)
        {
            // The runspace and shell are created outside the try, so the catch and finally blocks
            // can always close and dispose them, including on the early return of the certificate
            // branch.
            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            PowerShell shell = PowerShell.Create();
            shell.Runspace = runspace;

            // App.runningInfo.Component tells the rest of the app which step is running, here the
            // sign-in phase.
            App.runningInfo.Component = "Viva_Login";

            //add AzureAD modules path
            shell.Runspace.SessionStateProxy.SetVariable("p", "");
            // The three scripts join one pipeline and run together at the single Invoke below.
            // They set the process-level PSModulePath so that the local folder is searched before
            // the existing paths when AzureAD is imported.
            shell.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            shell.AddScript("$p = 'C:\\Data\\Office365Checker\\PS\\; ' + $p");
            shell.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            shell.Invoke();

            //login
            try
            {
                PSCommand command = new PSCommand();
                command = new PSCommand();
                // Importing with Force and Global scope reloads AzureAD into the session, so that
                // Connect-AzureAD and the later Get-AzureAD* script blocks resolve in this
                // runspace.
                command.AddCommand("Import-Module");
                command.AddParameter("Name", "AzureAD");
                command.AddParameter("Force", true);
                command.AddParameter("Scope", "Global");
                shell.Commands = command;
                shell.Invoke();

                command = new PSCommand();
                command.AddCommand("Connect-AzureAD");
                //login basic or mfa
                //basic authentication
                if (!App.useCertificate)
                {
                    // A setting of "0" means username/password sign-in. Any other value passes
                    // only the account id, leaving the password out of the command.
                    if (App.Settings["useMFA"] == "0")
                    {
                        //insert login data in powershell
                        PSCredential credential = new PSCredential(App.userName, App.password);
                        command.AddParameter("Credential", credential);
                    }
                    //MFA
                    else
                    {
                        command.AddParameter("AccountID", App.userName);
                    }
                }
                //use certificate authentication
                else
                {
                    ///not posible for viva only gaph api
                    Viva_Info viva_Info = new Viva_Info
                    {
                        name = "Microsoft Viva only available via Microsoft Graph"
                    };
                    // With certificate authentication no PowerShell login is attempted. One
                    // Viva_Info row with key 500 and subkey 0 records that the data is
                    // unavailable, and true is returned. The finally block still closes the
                    // runspace.
                    string objType = "Viva_Info";
                    string JSON = JsonConvert.SerializeObject(viva_Info);
                    // Double quotes become € and single quotes become § before storage, the same
                    // substitution applied to every row written here. Anything reading the JSON
                    // column has to reverse it.
                    JSON = JSON.Replace('"', '€');
                    JSON = JSON.Replace('\'', '§');
                    string sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID,500,00,@objectType, @JSON)";
                    SqliteCommand sqlCmd = new SqliteCommand(sql, App.DBconn);
                    sqlCmd.Parameters.AddWithValue("@reportUID", (object)reportGUID ?? DBNull.Value);
                    sqlCmd.Parameters.AddWithValue("@objectType", objType);
                    sqlCmd.Parameters.AddWithValue("@JSON", JSON);
                    if (App.DBconn.State != System.Data.ConnectionState.Open)
                    {
                        App.DBconn.Open();
                    }
                    sqlCmd.ExecuteNonQuery();
                    return true;
                }
                shell.Commands = command;
                try
                {
                    // A failed Connect-AzureAD is caught separately, so it is logged with the
                    // fixed "(Logon500)" tag rather than with a debug key. The method then returns
                    // false without querying anything.
                    shell.Invoke();
                }
                catch (Exception ex)
                {
                    //login failed
                    string errorMessage = ex.Message +
                          (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                    using (StreamWriter log = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        log.WriteLine("-------------------------------------------------------");
                        log.WriteLine(DateTime.Now.ToString() + ": (Logon500) " + errorMessage + System.Environment.NewLine);
                        log.WriteLine("-------------------------------------------------------");
                        log.Close();
                    }
                    runspace.Close();
                    shell.Dispose();
                    runspace.Dispose();
                    return false;
                }
                // Only items with key 500 are handled. A key-500 item whose subKey is neither 0
                // nor 10 still inserts a row, with an empty objectType and an empty JSON.
                foreach (var item in services)
                {
                    if (item.key == 500)
                    {
                        // App.debugKey tracks the last step reached, so the outer catch can log
                        // where a failure happened, for example "500-10" during the role queries.
                        App.debugKey = "500-0";
                        string objType = "";
                        string JSON = "";

                        App.runningInfo.Component = "Viva_Insights";
                        // Elapsed grows by 1.0 for each key-500 item, acting as a progress count.
                        App.runningInfo.Elapsed = App.runningInfo.Elapsed + 1.0D;

                        //subkey 0 VivaInsight-info
                        if (item.subKey == 0)
                        {
                            App.debugKey = "500-00";
                            Viva_Info viva_Info = new Viva_Info
                            {
                                name = "Microsoft Viva"
                            };
                            objType = "Viva_Info";
                            JSON = JsonConvert.SerializeObject(viva_Info);
                        }

                        //subkey 10 VivaInsights Roles
                        if (item.subKey == 10)
                        {
                            App.debugKey = "500-10";
                            Viva_Roles viva_Roles = new Viva_Roles();
                            command = new PSCommand();
                            command.AddCommand("Invoke-Command");
                            command.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADServicePrincipal -All:$true | Where-Object {$_.DisplayName -like '*Workplace*'}"));
                            shell.Commands = command;
                            var principals = shell.Invoke();
                            // Roles are read only when exactly one service principal's display
                            // name contains "Workplace". Zero or several matches fall to the else
                            // branch and store a single placeholder role.
                            if (principals.Count() == 1) 
                            {
                                var principalId = principals[0].Properties["ObjectId"].Value.ToString();
                                // AppRoles is read as dynamic, so the Description, DisplayName, Id
                                // and IsEnabled accesses below are bound at run time. Each
                                // Viva_Role starts with an empty member list.
                                dynamic appRoles = principals[0].Properties["AppRoles"].Value;

                                foreach (var appRole in appRoles)
                                {
                                    viva_Roles.Add(new Viva_Role
                                    {
                                        description = appRole.Description,
                                        displayName = appRole.DisplayName,
                                        objectId = appRole.Id,
                                        isEnabled = appRole.IsEnabled,
                                        members = new Viva_RoleMembers()
                                    });
                                }

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                // The principal id is passed through ArgumentList into the script
                                // block's $id parameter rather than being concatenated into the
                                // script text.
                                command.AddParameter("ScriptBlock", ScriptBlock.Create("param($id) Get-AzureADServiceAppRoleAssignment -ObjectId $id -All $true"));
                                command.AddParameter("ArgumentList", new object[] { principalId });
                                shell.Commands = command;
                                Collection<PSObject> assignments = shell.Invoke();

                                if (assignments != null)
                                {
                                    foreach (var assignment in assignments)
                                    {
                                        command = new PSCommand();
                                        command.AddCommand("Invoke-Command");
                                        command.AddParameter("ScriptBlock", ScriptBlock.Create("param($id) Get-AzureADUser -ObjectId $id |Select-Object DisplayName, GivenName, Surname, Mail "));
                                        // PrincipalId may be null, in which case null is passed as
                                        // the argument.
                                        command.AddParameter("ArgumentList", new object[] { assignment.Properties["PrincipalId"].Value?.ToString() });
                                        shell.Commands = command;
                                        var users = shell.Invoke();

                                        // Only the first returned user is used. An assignment with
                                        // no matching user adds no member.
                                        if (users.Count != 0)
                                        {
                                            // An assignment is matched to roles by comparing its
                                            // Id property with each role's objectId, which was
                                            // filled from the app role Id.
                                            var affectedMembers = viva_Roles.Where(s => s.objectId == assignment.Properties["Id"].Value.ToString());

                                            AAD_User member = new AAD_User
                                            {
                                                displayName = users[0].Properties["DisplayName"].Value.ToString(),
                                                givenName = users[0].Properties["GivenName"].Value?.ToString(),
                                                surname = users[0].Properties["Surname"].Value?.ToString(),
                                                email = users[0].Properties["Mail"].Value?.ToString()
                                            };
                                            foreach (var role in affectedMembers)
                                            {
                                                role.members.Add(member);
                                                // In count-only mode, after the member is added the
                                                // role's list is replaced by one entry. Its
                                                // displayName holds the localized count label and
                                                // its givenName holds the number of entries the list
                                                // had after the add. This entry is the same member
                                                // object, so its name fields are overwritten.
                                                if (App.adminCountOnly)
                                                {
                                                    int memberCount = role.members.Count;
                                                    role.members.Clear();
                                                    member.displayName = Office365Checker.Properties.Language.str_count;
                                                    member.givenName = memberCount.ToString();
                                                    member.surname = "";
                                                    member.email = "";
                                                    role.members.Add(member);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The placeholder role keeps the Viva Insights name, uses "--" as
                                // objectId and is marked disabled, so a report still gets a roles
                                // row when no unique principal was found.
                                viva_Roles.Add(new Viva_Role
                                {
                                    description = Language.str_Insights,
                                    displayName = "Viva Insights",
                                    objectId = "--",
                                    isEnabled = false
                                });
                            }

                            JSON = JsonConvert.SerializeObject(viva_Roles);
                            objType = "Viva_InsightsRoles";
                        }

                        //################################################
                        //write in db
                        JSON = JSON.Replace('"', '€');
                        JSON = JSON.Replace('\'', '§');

                        // Unlike the certificate branch, key and subkey come from the service
                        // item, so each row is tied to the item that produced it.
                        string sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID,@key,@subkey,@objectType, @JSON)";
                        using SqliteCommand sqlCmd = new SqliteCommand(sql, App.DBconn);
                        sqlCmd.Parameters.AddWithValue("@reportUID", (object)reportGUID ?? DBNull.Value);
                        sqlCmd.Parameters.AddWithValue("@key", item.key);
                        sqlCmd.Parameters.AddWithValue("@subkey", item.subKey);
                        sqlCmd.Parameters.AddWithValue("@objectType", objType);
                        sqlCmd.Parameters.AddWithValue("@JSON", JSON);
                        // The shared connection is opened on demand and left open for later
                        // callers.
                        if (App.DBconn.State != System.Data.ConnectionState.Open)
                        {
                            App.DBconn.Open();
                        }
                        sqlCmd.ExecuteNonQuery();

                    }

                }
                // On success the shell and runspace are disposed here. The finally block then
                // closes and disposes them as well, since it runs on every exit from the try.
                shell.Dispose();
                runspace.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure after sign-in, including a failed import or a failed role query,
                // ends up here. The error is logged with App.debugKey and the method returns
                // false.
                string errorMessage = ex.Message +
                          (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                using (StreamWriter log = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    log.WriteLine("-------------------------------------------------------");
                    // Each log entry is appended between dashed separator lines, using the local
                    // time and the debug key of the step that failed.
                    log.WriteLine(DateTime.Now.ToString() + ": " + App.debugKey + " " + errorMessage + System.Environment.NewLine);
                    log.WriteLine("-------------------------------------------------------");
                    log.Close();
                }
                runspace.Close();
                shell.Dispose();
                runspace.Dispose();
                return false;
            }
            finally
            {
                // The finally block runs after each return inside the try or the catch.
                runspace.Close();
                shell.Dispose();
                runspace.Dispose();
            }

        }
    }

}
