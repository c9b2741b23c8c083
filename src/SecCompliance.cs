/*
 * Collects Microsoft 365 Security & Compliance settings through PowerShell and stores each
 * requested section as one JSON row in the Data table. getInfo opens a runspace and connects with
 * one of three sign-in paths: the Connect-IPPSSession cmdlet with a stored credential, with a user
 * name for MFA, or with a certificate. When the EXOV2 setting is not "1" it uses a remote
 * New-PSSession instead. For every service with key 120 it runs the cmdlets that match the
 * service's subKey on that one shell and maps the result objects into SC_ collections. It
 * serializes the collection, swaps the quote characters, and inserts the row. Failures are
 * appended to a fixed log file, and the finally block disconnects and disposes the shell and
 * runspace. escapePS and extractMember are text helpers for the section code.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Diagnostics;
using System.Security.Policy;

namespace Office365Checker
{
    /// <summary>
    /// Holds no state besides the log path. One call to getInfo owns its runspace and PowerShell
    /// shell from opening to disposal, so separate calls do not share a connection.
    /// </summary>
    class SecCompliance
    {
        /// <summary>
        /// Every log block in this class is appended to this file through a StreamWriter opened in
        /// append mode. Each block is framed by two dashed lines, and the file is never truncated
        /// here.
        /// </summary>
        private const string logPath = "C:\\Data\\office365checker\\log.txt";

        /// <summary>
        /// Returns true once every key-120 service has been written to the database. It returns
        /// false if the connect call throws, or if any section or the database insert throws.
        /// Errors that PowerShell only reports in its error stream are logged, and the run
        /// continues with the next section. Needs App.Settings to hold at least useMFA, useProxy
        /// and EXOV2. Certificate mode also needs ClientId.
        /// </summary>
        public Boolean getInfo(string reportGUID, Services services)
        {
            //Settings
            PSCredential credential = new PSCredential("");
            // In certificate mode the credential keeps the placeholder built just above. That
            // placeholder is only handed to PowerShell if useMFA is "0".
            if (App.useCertificate == false)
            {
                // Builds the credential used for the non-MFA sign-in variants. The V1 session path
                // also passes it directly as New-PSSession's Credential parameter.
                credential = new PSCredential(App.userName, App.password);
            }
                        

            //Run
            Runspace runspace = RunspaceFactory.CreateRunspace();
            // The runspace is opened once here and closed only in the catch after the connect call
            // or in the final finally. Every later command depends on the state it keeps: the
            // session variables, the changed PSModulePath and the imported compliance cmdlets.
            runspace.Open();
            PowerShell shell = PowerShell.Create();
            // Binding the shell to this explicit runspace is what lets
            // SessionStateProxy.SetVariable make $Credential, $PSSessionOption and $CertPassword
            // visible to the scripts run later.
            shell.Runspace = runspace;
            
            // This single PSCommand variable is reused, and usually replaced by a new object, for
            // almost every cmdlet call below. Each section assigns it to shell.Commands just
            // before invoking.
            PSCommand cmdPS = new PSCommand();

            // Establish connection
            shell.AddScript("Set-ExecutionPolicy -ExecutionPolicy RemoteSigned -Scope Process");
            // Runs the execution policy change before anything else, for this process only. The
            // scripts and modules loaded later are then not blocked by a stricter machine policy.
            shell.Invoke();
            // $Credential is only defined when MFA is off. The "-Credential $Credential" script
            // variants are only chosen in that same case.
            if (App.Settings["useMFA"] == "0")
            {
                shell.Runspace.SessionStateProxy.SetVariable("Credential", credential);
            }
            // $Session starts as an empty string. The V1 cleanup in the finally block refers to
            // this variable with Remove-PSSession.
            shell.Runspace.SessionStateProxy.SetVariable("Session", "");

            //set settings for proxy   PSSessionOption -ProxyAccessType IEConfig
            Collection<PSObject> psSessionOption = new Collection<PSObject>();
            
            // With useProxy "1", a session option that reads the IE proxy configuration is created
            // first. The proxy variants of Connect-IPPSSession expect it as $PSSessionOption.
            if (App.Settings["useProxy"] == "1")
            {
                
                shell.AddScript("New-PSSessionOption -ProxyAccessType IEConfig ");
                // Invoke returns the pipeline output. The code expects the session option object
                // to be the first element, and only stores it as a variable when no error was
                // raised.
                psSessionOption = shell.Invoke();
                if (!shell.HadErrors)
                {
                    // After this call $PSSessionOption exists in the runspace. The connect scripts
                    // below refer to it by that name.
                    shell.Runspace.SessionStateProxy.SetVariable("PSSessionOption", psSessionOption[0]);
                }
                else
                {
                    // A proxy setup failure is only logged. The method still goes on to connect,
                    // and $PSSessionOption is then left undefined.
                    string log = "Fehler bei Proxy Einstellungen:" + Environment.NewLine;
                    foreach (ErrorRecord s in shell.Streams.Error)
                    {
                        log = log + s.ToString() + Environment.NewLine;
                    }
                    using (StreamWriter sw = new StreamWriter(logPath, true))
                    {
                        sw.WriteLine("-------------------------------------------------------");
                        sw.WriteLine(DateTime.Now.ToString() +": (Proxy SC) "+ log + Environment.NewLine);
                        sw.WriteLine("-------------------------------------------------------");
                        sw.Close();
                    }
                }
            }
            
            // Modulpfad setzen
            shell.Runspace.SessionStateProxy.SetVariable("p", "");
            // The three scripts build $p from the current PSModulePath plus a fixed local folder,
            // then write it back. Modules placed in that folder then become findable for this
            // process. They run together with the next Invoke, not here.
            shell.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            shell.AddScript("$p += '; C:\\Data\\Office365Checker\\PS\\'");
            shell.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            
            // Chooses the connect command from three settings. The checks run in order:
            // certificate mode, then EXO V2 versus V1, then MFA, then proxy.
            if (App.useCertificate == false)
            {
                if (App.Settings["EXOV2"] == "1")
                {
                    // EXO V2
                    if (App.Settings["useMFA"] == "0")
                    {
                        if (App.Settings["useProxy"] == "0")
                        {
                            // Non-MFA V2 sign-in reads the credential from the $Credential
                            // runspace variable set earlier, so the password never appears in the
                            // script text.
                            shell.AddScript("Connect-IPPSSession -Credential $Credential");
                        }
                        else
                        {
                            shell.AddScript("Connect-IPPSSession -Credential $Credential -PSSessionOption $PSSessionOption");
                        }
                    }
                    else
                    {
                        if (App.Settings["useProxy"] == "0")
                        {
                            // The MFA variants pass only the user name. Sign-in then happens
                            // interactively inside Connect-IPPSSession. The name is inserted into
                            // the script text as it is, without quotes.
                            shell.AddScript("Connect-IPPSSession -UserPrincipalName " + App.userName);
                        }
                        else
                        {
                            shell.AddScript("Connect-IPPSSession -UserPrincipalName " + App.userName + " -PSSessionOption $PSSessionOption");
                        }
                    }

                }
                else
                {
                    // EXO V1
                    cmdPS.AddCommand("New-PSSession");
                    cmdPS.AddParameter("ConfigurationName", "Microsoft.Exchange");
                    cmdPS.AddParameter("Credential", credential);
                    cmdPS.AddParameter("ConnectionUri", new Uri("https://ps.compliance.protection.outlook.com/powershell-liveid/"));
                    cmdPS.AddParameter("Authentication", "Basic");
                    cmdPS.AddParameter("AllowRedirection", true);
                    // Assigning shell.Commands replaces the command list that was queued with
                    // AddScript so far. Only the New-PSSession call runs at the connect Invoke
                    // below.
                    shell.Commands = cmdPS;
                }
            }
            else
            {
                // Certificate mode first runs the queued module-path scripts on their own. It then
                // clears the list so that the connect script is the only pending command.
                shell.Invoke();
                shell.Commands.Clear();
                // The certificate password travels as a runspace variable and is turned into a
                // SecureString inside the script, so it is not written into the script text. The
                // Exchange Online reconnect for subKey 100 reuses the same $CertPassword.
                shell.Runspace.SessionStateProxy.SetVariable("CertPassword", App.certPassword);
                shell.AddScript("Connect-IPPSSession -CertificateFilePath \"" + App.certPath + "\" -CertificatePassword (ConvertTo-SecureString $CertPassword -AsPlainText -Force) -AppID " + App.Settings["ClientId"] + " -Organization \"" + App.certDomain + "\"");
            }
            // In V2 and certificate mode the connect call's output is not used later. Only V1
            // relies on PSOutput[0] holding the remote session.
            Collection<PSObject> PSOutput = new Collection<PSObject>();

            // runningInfo.Component is a progress label. Each section below overwrites it and most
            // increment Elapsed by one.
            App.runningInfo.Component = "SecComp: Connecting";
            try
            {
                // This single Invoke runs whatever connect command was prepared: the queued
                // scripts for V2, or the New-PSSession command for V1.
                PSOutput = shell.Invoke();
            }
            catch (Exception ex)
            {
                // Combines the exception message with the inner exception's message. If there is
                // no inner exception, a fixed German note is appended instead.
                var errorLog = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                // Handling der Nachricht
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (Logon120) "  + errorLog + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                // This exit sits outside the later try/finally, so it closes and disposes the
                // runspace and shell itself before returning false.
                runspace.Close();
                shell.Dispose();
                runspace.Dispose();
                return false;
            }

            // Connect errors that PowerShell reports without throwing are only logged. The method
            // goes on to the sections, whose cmdlets may then fail on their own.
            if (shell.Streams.Error.Count > 0)
            {
                string log = "Fehler bei der Anmeldung mit PowerShell:" + Environment.NewLine;
                foreach (ErrorRecord s in shell.Streams.Error)
                {
                    log = log + s.ToString()  + Environment.NewLine;
                }
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() +": (120 PS) "+ log + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
            }

            try
            { 

                // Only entries with key 120 are handled. Each one produces exactly one database
                // row, even when its subKey matches none of the blocks below.
                foreach (Service service in services)
                {
                    // objektType and sc_value start empty. For an unknown subKey the row is
                    // inserted with an empty object type and empty JSON.
                    if (service.key == 120)
                    {
                        string sc_value = "";
                        string objektType = "";

                        // subKey 0 writes no PowerShell data. It stores a heading object whose
                        // info text is fixed.
                        if (service.subKey == 0)
                        {
                            // Überschrift
                            SC_Info scInfo = new SC_Info();
                            scInfo.info = "Security & Compliance";

                            objektType = "SC_Info";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scInfo);
                        }
                        if (service.subKey == 10)
                        {
                            // debugKey names the current section in the form key-subKey. The outer
                            // catch and the boundary, barrier and role logs print it.
                            App.debugKey = "120-10";
                            // DLP Policies
                            SC_DLPs dlps = new SC_DLPs();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            // Each cmdlet is wrapped in Invoke-Command. In V1 the Session
                            // parameter makes it run in the remote session; in V2 it runs in the
                            // local runspace, where Connect-IPPSSession made the cmdlets
                            // available.
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-DlpCompliancePolicy"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: DLP";
                            App.runningInfo.Elapsed += 1;
                            foreach (PSObject psObject in shell.Invoke())
                            {
                                // fill Collection
                                SC_DLP dlp = new SC_DLP();

                                // The same pattern holds for every field: a null property value
                                // becomes "", and any other value is stored as its ToString text.
                                // Collections therefore end up as their type's string form, not as
                                // their items.
                                dlp.name = psObject.Properties["Name"].Value != null ? psObject.Properties["Name"].Value.ToString() : "";
                                dlp.comment = psObject.Properties["Comment"].Value != null ? psObject.Properties["Comment"].Value.ToString() : "";
                                dlp.type = psObject.Properties["Type"].Value != null ? psObject.Properties["Type"].Value.ToString() : "";
                                dlp.mode = psObject.Properties["Mode"].Value != null ? psObject.Properties["Mode"].Value.ToString() : "";
                                dlp.workload = psObject.Properties["Workload"].Value != null ? psObject.Properties["Workload"].Value.ToString() : "";
                                dlp.enabled = psObject.Properties["Enabled"].Value != null ? psObject.Properties["Enabled"].Value.ToString() : "";
                                dlp.SharePointLocation = psObject.Properties["SharePointLocation"].Value != null ? psObject.Properties["SharePointLocation"].Value.ToString() : "";
                                dlp.SharePointLocationException = psObject.Properties["SharePointLocationException"].Value != null ? psObject.Properties["SharePointLocationException"].Value.ToString() : "";
                                dlp.OneDriveLocation = psObject.Properties["OneDriveLocation"].Value != null ? psObject.Properties["OneDriveLocation"].Value.ToString() : "";
                                dlp.OneDriveLocationException = psObject.Properties["OneDriveLocationException"].Value != null ? psObject.Properties["OneDriveLocationException"].Value.ToString() : "";
                                dlp.ExceptIfOneDriveSharedBy = psObject.Properties["ExceptIfOneDriveSharedBy"].Value != null ? psObject.Properties["ExceptIfOneDriveSharedBy"].Value.ToString() : "";
                                dlp.ExceptIfOneDriveSharedByMemberOf = psObject.Properties["ExceptIfOneDriveSharedByMemberOf"].Value != null ? psObject.Properties["ExceptIfOneDriveSharedByMemberOf"].Value.ToString() : "";
                                // The member-of exception comes back as text. extractMember turns
                                // JSON-like user objects in it into a list of display names with
                                // addresses, and leaves plain text unchanged.
                                dlp.ExceptIfOneDriveSharedByMemberOf = extractMember( dlp.ExceptIfOneDriveSharedByMemberOf);
                                dlp.ExchangeLocation = psObject.Properties["ExchangeLocation"].Value != null ? psObject.Properties["ExchangeLocation"].Value.ToString() : "";
                                dlp.ExchangeSenderException = psObject.Properties["ExchangeSenderException"].Value != null ? psObject.Properties["ExchangeSenderException"].Value.ToString() : "";
                                dlp.ExchangeSenderMemberOfException = psObject.Properties["ExchangeSenderMemberOfException"].Value != null ? psObject.Properties["ExchangeSenderMemberOfException"].Value.ToString() : "";
                                dlp.ExchangeSenderMemberOfException = extractMember( dlp.ExchangeSenderMemberOfException);
                                dlp.TeamsLocation = psObject.Properties["TeamsLocation"].Value != null ? psObject.Properties["TeamsLocation"].Value.ToString() : "";
                                dlp.TeamsLocationException = psObject.Properties["TeamsLocationException"].Value != null ? psObject.Properties["TeamsLocationException"].Value.ToString() : "";

                                //Rules
                                dlp.rules = new SC_DLPRules();
                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Rules are fetched per policy by name. escapePS doubles any
                                // single quote in the name so it stays inside the quoted
                                // PowerShell literal. Select-Object limits the result to the five
                                // properties read below.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-DlpComplianceRule -Policy '" + escapePS(dlp.name) + "' |Select-Object Name, Workload, AccessScope, GenerateIncidentReport, AdvancedRule"));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;

                                // Every rule is added to the policy it was queried for, so the DLP
                                // JSON nests rules under their policy.
                                foreach (PSObject psObjectRule in shell.Invoke())
                                {
                                    // fill Collection
                                    SC_DLPRule dlpRule = new SC_DLPRule();

                                    dlpRule.name = psObjectRule.Properties["Name"].Value != null ? psObjectRule.Properties["Name"].Value.ToString() : "";
                                    dlpRule.workload = psObjectRule.Properties["Workload"].Value != null ? psObjectRule.Properties["Workload"].Value.ToString() : "";
                                    dlpRule.accessScope = psObjectRule.Properties["AccessScope"].Value != null ? psObjectRule.Properties["AccessScope"].Value.ToString() : "";
                                    dlpRule.incidentReport = psObjectRule.Properties["GenerateIncidentReport"].Value != null ? psObjectRule.Properties["GenerateIncidentReport"].Value.ToString() : "";
                                    dlpRule.AdvancedRule = psObjectRule.Properties["AdvancedRule"].Value != null ? psObjectRule.Properties["AdvancedRule"].Value.ToString() : "";

                                    dlp.rules.Add(dlpRule);
                                }

                                dlps.Add(dlp);
                            }
                            objektType = "SC_DLPs";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(dlps);
                        }
                        if (service.subKey == 20)
                        {
                            // Audit
                            App.debugKey = "120-20";
                            SC_Audits scAll = new SC_Audits();
                            App.runningInfo.Component = "SecComp: Audit";
                            App.runningInfo.Elapsed += 1;
                            
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            // The audit section reads supervisory review policies. Only Name,
                            // Enabled and Mode are selected, because those are the only fields
                            // stored.
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewPolicyV2 |Select-Object Name, Enabled, Mode"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            foreach (PSObject psObject in shell.Invoke())
                            {
                                // fill Collection
                                SC_Audit scAu = new SC_Audit();

                                scAu.name = psObject.Properties["Name"].Value != null ? psObject.Properties["Name"].Value.ToString() : "";
                                scAu.enabled = psObject.Properties["Enabled"].Value != null ? psObject.Properties["Enabled"].Value.ToString() : "";
                                scAu.mode = psObject.Properties["Mode"].Value != null ? psObject.Properties["Mode"].Value.ToString() : "";
                                // Rules

                                scAu.rules = new SC_AuditRules();

                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Each policy's rules are fetched by the escaped policy name. Only
                                // the raw RuleXML is kept, as the rule's condition text.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewRule -Policy '" + escapePS(scAu.name) + "' |Select-Object RuleXML"));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;
                                foreach (PSObject psObjectRule in shell.Invoke())
                                {
                                    SC_AuditRule scAuRu = new SC_AuditRule();

                                    scAuRu.condition = psObjectRule.Properties["RuleXML"].Value != null ? psObjectRule.Properties["RuleXML"].Value.ToString() : "";
                                    
                                    scAu.rules.Add(scAuRu);
                                }
                                scAll.Add(scAu);
                            }

                            objektType = "SC_Audits";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scAll);
                        }
                        if (service.subKey == 30)
                        {
                            // ActivityAlerts
                            App.debugKey = "120-30";
                            SC_ActivityAlerts scactAll = new SC_ActivityAlerts();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ActivityAlert |Select-Object Name, Description, NotifyUser, Operation, CreatedBy, UserId, Disabled"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: Acivity Alert";
                            App.runningInfo.Elapsed += 1;
                            foreach (PSObject psObject in shell.Invoke())
                            {
                                // fill Collection
                                SC_ActivityAlert scactAl = new SC_ActivityAlert();

                                scactAl.name = psObject.Properties["Name"].Value != null ? psObject.Properties["Name"].Value.ToString() : "";
                                scactAl.description = psObject.Properties["Description"].Value != null ? psObject.Properties["Description"].Value.ToString() : "";
                                scactAl.notifyUser = psObject.Properties["NotifyUser"].Value != null ? psObject.Properties["NotifyUser"].Value.ToString() : "";
                                scactAl.operation = psObject.Properties["Operation"].Value != null ? psObject.Properties["Operation"].Value.ToString() : "";
                                scactAl.createdBy = psObject.Properties["CreatedBy"].Value != null ? psObject.Properties["CreatedBy"].Value.ToString() : "";
                                scactAl.userID = psObject.Properties["UserId"].Value != null ? psObject.Properties["UserId"].Value.ToString() : "";
                                // Only the Disabled and the alert's own fields are mapped here. No
                                // per-alert follow-up query is made.
                                scactAl.isDisabled = psObject.Properties["Disabled"] != null ? psObject.Properties["Disabled"].Value.ToString() : "";

                                scactAll.Add(scactAl);
                            }

                            objektType = "SC_ActivityAlerts";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scactAll);

                        }
                        if (service.subKey == 40)
                        {
                            // Protection Alerts
                            App.debugKey = "120-40";
                            SC_ProtectionAlerts scpaAll = new SC_ProtectionAlerts();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            // Protection alerts are read in one call with the eight selected
                            // properties. There is no per-alert follow-up query.
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ProtectionAlert |Select-Object Name, Operation, NotifyUser, Filter, Comment, CreatedBy, IsSystemRule, Disabled"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;
                            
                            App.runningInfo.Component = "SecComp: Security Alert";
                            App.runningInfo.Elapsed += 1;
                            foreach (PSObject psObject in shell.Invoke())
                            {
                                // fill Collection
                                SC_ProtectionAlert scpaAl = new SC_ProtectionAlert();
                                scpaAl.name = psObject.Properties["Name"].Value != null ? psObject.Properties["Name"].Value.ToString() : "";
                                scpaAl.filter = psObject.Properties["Filter"].Value != null ? psObject.Properties["Filter"].Value.ToString() : "";
                                scpaAl.notifyUser = psObject.Properties["NotifyUser"].Value != null ? psObject.Properties["NotifyUser"].Value.ToString() : "";
                                scpaAl.operation = psObject.Properties["Operation"].Value != null ? psObject.Properties["Operation"].Value.ToString() : "";
                                scpaAl.createdBy = psObject.Properties["CreatedBy"].Value != null ? psObject.Properties["CreatedBy"].Value.ToString() : "";
                                scpaAl.comment = psObject.Properties["Comment"].Value != null ? psObject.Properties["Comment"].Value.ToString() : "";
                                scpaAl.isSystem = psObject.Properties["IsSystemRule"] != null ? psObject.Properties["IsSystemRule"].Value.ToString() : "";
                                scpaAl.isDisabled = psObject.Properties["Disabled"] != null ? psObject.Properties["Disabled"].Value.ToString() : "";
                                
                                scpaAll.Add(scpaAl);
                            }

                            objektType = "SC_ProtectionAlerts";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scpaAll);
                        }
                        if (service.subKey == 50)
                        {
                            // Adminlogging
                            App.debugKey = "120-50";
                            SC_Adminlogging scAdmin = new SC_Adminlogging();

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AdminAuditLogConfig |Select-Object AdminAuditLogEnabled"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: Audit Config";
                            App.runningInfo.Elapsed += 1;
                            // The admin audit log setting is read from the first returned object.
                            // Only the text "True" sets enabled. Any other text, an empty result
                            // or a missing value lands in the catch and stores false.
                            Collection<PSObject> auditConfig = shell.Invoke();
                            try
                            {
                                scAdmin.enabled = auditConfig[0].Properties["AdminAuditLogEnabled"].Value.ToString() == "True" ? true : false;
                            }
                            catch
                            {
                                scAdmin.enabled = false;
                            }
                            objektType = "SC_Adminlogging";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scAdmin);
                        }
                        if (service.subKey == 51)
                        {
                            // Auditlog Retention
                            App.debugKey = "120-51";
                            SC_AuditLogsRetentions scAll = new SC_AuditLogsRetentions();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-UnifiedAuditLogRetentionPolicy"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            // Errors are cleared first, so the count below reflects only this
                            // cmdlet and not the leftovers of earlier sections.
                            shell.Streams.Error.Clear();
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: AuditLog Retention";
                            App.runningInfo.Elapsed += 1;
                            Collection<PSObject> retentionPolicies = shell.Invoke();

                            // On any error a single entry with localized error name and
                            // description is stored instead of policies. The error count decides
                            // this, not the number of results.
                            if (shell.Streams.Error.Count() > 0)
                            {
                                SC_AuditLogRetention scAu = new SC_AuditLogRetention();
                                scAu.name = Properties.Language.str_AuditRetentionError;
                                scAu.description = Properties.Language.str_AuditRetentionErrorDescription;
                                scAll.Add(scAu);

                            }
                            else
                            {
                                foreach (PSObject psObject in retentionPolicies)
                                {
                                    // fill Collection
                                    SC_AuditLogRetention scAu = new SC_AuditLogRetention();
                                    scAu.name = psObject.Properties["Name"].Value != null ? psObject.Properties["Name"].Value.ToString() : "";
                                    scAu.description = psObject.Properties["Description"].Value != null ? psObject.Properties["Description"].Value.ToString() : "";
                                    scAu.operations = psObject.Properties["Operations"].Value != null ? psObject.Properties["Operations"].Value.ToString() : "";
                                    scAu.recordTypes = psObject.Properties["RecordTypes"].Value != null ? psObject.Properties["RecordTypes"].Value.ToString() : "";
                                    // The UserIds value goes into the field spelled useerIDs. The
                                    // JSON property name follows that spelling.
                                    scAu.useerIDs = psObject.Properties["UserIds"].Value != null ? psObject.Properties["UserIds"].Value.ToString() : "";
                                    scAu.duration = psObject.Properties["RetentionDuration"].Value != null ? psObject.Properties["RetentionDuration"].Value.ToString() : "";
                                    scAu.created = psObject.Properties["WhenCreated"].Value != null ? psObject.Properties["WhenCreated"].Value.ToString() : "";
                                    scAu.creator = psObject.Properties["CreatedBy"].Value != null ? psObject.Properties["CreatedBy"].Value.ToString() : "";

                                    scAll.Add(scAu);
                                }
                            }

                            objektType = "SC_AuditLogRetention";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scAll);
                        }
                        if (service.subKey == 55)
                        {
                            // Retention Policies
                            App.debugKey = "120-55";
                            SC_RetentionPolicies scRP = new SC_RetentionPolicies();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            // The -RetentionRuleTypes switch is passed so that RetentionRuleTypes
                            // is filled in. The rule loop below branches on that value.
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-RetentionCompliancePolicy -RetentionRuleTypes"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;
                            
                            App.runningInfo.Component = "SecComp: Retention Policies";
                            App.runningInfo.Elapsed += 1;
                            foreach (PSObject retPol in shell.Invoke())
                            {
                                // fill Collection
                                SC_RetentionPolicy scrPol = new SC_RetentionPolicy();
                                scrPol.name = retPol.Properties["Name"].Value != null ? retPol.Properties["Name"].Value.ToString() : "";
                                scrPol.type = retPol.Properties["RetentionRuleTypes"].Value != null ? retPol.Properties["RetentionRuleTypes"].Value.ToString() : "";
                                scrPol.comment = retPol.Properties["Comment"].Value != null ? retPol.Properties["Comment"].Value.ToString() : "";
                                // Unlike the other fields, hold, teams and enabled fall back to
                                // the text "False" when their value is null. The hold field is
                                // taken from the policy's Type property.
                                scrPol.hold = retPol.Properties["Type"].Value != null ? retPol.Properties["Type"].Value.ToString() : "False";
                                scrPol.teams = retPol.Properties["TeamsPolicy"].Value != null ? retPol.Properties["TeamsPolicy"].Value.ToString() : "False";
                                scrPol.workload = retPol.Properties["Workload"].Value != null ? retPol.Properties["Workload"].Value.ToString() : "";
                                scrPol.created = retPol.Properties["WhenChanged"].Value != null ? retPol.Properties["WhenChanged"].Value.ToString() : "";
                                scrPol.creator = retPol.Properties["CreatedBy"].Value != null ? retPol.Properties["CreatedBy"].Value.ToString() : "";
                                scrPol.enabled = retPol.Properties["Enabled"].Value != null ? retPol.Properties["Enabled"].Value.ToString() : "False";
                                scrPol.mode = retPol.Properties["Mode"].Value != null ? retPol.Properties["Mode"].Value.ToString() : "";
                                // Rules
                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Rules are looked up by the policy's Guid, inserted without
                                // quotes. A null Guid leaves the script as
                                // "Get-RetentionComplianceRule -Policy " with nothing after it.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-RetentionComplianceRule -Policy " + retPol.Properties["Guid"].Value?.ToString()));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;

                                SC_RetentionRules scrRus = new SC_RetentionRules();
                                // The rule collection is attached to the policy before it is
                                // filled. Adding to scrRus below therefore fills the policy's
                                // rules directly.
                                scrPol.rules = scrRus;
                                foreach (PSObject rule in shell.Invoke())
                                {
                                    // For "Apply" policies the rule's label is found through
                                    // ApplyComplianceTag. Other policy types read the label from
                                    // the first comma-separated part of ComplianceTagProperty.
                                    // RetentionRuleTypes must not be null here, since ToString is
                                    // called on it directly.
                                    if (retPol.Properties["RetentionRuleTypes"].Value.ToString() == "Apply")
                                    {
                                        cmdPS = new PSCommand();
                                        cmdPS.AddCommand("Invoke-Command");
                                        // The tag identity is passed through ArgumentList into
                                        // param($id). Identities containing quotes or spaces are
                                        // therefore never parsed as script text and need no
                                        // escaping.
                                        cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("param($id) Get-ComplianceTag -Identity $id"));
                                        cmdPS.AddParameter("ArgumentList", new object[] { rule.Properties["ApplyComplianceTag"].Value?.ToString() });
                                        if (App.Settings["EXOV2"] != "1")
                                        {
                                            cmdPS.AddParameter("Session", PSOutput[0]);
                                        }
                                        shell.Commands = cmdPS;

                                        Collection<PSObject> tag = shell.Invoke();

                                        // fill Collection
                                        SC_RetentionRule scrRul = new SC_RetentionRule();
                                        // Name, action, type, duration, comment and workload come
                                        // from the label returned in tag. Only the query comes
                                        // from the rule. tag must hold at least one object; an
                                        // empty result throws and ends the run through the outer
                                        // catch.
                                        scrRul.name = tag[0].Properties["Name"].Value != null ? tag[0].Properties["Name"].Value.ToString() : "";
                                        scrRul.query = rule.Properties["ContentMatchQuery"].Value != null ? rule.Properties["ContentMatchQuery"].Value.ToString() : "";
                                        scrRul.action = tag[0].Properties["RetentionAction"].Value != null ? tag[0].Properties["RetentionAction"].Value.ToString() : "";
                                        scrRul.type = tag[0].Properties["RetentionType"].Value != null ? tag[0].Properties["RetentionType"].Value.ToString() : "";
                                        scrRul.duration = tag[0].Properties["RetentionDuration"].Value != null ? tag[0].Properties["RetentionDuration"].Value.ToString() : "";
                                        scrRul.comment = tag[0].Properties["Comment"].Value != null ? tag[0].Properties["Comment"].Value.ToString() : "";
                                        scrRul.workload = tag[0].Properties["Workload"].Value != null ? tag[0].Properties["Workload"].Value.ToString() : "";

                                        scrRus.Add(scrRul);
                                    }
                                    else
                                    {
                                        // Example: a ComplianceTagProperty of "LabelA,x" gives
                                        // subTag[0] "LabelA", which is then looked up as a label.
                                        // An empty text splits to a single "" element, which leads
                                        // to the branch without a label.
                                        string[] subTag = rule.Properties["ComplianceTagProperty"].Value.ToString().Split(',');
                                        if (subTag[0].Length > 0)
                                        {
                                            cmdPS = new PSCommand();
                                            cmdPS.AddCommand("Invoke-Command");
                                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("param($id) Get-ComplianceTag -Identity $id"));
                                            cmdPS.AddParameter("ArgumentList", new object[] { subTag[0] });
                                            if (App.Settings["EXOV2"] != "1")
                                            {
                                                cmdPS.AddParameter("Session", PSOutput[0]);
                                            }
                                            shell.Commands = cmdPS;

                                            Collection<PSObject> tag = shell.Invoke();

                                            // fill Collection
                                            SC_RetentionRule scrRul = new SC_RetentionRule();
                                            scrRul.name = tag[0].Properties["Name"].Value != null ? tag[0].Properties["Name"].Value.ToString() : "";
                                            scrRul.query = rule.Properties["ContentMatchQuery"].Value != null ? rule.Properties["ContentMatchQuery"].Value.ToString() : "";
                                            scrRul.action = tag[0].Properties["RetentionAction"].Value != null ? tag[0].Properties["RetentionAction"].Value.ToString() : "";
                                            scrRul.type = tag[0].Properties["RetentionType"].Value != null ? tag[0].Properties["RetentionType"].Value.ToString() : "";
                                            scrRul.duration = tag[0].Properties["RetentionDuration"].Value != null ? tag[0].Properties["RetentionDuration"].Value.ToString() : "";
                                            scrRul.comment = tag[0].Properties["Comment"].Value != null ? tag[0].Properties["Comment"].Value.ToString() : "";
                                            scrRul.workload = tag[0].Properties["Workload"].Value != null ? tag[0].Properties["Workload"].Value.ToString() : "";

                                            scrRus.Add(scrRul);
                                        }
                                        else
                                        {
                                            // Without a label the rule's own name, action,
                                            // duration and ExpirationDateOption fill the entry,
                                            // and the query is left empty. These properties are
                                            // read without null checks.
                                            SC_RetentionRule scrRul = new SC_RetentionRule();
                                            scrRul.name = rule.Properties["Name"].Value.ToString();
                                            scrRul.action = rule.Properties["RetentionComplianceAction"].Value.ToString();
                                            scrRul.duration = rule.Properties["RetentionDuration"].Value.ToString();
                                            scrRul.type = rule.Properties["ExpirationDateOption"].Value.ToString();
                                            scrRul.query = "";
                                            scrRus.Add(scrRul);
                                        }
                                    }
                                }

                                scRP.Add(scrPol);
                            }
                            // The object type stored for retention policies is "SC_RetPol", which
                            // is shorter than the collection's class name.
                            objektType = "SC_RetPol";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scRP);
                            
                        }
                        if (service.subKey == 56)
                        {
                            // Communication-Compliance
                            App.debugKey = "120-56";
                            SC_CCPolicies scCCPolicies = new SC_CCPolicies();

                            App.runningInfo.Component = "SecComp: Comm-Compliance";
                            App.runningInfo.Elapsed += 1;
                            
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            // This section and subKeys 57, 95, 96 and 97 pass no Session
                            // parameter. They always run in the local runspace, whatever EXOV2 is
                            // set to.
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewPolicyV2"));
                            shell.Commands = cmdPS;
                                                     
                            Collection<PSObject> ccResult = shell.Invoke();
                            foreach (PSObject ccPolicy in ccResult )
                            {
                                //fill collection
                                SC_CCPolicy  scccPolicy = new SC_CCPolicy();
                                scccPolicy.name = ccPolicy.Properties["Name"].Value != null ? ccPolicy.Properties["Name"].Value.ToString() : "";
                                scccPolicy.enabled = ccPolicy.Properties["Enabled"].Value != null ? ccPolicy.Properties["Enabled"].Value.ToString() : "";
                                scccPolicy.workload = ccPolicy.Properties["Workload"].Value != null ? ccPolicy.Properties["Workload"].Value.ToString() : "";
                                // The lookups policyStatus, createdBy and type are written in
                                // lower case. PSObject property lookup ignores case, so they still
                                // match the returned properties.
                                scccPolicy.policyStatus = ccPolicy.Properties["policyStatus"].Value != null ? ccPolicy.Properties["policyStatus"].Value.ToString() : "";
                                scccPolicy.comment = ccPolicy.Properties["Comment"].Value != null ? ccPolicy.Properties["Comment"].Value.ToString() : "";
                                scccPolicy.createdBy = ccPolicy.Properties["createdBy"].Value != null ? ccPolicy.Properties["createdBy"].Value.ToString() : "";
                                scccPolicy.type = ccPolicy.Properties["type"].Value != null ? ccPolicy.Properties["type"].Value.ToString() : "";
                                scccPolicy.guid = ccPolicy.Properties["Guid"].Value != null ? ccPolicy.Properties["Guid"].Value.ToString() : "";

                                // rules
                                scccPolicy.rules = new SC_CCRules();

                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Communication compliance rules are fetched by the policy's Guid
                                // inside a quoted literal. An empty Guid becomes ''.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewRule -Policy '" + escapePS(scccPolicy.guid) + "'"));

                                shell.Commands = cmdPS;

                                foreach (var ccRules in shell.Invoke())
                                {
                                    //fill collection
                                    SC_CCRule scccRule = new SC_CCRule();

                                    scccRule.name = ccRules.Properties["Name"].Value != null ? ccRules.Properties["Name"].Value.ToString() : "";
                                    scccRule.condition = ccRules.Properties["Condition"].Value != null ? ccRules.Properties["Condition"].Value.ToString() : "";
                                    scccRule.samplingRate = ccRules.Properties["SamplingRate"].Value != null ? ccRules.Properties["SamplingRate"].Value.ToString() : "";
                                    scccRule.contentSources = ccRules.Properties["ContentSources"].Value != null ? ccRules.Properties["ContentSources"].Value.ToString() : "";
                                    scccRule.contentMatchesDataModel = ccRules.Properties["ContentMatchesDataModel"].Value != null ? ccRules.Properties["ContentMatchesDataModel"].Value.ToString() : "";
                                    scccRule.ocr = ccRules.Properties["Ocr"].Value != null ? ccRules.Properties["Ocr"].Value.ToString() : "";
                                    scccRule.mode = ccRules.Properties["Mode"].Value != null ? ccRules.Properties["Mode"].Value.ToString() : "";
                                    scccRule.disabled = ccRules.Properties["Disabled"].Value != null ? ccRules.Properties["Disabled"].Value.ToString() : "";

                                    scccPolicy.rules.Add(scccRule);
                                }

                                scCCPolicies.Add(scccPolicy);
                            }

                            // With no policies at all, one placeholder policy holding one
                            // placeholder rule is stored. Both are named with the localized
                            // no-rule text, so the output is never an empty list.
                            if (ccResult.Count() == 0)
                            {
                                SC_CCPolicy scccPolicy = new SC_CCPolicy();
                                SC_CCRule scccRule = new SC_CCRule();

                                scccRule.name = Properties.Language.str_NoCCRule;
                                scccRule.condition = "";
                                scccRule.samplingRate = "";
                                scccRule.contentSources = "";
                                scccRule.contentMatchesDataModel = "";
                                scccRule.ocr = "";
                                scccRule.mode = "";
                                scccRule.disabled = "";

                                scccPolicy.name = Properties.Language.str_NoCCRule;

                                scccPolicy.rules = new SC_CCRules();
                                scccPolicy.rules.Add(scccRule);

                                scCCPolicies.Add(scccPolicy);
                            }

                            objektType = "SC_CCPolicies";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scCCPolicies);
                        }
                        if (service.subKey == 57)
                        {
                            // Insider Risk Management 
                            App.debugKey = "120-57";
                            SC_IRMPolicies scirmPolicies = new SC_IRMPolicies();

                            App.runningInfo.Component = "SecComp: Insider Risk Management";
                            App.runningInfo.Elapsed += 1;

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-InsiderRiskPolicy |Select-Object Name,Type,InsiderRiskScenario,Workload,CreatedBy,ModificationTimeUtc,Enabled,Comment,ExchangeObjectId"));
                            shell.Commands = cmdPS;

                            // Errors are cleared so that only this call's errors decide between
                            // the real policies and the placeholder.
                            shell.Streams.Error.Clear();
                            Collection<PSObject> irmResult = shell.Invoke();

                            if (shell.Streams.Error.Count() == 0)
                            {
                                foreach (PSObject irmPolicy in irmResult)
                                {
                                    //fill collection
                                    SC_IRMPolicy scirmpolicy = new SC_IRMPolicy();
                                    scirmpolicy.name = irmPolicy.Properties["Name"].Value != null ? irmPolicy.Properties["Name"].Value.ToString() : "";
                                    scirmpolicy.scenario = irmPolicy.Properties["InsiderRiskScenario"].Value != null ? irmPolicy.Properties["InsiderRiskScenario"].Value.ToString() : "";
                                    scirmpolicy.workload = irmPolicy.Properties["Workload"].Value != null ? irmPolicy.Properties["Workload"].Value.ToString() : "";
                                    scirmpolicy.type = irmPolicy.Properties["Type"].Value != null ? irmPolicy.Properties["Type"].Value.ToString() : "";
                                    scirmpolicy.comment = irmPolicy.Properties["Comment"].Value != null ? irmPolicy.Properties["Comment"].Value.ToString() : "";
                                    scirmpolicy.createdBy = irmPolicy.Properties["createdBy"].Value != null ? irmPolicy.Properties["createdBy"].Value.ToString() : "";
                                    scirmpolicy.modification = irmPolicy.Properties["ModificationTimeUtc"].Value != null ? irmPolicy.Properties["ModificationTimeUtc"].Value.ToString() : "";
                                    scirmpolicy.Id = irmPolicy.Properties["ExchangeObjectId"].Value != null ? irmPolicy.Properties["ExchangeObjectId"].Value.ToString() : "";
                                    // Only the text "False" counts as disabled. Any other value
                                    // gives true.
                                    scirmpolicy.enabled = ((irmPolicy.Properties["Enabled"].Value).ToString() == "False") ? false : true;

                                    scirmPolicies.Add(scirmpolicy);
                                }
                            }
                            else
                            {
                                // On any error a single placeholder policy is stored. Its name is
                                // the localized IRM text, "--" fills every text field, and enabled
                                // is false.
                                SC_IRMPolicy scirmpolicy = new SC_IRMPolicy();
                                scirmpolicy.name = Properties.Language.str_IRM;
                                scirmpolicy.scenario = "--";
                                scirmpolicy.workload = "--";
                                scirmpolicy.type = "--";
                                scirmpolicy.comment = "--";
                                scirmpolicy.createdBy = "--";
                                scirmpolicy.modification = "--";
                                scirmpolicy.enabled = false;

                                scirmPolicies.Add(scirmpolicy);
                            }

                            objektType = "SC_IRMPolicies";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scirmPolicies);
                        }
                        if (service.subKey == 60)
                        {
                            // Compliance Searches
                            App.debugKey = "120-60";
                            SC_Searches scRSs = new SC_Searches();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceSearch"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;
                            
                            App.runningInfo.Component = "SecComp: Search";
                            App.runningInfo.Elapsed += 1;
                            // Errors are cleared first, so the check below sees only this search
                            // listing.
                            shell.Streams.Error.Clear();
                            Collection<PSObject> searches = shell.Invoke();
                            if (shell.Streams.Error.Count() > 0)
                            {
                                // The placeholder is added only when the first error's message
                                // says the cmdlet is unknown, which is how a missing role shows
                                // up. Any other error leaves the collection empty.
                                if (shell.Streams.Error.FirstOrDefault().Exception.Message.Contains("The term 'Get-ComplianceSearch' is not recognized as the name of a cmdlet, function, script file"))
                                {
                                    SC_Search scrRS = new SC_Search();
                                    scrRS.name = "-- Fehlende Berechtigung für Inhaltssuchen --";
                                    scrRS.description = "Sie haben scheinbar keine Berechtigung, auf die Inhaltssuche zuzugreifen. Sie müssten Mitglied der Rollengruppe 'Discovery Management' sein. ";
                                    scRSs.Add(scrRS);
                                }
                            }
                            else
                            {

                                foreach (PSObject psObject in searches)
                                {
                                    // Each search is queried a second time by its escaped name,
                                    // with Select-Object limiting the result to the fifteen stored
                                    // properties.
                                    cmdPS.Clear();
                                    cmdPS.AddCommand("Invoke-Command");
                                    // The name is read without a null check and placed in a quoted
                                    // literal after escapePS has doubled its single quotes.
                                    string cmdCompliance = "Get-ComplianceSearch -Identity '" + escapePS(psObject.Properties["Name"].Value.ToString()) 
                                            + "' | Select-Object name, Description, Status, ContentMatchQuery, LastModifiedTime, CreatedBy, RunBy, ExchangeLocation, PublicFolderLocation, SharePointLocation, OneDriveLocation,"
                                            + "ExchangeLocationExclusion, PublicFolderLocationExclusion, SharePointLocationExclusion, OneDriveLocationExclusion  ";
                                    cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create(cmdCompliance));
                                    if (App.Settings["EXOV2"] != "1")
                                    {
                                        cmdPS.AddParameter("Session", PSOutput[0]);
                                    }
                                    shell.Commands = cmdPS;

                                    foreach (PSObject psObject1 in shell.Invoke())
                                    {
                                        // fill Collection
                                        SC_Search scrRS = new SC_Search();
                                        scrRS.name = psObject1.Properties["Name"].Value != null ? psObject1.Properties["Name"].Value.ToString() : "";
                                        scrRS.description = psObject1.Properties["Description"].Value != null ? psObject1.Properties["Description"].Value.ToString() : "";
                                        scrRS.status = psObject1.Properties["Status"].Value != null ? psObject1.Properties["Status"].Value.ToString() : "";
                                        scrRS.query = psObject1.Properties["ContentMatchQuery"].Value != null ? psObject1.Properties["ContentMatchQuery"].Value.ToString() : "";
                                        scrRS.lastModified = psObject1.Properties["LastModifiedTime"].Value != null ? psObject1.Properties["LastModifiedTime"].Value.ToString() : "";
                                        scrRS.createdBy = psObject1.Properties["CreatedBy"].Value != null ? psObject1.Properties["CreatedBy"].Value.ToString() : "";
                                        scrRS.runBy = psObject1.Properties["RunBy"].Value != null ? psObject1.Properties["RunBy"].Value.ToString() : "";
                                        scrRS.exchange = psObject1.Properties["ExchangeLocation"].Value != null ? psObject1.Properties["ExchangeLocation"].Value.ToString() : "";
                                        scrRS.publicFolder = psObject1.Properties["PublicFolderLocation"].Value != null ? psObject1.Properties["PublicFolderLocation"].Value.ToString() : "";
                                        scrRS.sharePoint = psObject1.Properties["SharePointLocation"].Value != null ? psObject1.Properties["SharePointLocation"].Value.ToString() : "";
                                        scrRS.oneDrive = psObject1.Properties["OneDriveLocation"].Value != null ? psObject1.Properties["OneDriveLocation"].Value.ToString() : "";
                                        scrRS.exExclusion = psObject1.Properties["ExchangeLocationExclusion"].Value != null ? psObject1.Properties["ExchangeLocationExclusion"].Value.ToString() : "";
                                        scrRS.pfExclusion = psObject1.Properties["PublicFolderLocationExclusion"].Value != null ? psObject1.Properties["PublicFolderLocationExclusion"].Value.ToString() : "";
                                        scrRS.spExclusion = psObject1.Properties["SharePointLocationExclusion"].Value != null ? psObject1.Properties["SharePointLocationExclusion"].Value.ToString() : "";
                                        scrRS.odExclusion = psObject1.Properties["OneDriveLocationExclusion"].Value != null ? psObject1.Properties["OneDriveLocationExclusion"].Value.ToString() : "";

                                        scRSs.Add(scrRS);
                                    }
                                }
                            }
                            objektType = "SC_Searches";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scRSs);
                        }
                        if (service.subKey == 70)
                        {
                            // eDiscoveries
                            App.debugKey = "120-70";
                            SC_eDiscoveries scEDs = new SC_eDiscoveries();
                            // The case admins live on the collection itself (scEDs.admins), not on
                            // each case. That admin list is attached before it is filled.
                            SC_eDiscoveryAdmins scEDAs = new SC_eDiscoveryAdmins();
                            scEDs.admins = scEDAs;

                            //eDiscovery-Admins
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-eDiscoveryCaseAdmin |Select-Object Displayname, Firstname, Lastname, PrimarySmtpAddress"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: eDiscovery";
                            App.runningInfo.Elapsed += 1;
                            shell.Streams.Error.Clear();
                            Collection<PSObject> caseAdmins = shell.Invoke();

                            // An unknown Get-eDiscoveryCaseAdmin means the account lacks the role.
                            // Then a single placeholder case marked "basic" is stored, and no
                            // cases are read at all.
                            if (shell.Streams.Error.Count() > 0)
                            {
                                if (shell.Streams.Error.FirstOrDefault().Exception.Message.Contains("The term 'Get-eDiscoveryCaseAdmin' is not recognized as the name of a cmdlet, function, script file"))
                                {
                                    SC_eDiscovery scED = new SC_eDiscovery();
                                    scED.name = "-- Fehlende Berechtigung --";
                                    scED.description = "Sie haben scheinbar keine Berechtigung um eDiscoveries auszuführen. Sie müssten Mitglied der Rollengruppe 'Discovery Management' sein. ";
                                    scED.advanced = "basic";
                                    scEDs.Add(scED);
                                }
                            }
                            else
                            {
                                foreach (PSObject psObject in caseAdmins)
                                {
                                    // fill Collection
                                    AAD_User scEDu = new AAD_User();
                                    // Admin and member fields are read with ToString and no null
                                    // check. Each returned user must carry DisplayName, Firstname,
                                    // Lastname and PrimarySmtpAddress.
                                    scEDu.displayName = psObject.Properties["DisplayName"].Value.ToString();
                                    scEDu.givenName = psObject.Properties["Firstname"].Value.ToString();
                                    scEDu.surname = psObject.Properties["Lastname"].Value.ToString();
                                    scEDu.email = psObject.Properties["PrimarySmtpAddress"].Value.ToString();

                                    scEDAs.Add(scEDu);
                                }

                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Only cases of type eDiscovery are listed here. subKey 80 runs
                                // the same steps for AdvancedeDiscovery cases, and subKey 90 for
                                // DSR cases.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCase -CaseType eDiscovery"));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;

                                foreach (PSObject psObject in shell.Invoke())
                                {
                                    // fill Collection
                                    SC_eDiscovery scED = new SC_eDiscovery();
                                    scED.members = new SC_eDiscoveryMembers();
                                    scED.name = psObject.Properties["Name"].Value.ToString();
                                    scED.status = psObject.Properties["Status"].Value.ToString();
                                    scED.created = psObject.Properties["CreatedDateTime"].Value.ToString();
                                    scED.advanced = "basic";
                                    // Description and LastModifiedBy go through Convert.ToString,
                                    // which turns a null value into "" instead of throwing.
                                    scED.description = Convert.ToString(psObject.Properties["Description"].Value);
                                    scED.lastModified = Convert.ToString(psObject.Properties["LastModifiedBy"].Value);

                                    cmdPS = new PSCommand();
                                    cmdPS.AddCommand("Invoke-Command");
                                    // Members are looked up per case by its escaped name, and each
                                    // one becomes an AAD_User under that case.
                                    cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCaseMember -Case '" + escapePS(scED.name) + "'"));
                                    if (App.Settings["EXOV2"] != "1")
                                    {
                                        cmdPS.AddParameter("Session", PSOutput[0]);
                                    }
                                    shell.Commands = cmdPS;

                                    foreach (PSObject psObject1 in shell.Invoke())
                                    {
                                        // fill Collection
                                        AAD_User scEDu = new AAD_User();
                                        scEDu.displayName = psObject1.Properties["DisplayName"].Value.ToString();
                                        scEDu.givenName = psObject1.Properties["Firstname"].Value.ToString();
                                        scEDu.surname = psObject1.Properties["Lastname"].Value.ToString();
                                        scEDu.email = psObject1.Properties["PrimarySmtpAddress"].Value.ToString();

                                        scED.members.Add(scEDu);
                                    }

                                    scEDs.Add(scED);
                                }
                            }
                            objektType = "SC_eDiscoveries";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scEDs);
                        }
                        if (service.subKey == 80)
                        {
                            // advanced eDiscoveries
                            App.debugKey = "120-80";
                            // Mirrors subKey 70 except for three things: it lists
                            // AdvancedeDiscovery cases, marks every entry "advanced", and replaces
                            // the shell before each member query.
                            SC_eDiscoveries scEDs = new SC_eDiscoveries();
                            SC_eDiscoveryAdmins scEDAs = new SC_eDiscoveryAdmins();
                            scEDs.admins = scEDAs;

                            //eDiscovery-Admins
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-eDiscoveryCaseAdmin |Select-Object Displayname, Firstname, Lastname, PrimarySmtpAddress"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: Advanced eDiscovery";
                            App.runningInfo.Elapsed += 1;
                            shell.Streams.Error.Clear();
                            Collection<PSObject> caseAdmins = shell.Invoke();

                            if (shell.Streams.Error.Count() > 0)
                            {
                                if (shell.Streams.Error.FirstOrDefault().Exception.Message.Contains("The term 'Get-eDiscoveryCaseAdmin' is not recognized as the name of a cmdlet, function, script file"))
                                {
                                    SC_eDiscovery scED = new SC_eDiscovery();
                                    scED.name = "-- Fehlende Berechtigung --";
                                    scED.description = "Sie haben scheinbar keine Berechtigung um eDiscoveries zu lesen. Sie müssten Mitglied der Rollengruppe 'Discovery Management' sein. ";
                                    scED.advanced = "advanced";
                                    scEDs.Add(scED);
                                }
                            }
                            else
                            {
                                foreach (PSObject psObject in caseAdmins)
                                {
                                    // fill Collection
                                    AAD_User scEDu = new AAD_User();
                                    scEDu.displayName = psObject.Properties["DisplayName"].Value.ToString();
                                    scEDu.givenName = psObject.Properties["Firstname"].Value.ToString();
                                    scEDu.surname = psObject.Properties["Lastname"].Value.ToString();
                                    scEDu.email = psObject.Properties["PrimarySmtpAddress"].Value.ToString();

                                    scEDAs.Add(scEDu);
                                }

                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCase -CaseType AdvancedeDiscovery"));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;

                                foreach (PSObject psObject in shell.Invoke())
                                {
                                    // fill Collection
                                    SC_eDiscovery scED = new SC_eDiscovery();
                                    scED.members = new SC_eDiscoveryMembers();
                                    scED.name = psObject.Properties["Name"].Value.ToString();
                                    scED.status = psObject.Properties["Status"].Value.ToString();
                                    scED.created = psObject.Properties["CreatedDateTime"].Value.ToString();
                                    scED.advanced = "advanced";
                                    scED.description = Convert.ToString(psObject.Properties["Description"].Value);
                                    scED.lastModified = Convert.ToString(psObject.Properties["LastModifiedBy"].Value);

                                    // From here on a new PowerShell instance is used, bound below
                                    // to the same runspace. Because of that binding the remote
                                    // connection and session variables stay available. The 'shell'
                                    // variable keeps this new instance for the remaining subKeys
                                    // and for the cleanup in finally. The replaced instance does
                                    // not own the runspace, so disposing it leaves that open.
                                    shell.Dispose();
                                    shell = PowerShell.Create();
                                    
                                    cmdPS = new PSCommand();
                                    cmdPS.AddCommand("Invoke-Command");
                                    cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCaseMember -Case '" + escapePS(scED.name) + "'"));
                                    if (App.Settings["EXOV2"] != "1")
                                    {
                                        cmdPS.AddParameter("Session", PSOutput[0]);
                                    }
                                    shell.Commands = cmdPS;
                                    shell.Runspace = runspace;

                                    foreach (PSObject psObject1 in shell.Invoke())
                                    {
                                        // fill Collection
                                        AAD_User scEDu = new AAD_User();
                                        scEDu.displayName = psObject1.Properties["DisplayName"].Value.ToString();
                                        scEDu.givenName = psObject1.Properties["Firstname"].Value.ToString();
                                        scEDu.surname = psObject1.Properties["Lastname"].Value.ToString();
                                        scEDu.email = psObject1.Properties["PrimarySmtpAddress"].Value.ToString();
                                        scED.members.Add(scEDu);
                                    }
                                    scEDs.Add(scED);
                                }
                            }
                            objektType = "SC_eDiscoveriesAdvanced";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scEDs);
                        }

                        if (service.subKey == 90)
                        {
                            // DSRs
                            App.debugKey = "120-90";
                            SC_DSRs scDSRs = new SC_DSRs();

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCase -CaseType DSR"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;
                            
                            App.runningInfo.Component = "SecComp: DSRs";
                            shell.Streams.Error.Clear();
                            App.runningInfo.Elapsed += 1;
                            Collection<PSObject> dsrCases = shell.Invoke();

                            // An empty case list is treated like an error. Both store the single
                            // German placeholder entry that points to the missing role.
                            if (shell.Streams.Error.Count() > 0 || dsrCases.Count == 0)
                            {
                                SC_DSR scEDu = new SC_DSR();
                                scEDu.name = "-- Fehlende Berechtigung --";
                                scEDu.description = "Sie haben scheinbar keine Berechtigung um auf Data Subject Requests zuzugreifen. Sie müssten Mitglied der Rollengruppe 'Discovery Management' sein. ";

                                scDSRs.Add(scEDu);
                            }
                            else
                            {
                                foreach (PSObject psObject in dsrCases)
                                {
                                    SC_DSR scDSR = new SC_DSR();
                                    scDSR.members = new SC_DSRmembers();
                                    scDSR.name = psObject.Properties["Name"].Value.ToString();
                                    scDSR.status = psObject.Properties["Status"].Value.ToString();
                                    scDSR.created = psObject.Properties["CreatedDateTime"].Value.ToString();
                                    scDSR.description = Convert.ToString(psObject.Properties["Description"].Value);
                                    scDSR.lastModified = Convert.ToString(psObject.Properties["LastModifiedBy"].Value);
                                    // ClosingStatus and ClosedBy are read only for DSR cases. Like
                                    // the description, they become "" when null.
                                    scDSR.closingStatus = Convert.ToString(psObject.Properties["ClosingStatus"].Value);
                                    scDSR.closedBy = Convert.ToString(psObject.Properties["ClosedBy"].Value);

                                    cmdPS = new PSCommand();
                                    cmdPS.AddCommand("Invoke-Command");
                                    cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceCaseMember -Case '" + escapePS(scDSR.name) + "'"));
                                    if (App.Settings["EXOV2"] != "1")
                                    {
                                        cmdPS.AddParameter("Session", PSOutput[0]);
                                    }
                                    shell.Commands = cmdPS;

                                    foreach (PSObject psObject1 in shell.Invoke())
                                    {
                                        // fill Collection
                                        AAD_User scEDu = new AAD_User();
                                        scEDu.displayName = psObject1.Properties["DisplayName"].Value.ToString();
                                        scEDu.givenName = psObject1.Properties["Firstname"].Value.ToString();
                                        scEDu.surname = psObject1.Properties["Lastname"].Value.ToString();
                                        scEDu.email = psObject1.Properties["PrimarySmtpAddress"].Value.ToString();
                                        scDSR.members.Add(scEDu);
                                    }
                                    scDSRs.Add(scDSR);
                                }
                            }
                            objektType = "SC_DSRs";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scDSRs);
                        }
                        if (service.subKey == 95)
                        {
                            // Compliance Boundaries
                            App.debugKey = "120-95";
                            SC_ComplianceBoundaries scCB = new SC_ComplianceBoundaries();

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-ComplianceSecurityFilter"));
                            shell.Commands = cmdPS;
                            
                            App.runningInfo.Component = "SecComp: Compliance Boundaries";
                            App.runningInfo.Elapsed += 1;
                            Collection<PSObject> compBoundaries = shell.Invoke();

                            // Errors here are only logged with the section's debugKey. Whatever
                            // objects were returned are still processed below.
                            if (shell.HadErrors)
                            {
                                string log = "";
                                foreach (ErrorRecord s in shell.Streams.Error)
                                {
                                    log = log + s.ToString() + Environment.NewLine;
                                }
                                using (StreamWriter sw = new StreamWriter(logPath, true))
                                {
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.WriteLine(DateTime.Now.ToString() +": (Compliance) "+ App.debugKey +" "+ log + Environment.NewLine);
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.Close();
                                }
                            }

                            // With no filters, one entry named "None found" is stored, so the
                            // section is never serialized as an empty list.
                            if (compBoundaries.Count > 0)
                            {
                                foreach (PSObject psObject1 in compBoundaries)
                                {
                                    SC_ComplianceBoundary scCBound = new SC_ComplianceBoundary();
                                    // A field that a filter leaves empty is stored as "".
                                    scCBound.name = Convert.ToString(psObject1.Properties["FilterName"].Value);
                                    scCBound.description = Convert.ToString(psObject1.Properties["Description"].Value);
                                    scCBound.action = Convert.ToString(psObject1.Properties["Action"].Value);
                                    scCBound.userlist = Convert.ToString(psObject1.Properties["Users"].Value);
                                    scCBound.filters = Convert.ToString(psObject1.Properties["Filters"].Value);
                                    scCBound.regiom = Convert.ToString(psObject1.Properties["Region"].Value);
                                    scCB.Add(scCBound);
                                }
                            }
                            else
                            {
                                SC_ComplianceBoundary scCBound = new SC_ComplianceBoundary();

                                scCBound.name = "None found";
                                scCBound.description = "No filters configured";
                                scCB.Add(scCBound);
                            }
                            

                            objektType = "SC_CompBoundaries";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scCB);
                        }
                        if (service.subKey == 96)
                        {
                            // Information Barriers
                            App.debugKey = "120-96";
                            // SC_InfoBarrier holds both lists, but this subKey fills and stores
                            // only the policies. subKey 97 reads the segments in its own call.
                            SC_InfoBarrier scIB = new SC_InfoBarrier();
                            scIB.policies = new SC_IBPolicies();
                            scIB.segments = new SC_IBSegments();

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("get-InformationBarrierPolicy"));
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: Information Barriers";
                            App.runningInfo.Elapsed += 1;
                            Collection<PSObject> infoBarriers = shell.Invoke();

                            if (shell.HadErrors)
                            {
                                string log = "";
                                foreach (ErrorRecord s in shell.Streams.Error)
                                {
                                    log = log + s.ToString() + Environment.NewLine;
                                }
                                using (StreamWriter sw = new StreamWriter(logPath, true))
                                {
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.WriteLine(DateTime.Now.ToString() +": (Compliance) "+ App.debugKey +" "+ log + Environment.NewLine);
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.Close();
                                }
                            }

                            // With no barrier policies, a single "None found" entry is stored in
                            // place of a list.
                            if (infoBarriers.Count > 0)
                            {
                                foreach (PSObject psObject1 in infoBarriers)
                                {
                                    SC_IBPolicy scIBPolicy = new SC_IBPolicy();
                                    scIBPolicy.Name = psObject1.Properties["Name"].Value != null ? psObject1.Properties["Name"].Value.ToString() : "";
                                    scIBPolicy.Comment = psObject1.Properties["Comment"].Value != null ? psObject1.Properties["Comment"].Value.ToString() : "";
                                    scIBPolicy.AssignedSegment = psObject1.Properties["AssignedSegment"].Value != null ? psObject1.Properties["AssignedSegment"].Value.ToString() : "";
                                    scIBPolicy.SegmentsAllowed = psObject1.Properties["SegmentsAllowed"].Value != null ? psObject1.Properties["SegmentsAllowed"].Value.ToString() : "";
                                    scIBPolicy.SegmentsBlocked = psObject1.Properties["SegmentsBlocked"].Value != null ? psObject1.Properties["SegmentsBlocked"].Value.ToString() : "";
                                    scIBPolicy.SegmentAllowedFilter = psObject1.Properties["SegmentAllowedFilter"].Value != null ? psObject1.Properties["SegmentAllowedFilter"].Value.ToString() : "";
                                    scIBPolicy.BlockVisibility = psObject1.Properties["BlockVisibility"].Value != null ? psObject1.Properties["BlockVisibility"].Value.ToString() : "";
                                    scIBPolicy.BlockCommunication = psObject1.Properties["BlockCommunication"].Value != null ? psObject1.Properties["BlockCommunication"].Value.ToString() : "";
                                    scIBPolicy.State = psObject1.Properties["State"].Value != null ? psObject1.Properties["State"].Value.ToString() : "";
                                    scIBPolicy.UserAdministrativeUnitMembershipMap = psObject1.Properties["UserAdministrativeUnitMembershipMap"].Value != null ? psObject1.Properties["UserAdministrativeUnitMembershipMap"].Value.ToString() : "";
                                    scIBPolicy.PolicyRulesMetaData = psObject1.Properties["PolicyRulesMetaData"].Value != null ? psObject1.Properties["PolicyRulesMetaData"].Value.ToString() : "";
                                    scIBPolicy.WhenChanged = psObject1.Properties["WhenChanged"].Value != null ? psObject1.Properties["WhenChanged"].Value.ToString() : "";

                                    scIB.policies.Add(scIBPolicy);
                                }
                            }
                            else
                            {
                                SC_IBPolicy scIBPolicy = new SC_IBPolicy();

                                scIBPolicy.Name = "None found";
                                scIBPolicy.Comment = "No Barriers configured";
                                scIB.policies.Add(scIBPolicy);
                            }


                            objektType = "SC_IBPolicies";
                            // Only the policy list is serialized, not the SC_InfoBarrier wrapper,
                            // so the stored JSON is an array.
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scIB.policies);
                        }
                        if (service.subKey == 97)
                        {
                            App.debugKey = "120-97";
                            // Information Barriers

                            SC_InfoBarrier scIB = new SC_InfoBarrier();
                            scIB.policies = new SC_IBPolicies();
                            scIB.segments = new SC_IBSegments();

                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("get-OrganizationSegment"));
                            shell.Commands = cmdPS;
                            Collection<PSObject> infoSegments = shell.Invoke();

                            if (shell.HadErrors)
                            {
                                string log = "";
                                foreach (ErrorRecord s in shell.Streams.Error)
                                {
                                    log = log + s.ToString() + Environment.NewLine;
                                }
                                using (StreamWriter sw = new StreamWriter(logPath, true))
                                {
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.WriteLine(DateTime.Now.ToString() +": (Compliance) "+ App.debugKey +" "+ log + Environment.NewLine);
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.Close();
                                }
                            }

                            // With no segments, a single "None found" entry is stored.
                            if (infoSegments.Count > 0)
                            {

                                foreach (PSObject psObject1 in infoSegments)
                                {
                                    SC_IBSegment scIBSegment = new SC_IBSegment();
                                    scIBSegment.Name = psObject1.Properties["Name"].Value != null ? psObject1.Properties["Name"].Value.ToString() : "";
                                    scIBSegment.Comment = psObject1.Properties["Comment"].Value != null ? psObject1.Properties["Comment"].Value.ToString() : "";
                                    scIBSegment.UserGroupFilter = psObject1.Properties["UserGroupFilter"].Value != null ? psObject1.Properties["UserGroupFilter"].Value.ToString() : "";
                                    scIBSegment.Type = psObject1.Properties["Type"].Value != null ? psObject1.Properties["Type"].Value.ToString() : "";
                                    scIBSegment.UserAdministrativeUnitMembershipMap = psObject1.Properties["UserAdministrativeUnitMembershipMap"].Value != null ? psObject1.Properties["UserAdministrativeUnitMembershipMap"].Value.ToString() : "";
                                    scIBSegment.PolicyRulesMetaData = psObject1.Properties["PolicyRulesMetaData"].Value != null ? psObject1.Properties["PolicyRulesMetaData"].Value.ToString() : "";
                                    scIBSegment.WhenChanged = psObject1.Properties["WhenChanged"].Value != null ? psObject1.Properties["WhenChanged"].Value.ToString() : "";

                                    scIB.segments.Add(scIBSegment);
                                }
                            }
                            else
                            {
                                SC_IBSegment scIBSegment = new SC_IBSegment();

                                scIBSegment.Name = "None found";
                                scIBSegment.Comment = "No Segments configured";
                                scIB.segments.Add(scIBSegment);
                            }


                            objektType = "SC_IBSegments";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scIB.segments);
                        }


                        if (service.subKey == 100)
                        {
                            // Clears leftover commands before the certificate reconnect. AddScript
                            // would otherwise add to the command list of the previous section.
                            shell.Commands.Clear();
                            App.debugKey = "120-100";
                            if (App.useCertificate)
                            {
                                // In certificate mode the role groups are read after also
                                // connecting to Exchange Online with the same certificate. The
                                // password comes from the $CertPassword variable set during
                                // sign-in.
                                shell.AddScript("Connect-ExchangeOnline -CertificateFilePath \"" + App.certPath + "\" -CertificatePassword (ConvertTo-SecureString $CertPassword -AsPlainText -Force) -AppID " + App.Settings["ClientId"] + " -Organization \"" + App.certDomain + "\"");
                                shell.Invoke();
                            }
                            // Rollen
                            SC_Roles scRs = new SC_Roles();
                            cmdPS = new PSCommand();
                            cmdPS.AddCommand("Invoke-Command");
                            cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("Get-RoleGroup"));
                            if (App.Settings["EXOV2"] != "1")
                            {
                                cmdPS.AddParameter("Session", PSOutput[0]);
                            }
                            shell.Commands = cmdPS;

                            App.runningInfo.Component = "SecComp: Roles";
                            App.runningInfo.Elapsed += 1;
                            // Errors are logged with a role-specific note. Whatever groups were
                            // returned are still processed.
                            Collection<PSObject> roleGroups = shell.Invoke();

                            if (shell.HadErrors)
                            {
                                string log = "";
                                foreach (ErrorRecord s in shell.Streams.Error)
                                {
                                    log = log + s.ToString() + Environment.NewLine;
                                }
                                using (StreamWriter sw = new StreamWriter(logPath, true))
                                {
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.WriteLine(DateTime.Now.ToString() +": (Compliance) "+ App.debugKey +" Error reading Compliance Roles: " + log + Environment.NewLine);
                                    sw.WriteLine("-------------------------------------------------------");
                                    sw.Close();
                                }
                            }

                            foreach (PSObject psObject in roleGroups)
                            {
                                // fill Collection
                                SC_Role scR = new SC_Role();
                                scR.members = new SC_Rolemembers();

                                // The stored name is the group's DisplayName. In certificate mode
                                // it is overwritten with the id value, which is also the identity
                                // used for the member query below.
                                scR.name = psObject.Properties["DisplayName"].Value.ToString();
                                if (App.useCertificate)
                                {
                                    scR.name = psObject.Properties["id"].Value.ToString();
                                }
                                scR.description = Convert.ToString(psObject.Properties["Description"].Value);
                                if (psObject.Properties["Roles"].Value != null) {
                                    // Split values   .....Management_WRK464QIG6BJ22217E,.....Management_FSOJG25KI3T9HQUIOTVA,.....Management_F5JIAQ0HSQ2N8RBJRP84,
                                    string roleText = psObject.Properties["Roles"].Value.ToString();
                                    
                                    if (App.useCertificate == true)
                                    {
                                        // In certificate mode the Roles text is appended unparsed.
                                        // scR.roles starts out null here, and string concatenation
                                        // treats null as "".
                                        scR.roles = scR.roles + roleText;
                                    }
                                    else
                                    {
                                        // Parses the Roles text without certificate mode. Each
                                        // role name is the text after "onmicrosoft.com/" up to the
                                        // character before the next "FFO". At least one character
                                        // must lie between the two, or Substring throws.
                                        int start = 0;
                                        int ende = 0;
                                        while (start < roleText.Length)
                                        {
                                            // Example: for
                                            // "a.onmicrosoft.com/RoleX_FFO1,a.onmicrosoft.com/RoleY_FFO2",
                                            // the first pass takes "RoleX" and the second takes
                                            // "RoleY". The final pass finds no marker, jumps to
                                            // the end and appends "". The result is "RoleX, RoleY,
                                            // ".
                                            int marker = roleText.IndexOf("onmicrosoft.com/", start);
                                            // A text without any marker sets start to the end on
                                            // the first pass, so such roles are stored as "".
                                            start = marker == -1 ? roleText.Length : marker + 16;
                                            ende = roleText.IndexOf("FFO", start);
                                            if (ende == -1)
                                            {
                                                scR.roles = scR.roles + roleText.Substring(start, roleText.Length - start);
                                                start = roleText.Length;
                                            }
                                            else
                                            {
                                                // ende - 1 drops the one character in front of
                                                // "FFO". start then moves to the "FFO" so the next
                                                // marker search begins after this role.
                                                scR.roles = scR.roles + roleText.Substring(start, ende - 1 - start) + ", ";
                                                start = ende;
                                            }
                                        }
                                    }
                                    

                                }
                                
                                // The ID property must be present on every role group; its value
                                // is read without a null check.
                                scR.ID = psObject.Properties["ID"].Value.ToString();

                                // Role group members
                                cmdPS = new PSCommand();
                                cmdPS.AddCommand("Invoke-Command");
                                // Members are looked up per group by the escaped name, which in
                                // certificate mode is the id.
                                cmdPS.AddParameter("ScriptBlock", ScriptBlock.Create("get-roleGroupMember  '" + escapePS(scR.name) + "'"));
                                if (App.Settings["EXOV2"] != "1")
                                {
                                    cmdPS.AddParameter("Session", PSOutput[0]);
                                }
                                shell.Commands = cmdPS;

                                Collection<PSObject> roleMembers = shell.Invoke();
                                // With adminCountOnly set, member details are dropped. Only one
                                // pseudo-user is stored, with the localized count label as
                                // displayName and the member count as givenName.
                                if (!App.adminCountOnly)
                                {
                                    foreach (PSObject psObject1 in roleMembers)
                                    {
                                        // fill Collection
                                        AAD_User scRu = new AAD_User();
                                        scRu.displayName = psObject1.Properties["DisplayName"].Value.ToString();
                                        scRu.givenName = psObject1.Properties["Firstname"].Value.ToString();
                                        scRu.surname = psObject1.Properties["Lastname"].Value.ToString();
                                        scRu.email = psObject1.Properties["PrimarySmtpAddress"].Value.ToString();

                                        scR.members.Add(scRu);
                                    }
                                } else
                                {
                                    AAD_User scRu = new AAD_User();
                                    scRu.displayName = Properties.Language.str_count;
                                    scRu.givenName = roleMembers.Count.ToString();

                                    scR.members.Add(scRu);
                                }
                                scRs.Add(scR);
                            }
                            objektType = "SC_Roles";
                            sc_value = Newtonsoft.Json.JsonConvert.SerializeObject(scRs);
                        }

                        // Every double quote and single quote in the JSON is swapped for € and §.
                        // Example: {"a":"it's"} is stored as {€a€:€it§s€}. This also applies to
                        // the empty sc_value of an unknown subKey.
                        sc_value = sc_value.Replace('\"', '€');
                        sc_value = sc_value.Replace('\'', '§');

                        // DB-Eintrag schreiben
                        string insertSQL = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID, @key, @subkey, @objectType, @json)";

                        // The row is inserted with named parameters, so the JSON text goes into
                        // the statement as a value rather than as SQL. A null reportGUID is stored
                        // as "".
                        using (var command = App.DBconn.CreateCommand())
                        {
                            command.CommandText = insertSQL;
                            command.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                            command.Parameters.AddWithValue("@key", service.key);
                            command.Parameters.AddWithValue("@subkey", service.subKey);
                            command.Parameters.AddWithValue("@objectType", objektType);
                            command.Parameters.AddWithValue("@json", sc_value);
                            // The shared connection is opened on demand and left open for the
                            // following rows and callers.
                            if (App.DBconn.State != System.Data.ConnectionState.Open)
                            {
                                App.DBconn.Open();
                            }
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in a section or in the insert ends the whole loop. Rows already
                // inserted for earlier services stay in the table, and the message is logged with
                // the current debugKey.
                var errorLog = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                // Handling der Nachricht
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() +": " +App.debugKey+" "+ errorLog + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                return false;
            }
            finally
            {
                // The finally block runs on both the normal and the exception path. It picks the
                // disconnect command from EXOV2 and then releases the runspace and the shell that
                // the variable holds at that point.
                if (App.Settings["EXOV2"] == "1")
                {
                    // AddScript adds the disconnect to the command list left by the last section.
                    // Invoke then runs the disconnect together with that list.
                    shell.AddScript("Disconnect-ExchangeOnline");
                }
                else
                {
                    shell.AddScript("Remove-PSSession $Session");
                }
                shell.Invoke();
                runspace.Close();
                shell.Dispose();
                runspace.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Doubles each single quote so a value can be placed between single quotes in a script.
        /// Example: Sales' DLP becomes Sales'' DLP, which PowerShell reads back as the original
        /// text. null becomes "".
        /// </summary>
        private string escapePS(string value)
        {
            // einfache Anführungszeichen für PowerShell-Strings verdoppeln
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// Turns the string form of a user list into readable text. Callers never pass null, since
        /// null values were already replaced by "". Text without "{", or a single character, is
        /// returned unchanged.
        /// </summary>
        private string extractMember(string rawText)
        {
            // weitere Benutzer extrathieren
            string outString = "";
            // Text counts as user objects when it is longer than one character and contains "{". A
            // parse failure throws out of getInfo's loop and ends the run through its catch.
            if ((rawText.Length > 1 && rawText.Contains("{")))
            {
                // ist ein objekt von AAD_User
                rawText = rawText.Replace("\\", "");
                // Backslashes are removed, and adjacent objects separated by "} {" get a comma.
                // With the surrounding brackets the text becomes a JSON array, for example
                // [{…},{…}].
                rawText = rawText.Replace("} {", "},{");
                rawText = "[" + rawText + "]";

                foreach (var aadUser in Newtonsoft.Json.Linq.JArray.Parse(rawText))
                {
                    // Each user becomes "DisplayName (PrimarySmtpAddress) ; ". For two users A and
                    // B with mail values mA and mB, the result is "A (mA) ; B (mB) ; " with a
                    // trailing separator.
                    outString = outString + aadUser["DisplayName"].ToString() + " (" + aadUser["PrimarySmtpAddress"] + ") ; ";
                }
            }
            else
            {
                // eigentlich schon direkt der Displayname
                outString = rawText;
            }
            // Returns the joined list, or the input unchanged when it held no user objects.
            return outString;
        }
    }
}
