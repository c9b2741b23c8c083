/*
 * Collects summaries of Exchange Online audit logs through a private PowerShell runspace and
 * stores them as JSON rows in SQLite. getInfo opens the runspace, queues the execution policy,
 * optional proxy options and a module path, then signs in with a credential, a user principal name
 * or a certificate, depending on members of App. For every service with key 90 and subKey 0 it
 * runs six Search-UnifiedAuditLog queries over a window from 100 days ago to tomorrow. A query
 * that reports errors is retried with month/day/year dates. Each query adds one AuditLogRecord,
 * and the serialized list, with its quote characters substituted, is inserted under the report
 * GUID. Failures are appended to one fixed log file, either through logError or through writers
 * written inline.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Windows;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;
using Office365Checker.Properties;

namespace Office365Checker
{
    /// <summary>
    /// Has no fields. getInfo keeps its work in locals and shares progress, debug and connection
    /// state through App, so an instance carries nothing from one call to the next.
    /// </summary>
    class Auditing
    {
        
   
        /// <summary>
        /// Returns false when the connection step throws, when the eDiscovery search still reports
        /// errors after its retry, or when anything later throws. Otherwise it returns true once
        /// every key-90 service has been handled, which includes the case where services holds
        /// none. Each key-90 service inserts one row, but only subKey 0 runs the searches. The
        /// runspace and PowerShell objects are created here and released on each way out.
        /// </summary>
        public bool getInfo(string reportGUID, Services services)
        {
            // With certificate sign-in this credential is not rebuilt from App.userName and
            // App.password. It is still bound to $Credential below whenever useMFA is "0".
            PSCredential credential = new PSCredential("");
            if (!App.useCertificate)
            {
                credential = new PSCredential(App.userName, App.password);
            }
            // The private runspace keeps the imported Exchange cmdlets, $Session and every
            // variable set through SessionStateProxy available to each later Invoke on ps.
            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            PowerShell ps = PowerShell.Create();
            // Binding ps to the runspace makes every script below share that runspace's session
            // state.
            ps.Runspace = runspace;

            PSCommand cmd = new PSCommand();

            // Commands added to ps stay queued after Invoke until ps.Commands is cleared or
            // replaced. This script, and the ones added after it, are therefore sent again by the
            // next Invoke. Scope Process keeps the policy change inside this process.
            ps.AddScript("Set-ExecutionPolicy -ExecutionPolicy RemoteSigned -Scope Process");
            ps.Invoke();





            // Settings hold strings, so flags are compared with "0" and "1". Only "0" binds the
            // credential. In the EXO V2 branch, any other useMFA value selects the sign-in that
            // supplies only the user principal name.
            if (App.Settings["useMFA"] == "0")
            {
                ps.Runspace.SessionStateProxy.SetVariable("Credential", credential); // €Credential€ wird in $Credential übergeben

            }
            // Only the basic-auth branch below assigns $Session again, with the result of
            // New-PSSession.
            ps.Runspace.SessionStateProxy.SetVariable("Session", "");

            // Proxy- Einstellungen prüfen und aufnehmen -----------------------------------------------

            Collection<PSObject> PSOutput = new Collection<PSObject>();
            // The proxy option needs its own Invoke because its output object has to be read back.
            // Because earlier commands stay queued, this Invoke also runs the execution-policy
            // script again. Set-ExecutionPolicy writes no pipeline output, so PSOutput[0] is the
            // New-PSSessionOption result.
            if (App.Settings["useProxy"] == "1")
            {
                // IEConfig makes the remote session take its proxy from the current user's Windows
                // Internet settings.
                ps.AddScript("New-PSSessionOption -ProxyAccessType IEConfig ");
                PSOutput = ps.Invoke();

                if (!ps.HadErrors)
                {
                    // PSSessionOption is also PowerShell's preference variable for default
                    // remote-session options. Besides being passed explicitly to
                    // Connect-ExchangeOnline, it therefore also applies to New-PSSession in the
                    // basic-auth branch.
                    ps.Runspace.SessionStateProxy.SetVariable("PSSessionOption", PSOutput[0]);
                }
                else
                {
                    // A failed proxy lookup is only logged. The connection is still attempted, and
                    // $PSSessionOption stays unassigned.
                    string result = "Fehler bei Proxy Einstellungen:" + Environment.NewLine;
                    foreach (ErrorRecord err in ps.Streams.Error)
                    {
                        result += err.ToString() + Environment.NewLine;
                    }
                    // The log goes to a fixed path opened in append mode. StreamWriter creates the
                    // file when it is missing, but the folder must already exist.
                    using (StreamWriter writer = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                    {
                        writer.WriteLine("-------------------------------------------------------");
                        writer.WriteLine(DateTime.Now.ToString() + ": (Proxy MX) " + result + Environment.NewLine);
                        writer.WriteLine("-------------------------------------------------------");
                        writer.Close();
                    }

                }
            }


            // $p is preset first. The three scripts then append the module folder to the
            // process-level PSModulePath, so module lookup in this process also searches that
            // folder. They only run at the next Invoke, together with everything still queued.
            ps.Runspace.SessionStateProxy.SetVariable("p", "");
            ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            ps.AddScript("$p += '; C:\\Data\\Office365Checker\\PS\\'");
            ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");


            // Three sign-in forms are queued here. When EXOV2 is "1", Connect-ExchangeOnline runs
            // with the credential or the user principal name. Otherwise a basic-auth remote
            // session is imported into the runspace. The else branch handles certificate sign-in.
            if (!App.useCertificate)
            {
                if (App.Settings["EXOV2"] == "1")
                {
                    if (App.Settings["useMFA"] == "0")
                    {
                        if (App.Settings["useProxy"] == "0")
                        {
                            // Variable names inside these script strings must match the names set
                            // through SessionStateProxy. An unknown variable name expands to $null
                            // in PowerShell instead of raising an error.
                            ps.AddScript("Connect-Exchangeonline -Credential $Credential");
                        }
                        else
                        {
                            ps.AddScript("Connect-Exchangeonline -Credential $Credential -PSSessionOption $PSSessionOption");
                        }
                    }
                    else
                    {
                        // MFA
                        ps.Runspace.SessionStateProxy.SetVariable("UserPrincipalName", App.userName);
                        // In this path no password reaches the module; only the user principal
                        // name is supplied.
                        if (App.Settings["useProxy"] == "0")
                    {
                        ps.AddScript("Connect-Exchangeonline -UserPrincipalName $UserPrincipalName");
                    }
                    else
                    {
                        ps.AddScript("Connect-Exchangeonline -UserPrincipalName $UserPrincipalName -PSSessionOption $PSSessionOption");
                    }
                    }

                }
                else
                {
                    // Import-PSSession brings the remote session's commands into this runspace.
                    // That is what lets the later Search-UnifiedAuditLog calls resolve in this
                    // path.
                    ps.AddScript("$Session = New-PSSession –ConfigurationName Microsoft.Exchange -ConnectionUri https://outlook.office365.com/powershell-liveid/ -Credential $Credential -Authentication Basic -AllowRedirection");
                    ps.AddScript("Import-PSSession $Session");
                }
            }
            else
            {
                // Runs the queued execution-policy, proxy and module-path scripts first, then
                // clears the queue, so the certificate connect runs on its own at the next Invoke.
                // In the credential branches those scripts run together with the connect instead.
                ps.Invoke();
                ps.Commands.Clear();
                // These values reach the script through runspace variables instead of being
                // spliced into its text. The password stays plain text until
                // ConvertTo-SecureString runs inside the script.
                ps.Runspace.SessionStateProxy.SetVariable("CertificateFilePath", App.certPath);
                ps.Runspace.SessionStateProxy.SetVariable("CertificatePasswordText", App.certPassword);
                ps.Runspace.SessionStateProxy.SetVariable("AppID", App.Settings["ClientId"]);
                ps.Runspace.SessionStateProxy.SetVariable("Organization", App.certDomain);
                ps.AddScript("Connect-ExchangeOnline -CertificateFilePath $CertificateFilePath -CertificatePassword (ConvertTo-SecureString $CertificatePasswordText -AsPlainText -Force) -AppID $AppID -Organization $Organization");
            }
            // Component and Elapsed are shared progress state, and each step adds 0.2. With one
            // key-90 service the total rises by 1.4 when no search is retried, and by up to 2.4
            // when the five later searches all retry. The eDiscovery retry adds nothing.
            App.runningInfo.Component = "AuditLogs";
            App.runningInfo.Elapsed += 0.2;
            try
            {
                // Invoke throws only for terminating errors. A connect that merely writes
                // non-terminating errors does not reach this catch, and the searches below still
                // run.
                ps.Invoke();
            }
            catch (Exception e)
            {
                // Builds the log text from the exception and its first inner exception only. When
                // there is no inner exception, a fixed note is appended instead.
                String err = e.Message + (e.InnerException != null ? "\n" + e.InnerException.Message : " -Keine zusätzlichen Infos-");
                using (StreamWriter writer = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                {
                    writer.WriteLine("-------------------------------------------------------");
                    writer.WriteLine(DateTime.Now.ToString() + ": (Logon090) " + err + Environment.NewLine);
                    writer.WriteLine("-------------------------------------------------------");
                    writer.Close();
                }
                // This catch sits outside the try/finally further down, so it closes and disposes
                // the runspace and the PowerShell object itself before returning false.
                runspace.Close();
                ps.Dispose();
                runspace.Dispose();
                return false;
            }

            try
            {
                // Services whose key is not 90 are skipped without a row. The runspace and the
                // connection are set up even when no key-90 service is present.
                foreach (Service service in services)
                {
                    if (service.key == 90)
                    {
                        // objectType is preset. jsonResult stays empty unless the subKey 0 branch
                        // serializes the records.
                        string jsonResult = "";
                        string objectType = "AuditLogsNew";

                        // Only subKey 0 runs the searches. A key-90 service with another subKey
                        // falls through and still inserts a row whose JSON is empty.
                        if (service.subKey == 0)
                        {
                            App.runningInfo.Component = "AuditLogs: eDiscovery";
                            App.runningInfo.Elapsed += 0.2;
                            // debugKey marks the current step. The catch at the end of getInfo and
                            // the eDiscovery failure log both print it, so an exception is
                            // attributed to the last step that set it.
                            App.debugKey = "90-00";
                            // The alternate strings are built by hand as month/day/year with no
                            // zero padding. For example, month 3 and day 7 give "3/7/" followed by
                            // the four-digit year. They serve as the retry format for every
                            // search.
                            DateTime endDateRaw = DateTime.Now.AddDays(1);
                            string endDateStrAlt = endDateRaw.Month.ToString() + "/" + endDateRaw.Day.ToString() + "/" + endDateRaw.Year.ToString();
                            DateTime startDateRaw = DateTime.Now.AddDays(-100);
                            string startDateStrAlt = startDateRaw.Month.ToString() + "/" + startDateRaw.Day.ToString() + "/" + startDateRaw.Year.ToString();

                            string endDateStr, startDateStr;
                            // The first attempt uses ToShortDateString, so its text follows the
                            // current culture. The window runs from 100 days back to one day
                            // ahead, which keeps today's entries inside the end bound.
                            endDateStr = DateTime.Now.AddDays(1.0).ToShortDateString();
                            startDateStr = DateTime.Now.AddDays(-100).ToShortDateString();

                            // The dates are spliced into the script text without quotes. Grouping
                            // by Operations turns the matching entries into Group-Object results
                            // that carry Name and Count.
                            string psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + " -RecordType Discovery | group Operations";
                            cmd = new PSCommand();

                            // Each search is wrapped in Invoke-Command with a script block built
                            // from the text. Assigning ps.Commands replaces whatever was still
                            // queued, so only this search runs.
                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            Collection<PSObject> results = ps.Invoke();
                            // A failed first attempt is logged with the date strings repeated once
                            // for each error record. The search is then retried with the
                            // month/day/year strings.
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten (eD)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                // The eDiscovery retry overwrites startDateStr and endDateStr.
                                // Once it has failed, every later search in this pass starts
                                // directly with the month/day/year form.
                                startDateStr = startDateStrAlt;
                                endDateStr = endDateStrAlt;
                                 psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + " -RecordType Discovery | group Operations";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                results = ps.Invoke();
                                // This second entry only records the switched format. Whether the
                                // retry worked is decided by the HadErrors check that follows.
                                result = "ChangeDateFormat - StartDate: "+ startDateStr+ " / EndDate: "+ endDateStr + Environment.NewLine;
                                logError(result);

                            }
                            // auditLog collects exactly one record per search, in this order:
                            // eDiscovery, Advanced eDiscovery, report settings, role added, role
                            // removed, Workplace Analytics.
                            AuditLogNew auditLog = new AuditLogNew();
                            // The error stream is not cleared before the retry, so this log entry
                            // can hold the errors of both attempts. When the retry fails as well,
                            // the run ends as failed instead of storing "none found".
                            if (ps.HadErrors)
                            {
                                string result = "";
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                }
                                using (StreamWriter writer = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                                {
                                    writer.WriteLine("-------------------------------------------------------");
                                    writer.WriteLine(DateTime.Now.ToString() + ": (90)c " + App.debugKey + " " + result + Environment.NewLine);
                                    writer.WriteLine("-------------------------------------------------------");
                                    writer.Close();
                                }
                                // Returning from inside the try still passes through finally,
                                // which closes and disposes the runspace. Nothing is stored for
                                // this service, while rows already inserted for earlier services
                                // stay in the database.
                                return false;
                            }
                            // An empty result still yields a record holding one "none found"
                            // operation with Count 0. Each of the six searches therefore
                            // contributes one record whether or not entries were found.
                            if (results.Count != 0)
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "eDiscovery";
                                auditLogRecord.Operations = new AuditOperations();


                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    // Name and Count come from Group-Object. Name is the operation
                                    // value the group shares and Count is the number of entries in
                                    // it, so three entries with one operation become one
                                    // AuditOperation with Count 3.
                                    auditOperation.Operation = result.Properties["Name"].Value.ToString();
                                    auditOperation.Count = Convert.ToInt32(result.Properties["Count"].Value);
                                        auditLogRecord.Operations.Add(auditOperation);
                                }
                                    auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "eDiscovery";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }

                            // Clearing the error stream keeps eDiscovery errors out of the next
                            // failure log. The stream is not cleared again after this, so each
                            // later failure log lists every error collected since this point.
                            ps.Streams.Error.Clear();
                            psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + "  -RecordType AeD | group Operations";
                            App.debugKey = "90-01";
                            cmd = new PSCommand();

                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            App.runningInfo.Component = "AuditLogs: Advanced eDiscovery";
                            App.runningInfo.Elapsed += 0.2;
                            results = ps.Invoke();
                            // After the retry, errors are not checked again here. Whatever the
                            // retry returns is used, and an empty result becomes a "none found"
                            // record instead of a false return.
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten (AeD)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                // Unlike the eDiscovery retry, this retry uses the month/day/year
                                // strings only for this call. startDateStr and endDateStr keep
                                // their values.
                                psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStrAlt + " -EndDate " + endDateStrAlt + "  -RecordType AeD | group Operations";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                App.runningInfo.Component = "AuditLogs: Advanced eDiscovery";
                                App.runningInfo.Elapsed += 0.2;
                                results = ps.Invoke();
                                result = "ChangeDateFormat - StartDate: " + startDateStrAlt + " / EndDate: " + endDateStrAlt + Environment.NewLine;
                                logError(result);

                            }
                            // When entries are found the record is labeled "Advanced eDiscovery",
                            // but the empty case uses "Premium eDiscovery". Code reading the
                            // records by RecordType sees both labels.
                            if (results.Count != 0)
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Advanced eDiscovery";
                                auditLogRecord.Operations = new AuditOperations();
                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    auditOperation.Operation = result.Properties["Name"].Value.ToString();
                                    auditOperation.Count = Convert.ToInt32(result.Properties["Count"].Value);
                                        auditLogRecord.Operations.Add(auditOperation);
                                }

                                    auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Premium eDiscovery";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }

                            // Report Einstellungen/Zeitraum prüfen ---------------------------------------------

                            psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + "  -RecordType CoreReportingSettings ";
                            // This search has no grouping. Each audit entry comes back as its own
                            // object with Operations, AuditData, CreationDate and UserIds, and
                            // becomes one AuditOperation with Count 1.
                            App.debugKey = "90-02";
                            cmd = new PSCommand();

                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            App.runningInfo.Component = "AuditLogs: Report Settings";
                            App.runningInfo.Elapsed += 0.2;
                            results = ps.Invoke();
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten( AnonymizeReports)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStrAlt + " -EndDate " + endDateStrAlt + "  -RecordType CoreReportingSettings ";
                                App.debugKey = "90-02";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                App.runningInfo.Component = "AuditLogs: Report Settings";
                                App.runningInfo.Elapsed += 0.2;
                                results = ps.Invoke();
                                result = "ChangeDateFormat - StartDate: " + startDateStrAlt + " / EndDate: " + endDateStrAlt + Environment.NewLine;
                                logError(result);

                            }
                            if (results.Count != 0)
                            {

                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                // When entries are found the label is the localized resource
                                // string. The empty case uses the fixed text "Core Report
                                // Settings".
                                auditLogRecord.RecordType = Properties.Language.str_Reports;
                                auditLogRecord.Operations = new AuditOperations();
                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    auditOperation.Operation = result.Properties["Operations"].Value.ToString();
                                    auditOperation.Count = 1;
                                    string AuditData = result.Properties["AuditData"].Value.ToString();
                                    // Only the text between the first '[' and the first ']' is
                                    // kept: for "[ab]", p1 = 0 and p2 = 3 give Substring(1, 2) = "ab".
                                    // Quotes and backslashes are then removed.
                                    int p1 = AuditData.IndexOf('[');
                                    int p2 = AuditData.IndexOf(']');
                                    // When AuditData has no '[', p1 is -1 and the cut starts at
                                    // index 0. When it has no ']', or the ']' comes first, the
                                    // length is negative and Substring throws. That ends getInfo
                                    // in the outer catch with false.
                                    AuditData = AuditData.Substring(p1 + 1, p2 - p1 - 1);
                                    AuditData = AuditData.Replace("\"", "");
                                    AuditData = AuditData.Replace("\\", "");
                                    // CreationDate must not be null, or ToString throws. A null
                                    // UserIds is allowed and contributes an empty string to the
                                    // concatenation.
                                    auditOperation.Details = result.Properties["CreationDate"].Value.ToString() + " " + result.Properties["UserIds"].Value?.ToString() + " # " + AuditData;

                                        auditLogRecord.Operations.Add(auditOperation);
                                }
                                    auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Core Report Settings";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }


                            // A user added 1 member(s) to Role Exchange Administrator.

                            psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + "  -RecordType AzureActiveDirectory -Operations \"Add member to role.\" ";
                            // Searches directory audit entries whose operation is "Add member to
                            // role.". The removal search sets the same debugKey 90-03, so a log
                            // line tagged 90-03 can come from either search.
                            App.debugKey = "90-03";
                            cmd = new PSCommand();

                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            App.runningInfo.Component = "AuditLogs: Added Role Members";
                            App.runningInfo.Elapsed += 0.2;
                            results = ps.Invoke();
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten (AddAdmin)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStrAlt + " -EndDate " + endDateStrAlt + "  -RecordType AzureActiveDirectory -Operations \"Add member to role.\" ";
                                App.debugKey = "90-03";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                App.runningInfo.Component = "AuditLogs: Added Role Members";
                                App.runningInfo.Elapsed += 0.2;
                                results = ps.Invoke();
                                result = "ChangeDateFormat - StartDate: " + startDateStrAlt + " / EndDate: " + endDateStrAlt + Environment.NewLine;
                                logError(result);


                            }
                            if (results.Count != 0)
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Role Membership added";
                                auditLogRecord.Operations = new AuditOperations();
                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    auditOperation.Operation = result.Properties["Operations"].Value.ToString();
                                    auditOperation.Count = 1;
                                    string AuditData = result.Properties["AuditData"].Value.ToString();
                                    // The role name and the user are cut from the raw AuditData
                                    // text at fixed offsets from these markers, so the result
                                    // depends on the exact characters around them.
                                    int role1 = AuditData.IndexOf("Role.DisplayName");
                                    // When "Role.DisplayName" is missing, role1 is -1. IndexOf
                                    // with a negative start index throws, which ends the run in
                                    // the outer catch.
                                    int role2 = AuditData.IndexOf('}', role1);
                                    int user1 = AuditData.IndexOf("ObjectId");
                                    int user2 = AuditData.IndexOf(",", user1 + 13);
                                    // The UPN starts 11 characters after "ObjectId" and stops one
                                    // character before the next comma. For the text
                                    // ObjectId":"abc", with ObjectId at 0, the comma is at 15 and
                                    // Substring(11, 3) gives abc.
                                    string UPN = AuditData.Substring(user1 + 11, user2 - user1 - 12);
                                    // The role text starts 19 characters after the start of
                                    // "Role.DisplayName" and ends 13 characters before the next
                                    // '}'. With role1 = 0 and role2 = 50 this is Substring(19,
                                    // 18), covering indices 19 to 36. Quotes and backslashes are
                                    // stripped afterward.
                                    AuditData = AuditData.Substring(role1 + 19, role2 - 32 - role1);
                                    AuditData = AuditData.Replace("\"", "");
                                    AuditData = AuditData.Replace("\\", "");
                                    // With adminCountOnly set, the detail keeps only the time and
                                    // the role, and leaves out both the acting user and the target
                                    // UPN.
                                    if (!App.adminCountOnly) auditOperation.Details = result.Properties["CreationDate"].Value.ToString() + " " + result.Properties["UserIds"].Value?.ToString() + " # " + AuditData + " : " + UPN; else auditOperation.Details = result.Properties["CreationDate"].Value.ToString() + " # " + AuditData;

                                        auditLogRecord.Operations.Add(auditOperation);
                                }
                                    auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                // When entries are found the record is labeled "Role Membership
                                // added", but the empty case uses "Add Admins".
                                auditLogRecord.RecordType = "Add Admins";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }
                            // A user removed 1 member(s) from Role Exchange Administrator.

                            psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + "  -RecordType AzureActiveDirectory -Operations \"Remove member from role.\" ";
                            App.debugKey = "90-03";
                            cmd = new PSCommand();

                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            App.runningInfo.Component = "AuditLogs: Remove Role Members";
                            App.runningInfo.Elapsed += 0.2;
                            results = ps.Invoke();
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten (RemoveAdmin)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStrAlt + " -EndDate " + endDateStrAlt + "  -RecordType AzureActiveDirectory -Operations \"Remove member from role.\" ";
                                App.debugKey = "90-03";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                App.runningInfo.Component = "AuditLogs: Remove Role Members";
                                App.runningInfo.Elapsed += 0.2;
                                results = ps.Invoke();
                                result = "ChangeDateFormat - StartDate: " + startDateStrAlt + " / EndDate: " + endDateStrAlt + Environment.NewLine;
                                logError(result);


                            }
                            if (results.Count != 0)
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Role Membership removed";
                                auditLogRecord.Operations = new AuditOperations();
                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    auditOperation.Operation = result.Properties["Operations"].Value.ToString();
                                    auditOperation.Count = 1;
                                    string AuditData = result.Properties["AuditData"].Value.ToString();
                                    int role1 = AuditData.IndexOf("Role.DisplayName");
                                    int role2 = AuditData.IndexOf('}', role1);
                                    int user1 = AuditData.IndexOf("ObjectId");
                                    int user2 = AuditData.IndexOf(",", user1 + 13);
                                    string UPN = AuditData.Substring(user1 + 11, user2 - user1 - 12);
                                    // Removal entries use other offsets: the text starts 29
                                    // characters after "Role.DisplayName" and its length is role2
                                    // - role1 - 21. With role1 = 0 and role2 = 50 this is
                                    // Substring(29, 29), indices 29 to 57, which ends 8 characters
                                    // after the '}'. AuditData shorter than that makes Substring
                                    // throw into the outer catch.
                                    AuditData = AuditData.Substring(role1 + 29, role2 - 21 - role1);
                                    AuditData = AuditData.Replace("\"", "");
                                    AuditData = AuditData.Replace("\\", "");
                                    if (!App.adminCountOnly) auditOperation.Details = result.Properties["CreationDate"].Value.ToString() + " " + result.Properties["UserIds"].Value?.ToString() + " # " + AuditData + " : " + UPN; else auditOperation.Details = result.Properties["CreationDate"].Value.ToString() + " # " + AuditData;

                                        auditLogRecord.Operations.Add(auditOperation);
                                }
                                    auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                // When entries are found the record is labeled "Role Membership
                                // removed", but the empty case uses "Remove Admins".
                                auditLogRecord.RecordType = "Remove Admins";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }

                            // Office365Checker WorkplaceAnalytics

                            psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStr + " -EndDate " + endDateStr + " -RecordType WorkplaceAnalytics | group recordtype";

                            // Grouping by recordtype puts every WorkplaceAnalytics entry into one
                            // group. The record then holds one operation named after the record
                            // type, whose Count is the number of entries.
                            App.debugKey = "90-05";
                            cmd = new PSCommand();

                            cmd.AddCommand("Invoke-Command");
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                            ps.Commands = cmd;
                            App.runningInfo.Component = "AuditLogs: Workspace Analytics";
                            App.runningInfo.Elapsed += 0.2;
                            results = ps.Invoke();
                            if (ps.HadErrors)
                            {
                                string result = "Fehler beim Lesen der Log Daten (WPA)" + Environment.NewLine;
                                foreach (ErrorRecord err in ps.Streams.Error)
                                {
                                    result += err.ToString() + Environment.NewLine;
                                    result += "StartDate: " + startDateStr + " / EndDate: " + endDateStr + Environment.NewLine;
                                }
                                logError(result);
                                psCommand = "Search-UnifiedAuditLog -StartDate " + startDateStrAlt + " -EndDate " + endDateStrAlt + " -RecordType WorkplaceAnalytics | group recordtype";

                                App.debugKey = "90-05";
                                cmd = new PSCommand();

                                cmd.AddCommand("Invoke-Command");
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create(psCommand));
                                ps.Commands = cmd;
                                App.runningInfo.Component = "AuditLogs: Workspace Analytics";
                                App.runningInfo.Elapsed += 0.2;
                                results = ps.Invoke();
                                result = "ChangeDateFormat - StartDate: " + startDateStrAlt + " / EndDate: " + endDateStrAlt + Environment.NewLine;
                                logError(result);

                            }
                            if (results.Count != 0)
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Workplace Analytics";
                                auditLogRecord.Operations = new AuditOperations();
                                foreach (PSObject result in results)
                                {
                                    AuditOperation auditOperation = new AuditOperation();
                                    auditOperation.Operation = result.Properties["Name"].Value.ToString();
                                    auditOperation.Count = Convert.ToInt32(result.Properties["Count"].Value);

                                    auditLogRecord.Operations.Add(auditOperation);
                                }
                                auditLog.Add(auditLogRecord);
                            }
                            else
                            {
                                AuditLogRecord auditLogRecord = new AuditLogRecord();
                                auditLogRecord.RecordType = "Workplace Analytics";
                                auditLogRecord.Operations = new AuditOperations();
                                AuditOperation auditOperation = new AuditOperation();
                                auditOperation.Operation = "none found";
                                auditOperation.Count = 0;
                                auditLogRecord.Operations.Add(auditOperation);
                                auditLog.Add(auditLogRecord);
                            }

                            objectType = "AuditLogsNew";
                            // Newtonsoft serializes the six records with their operations. Only
                            // this assignment fills jsonResult.
                            jsonResult = Newtonsoft.Json.JsonConvert.SerializeObject(auditLog);

                        }


                        // In the stored text every double quote becomes '€' and every single quote
                        // becomes '§', including quotes inside operation names and details.
                        // Reading the text back as JSON requires undoing both substitutions.
                        jsonResult = jsonResult.Replace('"', '€');
                        jsonResult = jsonResult.Replace('\'', '§');


                        // The values are bound as parameters instead of being spliced into the SQL
                        // text. [key] is bracketed because KEY is a keyword in SQLite.
                        string sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID, @key, @subkey, @objectType, @json)";
                        using Microsoft.Data.Sqlite.SqliteCommand command = new Microsoft.Data.Sqlite.SqliteCommand(sql, App.DBconn);
                        command.Parameters.AddWithValue("@reportUID", reportGUID);
                        command.Parameters.AddWithValue("@key", service.key);
                        command.Parameters.AddWithValue("@subkey", service.subKey);
                        command.Parameters.AddWithValue("@objectType", objectType);
                        command.Parameters.AddWithValue("@json", jsonResult);

                        //append to SQLite database
                        command.CommandText = sql;
                        // The shared App.DBconn is opened on demand and left open afterward. The
                        // using declaration disposes only the command, at the end of each loop
                        // pass.
                        if (App.DBconn.State != System.Data.ConnectionState.Open) App.DBconn.Open();
                        command.ExecuteNonQuery();


                    }

                }
                // Reached after every service has been handled. The finally block still runs after
                // this return.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the searches, the AuditData cutting, the Count conversion or
                // the insert lands here. The log line carries debugKey so the failing step can be
                // found.
                String err = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                using (StreamWriter writer = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                {
                    writer.WriteLine("-------------------------------------------------------");
                    writer.WriteLine(DateTime.Now.ToString() + ": (90)b " + App.debugKey + " " + err + Environment.NewLine);
                    writer.WriteLine("-------------------------------------------------------");
                    writer.Close();
                }

                // The finally block below also runs after this return, so the close and dispose
                // calls are made again there.
                runspace.Close();
                ps.Runspace.Close();
                ps.Dispose();
                runspace.Dispose();
                return false;
            }
            finally
            {
                // Runs on every exit from the try: after the return true, after the eDiscovery
                // return false, and after the catch.
                runspace.Close();
                ps.Runspace.Close();
                ps.Dispose();
                runspace.Dispose();
            }
        }
        /// <summary>
        /// Appends one time-stamped entry, framed by separator lines and tagged "(Audit Log)", to
        /// the same file the inline writers use. It keeps no state of its own. Because StreamWriter
        /// does not create folders, it throws when the log folder is missing.
        /// </summary>
        public void logError(string message)
        {
            using (StreamWriter writer = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
            {
                writer.WriteLine("-------------------------------------------------------");
                writer.WriteLine(DateTime.Now.ToString() + ": (Audit Log) " + message + Environment.NewLine);
                writer.WriteLine("-------------------------------------------------------");
                writer.Close();
            }
        }
    }
}
