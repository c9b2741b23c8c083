/*
 * Collects Exchange Online settings for a report and stores each requested section as JSON rows in
 * the local SQLite Data table. getInfo opens one PowerShell runspace and connects to Exchange
 * Online with a password, with MFA or with a certificate. When a scope restriction or a
 * certificate is in use, it also prepares Azure AD or Microsoft Graph lookups. It then walks the
 * services with key 200, runs the PowerShell queries for each subKey, serializes the results, and
 * inserts one row per service. Connection failures, section failures and PowerShell error streams
 * are appended to a log file, and the session is disconnected before the runspace is disposed.
 */
namespace Office365Checker;


using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
/// <summary>
/// Holds no fields. All configuration comes from the static App members, and all output goes to
/// App.DBconn and the log file.
/// </summary>
public class Exchange
{
    /// <summary>
    /// Builds a single-quoted PowerShell literal for values placed into script text.
    /// EscapeSingleQuotedStringContent doubles embedded quotes, so O'Brien becomes 'O''Brien'.
    /// Convert.ToString turns null into an empty string, which gives ''.
    /// </summary>
    private static string quote(object value)
    {
        return "'" + CodeGeneration.EscapeSingleQuotedStringContent(Convert.ToString(value)) + "'";
    }

    /// <summary>
    /// Returns true only when every key-200 service was processed and stored. It returns false when
    /// the connect call throws, when no Graph token is obtained, or when any section throws. Each
    /// of these paths closes the PowerShell objects before returning. Services with other keys are
    /// ignored.
    /// </summary>
    public async Task<bool> getInfo(string reportGUID, Services services)
    {
        PSCredential Credential = null;
        // The local credential is used later only by Connect-AzureAD. In certificate mode it stays
        // null.
        if (!App.useCertificate) Credential = new PSCredential(App.userName, App.password);

        // One runspace carries the whole run, so variables, imported modules and the Exchange
        // connection set up here stay visible to every later command.
        Runspace runspace = RunspaceFactory.CreateRunspace();
        runspace.Open();

        PowerShell shell = PowerShell.Create();
        shell.Runspace = runspace;

        PSCommand command = new PSCommand();
        // Invoke does not clear shell.Commands, so this script stays queued. It runs again with
        // the next Invoke together with anything added after it, unless the commands are cleared.
        shell.AddScript("Set-ExecutionPolicy -ExecutionPolicy RemoteSigned -Scope Process");
        shell.Invoke();

        // $Credential is only defined for non-MFA logins. The MFA scripts below never reference
        // it.
        if (App.Settings["useMFA"] == "0") shell.Runspace.SessionStateProxy.SetVariable("Credential", new PSCredential(App.userName, App.password));
        // $Session is predefined as an empty string. Only the old connection path assigns a real
        // session to it.
        shell.Runspace.SessionStateProxy.SetVariable("Session", "");

        //Proxy Coinfig
        Collection<PSObject> psResults = new Collection<PSObject>();
        // With the proxy enabled, the session option is built from the system proxy settings. It
        // is stored as $PSSessionOption so the proxy variants of Connect-Exchangeonline can pass
        // it.
        if (App.Settings["useProxy"] == "1")
        {
            shell.AddScript("New-PSSessionOption -ProxyAccessType IEConfig ");
            psResults = shell.Invoke();
            if (!shell.HadErrors)
            {
                // psResults[0] is taken as the session option object. When errors occur, the
                // variable is not set and the failure is only logged, so the run continues.
                shell.Runspace.SessionStateProxy.SetVariable("PSSessionOption", psResults[0]);
            }
            else
            {
                // The error header line is followed by one line per ErrorRecord in the error
                // stream.
                string errors = "Fehler bei Proxy Einstellungen:" + Environment.NewLine;
                foreach (ErrorRecord err in shell.Streams.Error)
                {
                    errors += err.ToString() + Environment.NewLine;
                }
                // The log is opened in append mode. Every entry is framed by dashed lines and a
                // timestamp tag such as (Proxy MX).
                using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (Proxy MX) " + errors + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }

            }
        }

        // The next three scripts append the local PS folder to PSModulePath for this process only.
        // Modules stored there can then be found by name in this runspace.
        shell.Runspace.SessionStateProxy.SetVariable("p", "");
        shell.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
        shell.AddScript("$p += '; C:\\Data\\Office365Checker\\PS\\'");
        shell.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");

        // Four password-or-MFA connection variants are chosen from the EXOV2, useMFA and useProxy
        // settings. For example, EXOV2=1, useMFA=1 and useProxy=0 connects by user principal name
        // without a credential.
        if (!App.useCertificate)
        {
            if (App.Settings["EXOV2"] == "1")
            {
                if (App.Settings["useMFA"] == "0")
                {
                    if (App.Settings["useProxy"] == "0") shell.AddScript("Connect-Exchangeonline -Credential $Credential");
                    else shell.AddScript("Connect-Exchangeonline -Credential $Credential -PSSessionOption $PSSessionOption");
                }
                else
                {
                    if (App.Settings["useProxy"] == "0") shell.AddScript("Connect-Exchangeonline -UserPrincipalName " + quote(App.userName));
                    else shell.AddScript("Connect-Exchangeonline -UserPrincipalName " + quote(App.userName) + " -PSSessionOption $PSSessionOption");
                }
            }
            else
            {
                // old connection
                shell.AddScript("$Session = New-PSSession –ConfigurationName Microsoft.Exchange -ConnectionUri https://outlook.office365.com/powershell-liveid/ -Credential $Credential -Authentication Basic -AllowRedirection");
                // The old path imports the remote session into the runspace. The finally block
                // removes $Session instead of calling Disconnect-ExchangeOnline when EXOV2 is not
                // "1".
                shell.AddScript("Import-PSSession $Session");
            }
        }
        else
        {
            //Certificate connection if exov2
            shell.Invoke();
            shell.Commands.Clear();
            // Every value is quoted into the script text. The certificate password is turned into
            // a SecureString inside PowerShell, because the script cannot receive a .NET
            // SecureString this way.
            shell.AddScript("Connect-ExchangeOnline -CertificateFilePath " + quote(App.certPath) + " -CertificatePassword (ConvertTo-SecureString " + quote(App.certPassword) + " -AsPlainText -Force) -AppID " + quote(App.Settings["ClientId"]) + " -Organization " + quote(App.certDomain));
        }
        // The status text is updated before the connect runs, because the invoke below can block
        // for a long time.
        App.runningInfo.Component = "Exchange: Connecting";

        Collection<PSObject> psObjects = new Collection<PSObject>();
        try
        {
            // This invoke runs everything still queued. Without a certificate, that is the
            // execution policy, the optional proxy script, the module path changes and the connect
            // script.
            psObjects = shell.Invoke();


        }
        catch (Exception ex)
        {
            // The error log text combines the exception message with the inner exception message
            // when there is one, and otherwise appends a fixed note.
            string errorLog = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
            using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {
                sw.WriteLine("-------------------------------------------------------");
                sw.WriteLine(DateTime.Now.ToString() + ": (Logon200) " + errorLog + Environment.NewLine);
                sw.WriteLine("-------------------------------------------------------");
                sw.Close();
            }
            // An exception during connect ends the run before the main try block. Its finally
            // cleanup therefore does not run, so the runspace is released here.
            runspace.Close();
            shell.Dispose();
            runspace.Dispose();
            return false;
        }

        // Non-terminating errors from the connect are only logged. Execution continues, and a
        // failed login surfaces later when a section query throws.
        if (shell.Streams.Error.Count > 0)
        {
            string errors = "Fehler bei der Anmeldung mit PowerShell:" + Environment.NewLine;
            foreach (ErrorRecord err in shell.Streams.Error)
            {
                errors += err.ToString() + Environment.NewLine;
            }
            using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {
                sw.WriteLine("-------------------------------------------------------");
                sw.WriteLine(DateTime.Now.ToString() + ": (200 PS) " + errors + Environment.NewLine);
                sw.WriteLine("-------------------------------------------------------");
                sw.Close();
            }

        }

        //Einschränkung prüfen
        if (App.isRestricted && App.restrictionField != "" && !App.useCertificate)
        {
            command = new PSCommand();
            command.AddCommand("Import-Module");
            command.AddParameter("Name", "AzureAD");
            command.AddParameter("Force", true);
            command.AddParameter("Scope", "Global");
            // Assigning a new PSCommand replaces whatever was queued, so only Import-Module runs
            // here.
            shell.Commands = command;
            shell.Invoke();
            command = new PSCommand();
            command.AddCommand("Connect-AzureAD");
            // Connect-AzureAD reuses the password credential when MFA is off. Otherwise it is
            // given only the account ID.
            if (App.Settings["useMFA"] == "0") command.AddParameter("Credential", Credential);
            else command.AddParameter("AccountID", App.userName);
            shell.Commands = command;
            shell.Invoke();
        }
        else if (App.useCertificate)
        {
            //Bearer Token holen für Graph Befehle bei Zertifikat connection
            string? bearerToken = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
            // An empty token ends the run before the try block, so this path disconnects and
            // releases the session itself.
            if (bearerToken.Length > 0) App.bearerToken = bearerToken;
            else
            {
                using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (200 BT) Could not get Bearer Token" + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                shell.Commands.Clear();
                shell.AddScript("Disconnect-ExchangeOnline");
                shell.Invoke();
                shell.Dispose();
                runspace.Dispose();
                return false;
            }
        }
        try
        {

            // Each service row with key 200 produces exactly one Data row. A subKey that matches
            // none of the blocks still inserts a row, with an empty objectType and empty JSON.
            foreach (Service srv in services)
            {
                if (srv.key == 200)
                {
                    string jsonString = "";
                    string objType = "";
                    // 0 ORGA Info ------------------------------------------------------------------
                    if (srv.subKey == 0)
                    {
                        // debugKey names the running section, so the outer catch can tag its log
                        // entry, for example 200-00.
                        App.debugKey = "200-00";
                        Ex_Info orgInfo = new Ex_Info();
                        command = new PSCommand();
                        command.AddCommand("Invoke-Command");
                        // Each query runs as a script block through Invoke-Command in the
                        // connected runspace. Select-Object limits the returned properties to
                        // those read below.
                        command.AddParameter("ScriptBlock", ScriptBlock.Create("Get-OrganizationConfig |Select-Object Displayname, DefaultMailboxRegion, ReadTrackingEnabled, SharePointUrl, CustomerLockboxEnabled, AuditDisabled"));
                        shell.Commands = command;
                        App.runningInfo.Component = "Exchange: Organization";
                        // Elapsed counts sections started and serves as a progress indicator.
                        App.runningInfo.Elapsed += 1;
                        Collection<PSObject> psObjectsO = shell.Invoke();

                        try
                        {
                            // Only DisplayName, DefaultMailboxRegion and SharePointUrl are
                            // null-checked. A missing organization object or a null flag throws,
                            // and the catch then overwrites every field with N/A or false.
                            if (psObjectsO[0].Properties["DisplayName"].Value != null) orgInfo.displayName = psObjectsO[0].Properties["DisplayName"].Value.ToString();
                            if (psObjectsO[0].Properties["DefaultMailboxRegion"].Value != null) orgInfo.defaultRegion = psObjectsO[0].Properties["DefaultMailboxRegion"].Value.ToString();
                            // Any value other than the text "False" counts as true. For example,
                            // "True" gives true and "False" gives false.
                            orgInfo.readTracking = ((psObjectsO[0].Properties["ReadTrackingEnabled"].Value.ToString() == "False") ? false : true);
                            orgInfo.lockbox = ((psObjectsO[0].Properties["CustomerLockboxEnabled"].Value.ToString() == "False") ? false : true);
                            // audit holds the AuditDisabled flag, so true means auditing is
                            // disabled.
                            orgInfo.audit = ((psObjectsO[0].Properties["AuditDisabled"].Value.ToString() == "False") ? false : true);

                            if (psObjectsO[0].Properties["SharePointUrl"].Value != null) orgInfo.sharepointURL = psObjectsO[0].Properties["SharePointUrl"].Value.ToString();


                        }
                        catch
                        {
                            orgInfo.displayName = "N/A";
                            orgInfo.defaultRegion = "N/A";
                            orgInfo.readTracking = false;
                            orgInfo.lockbox = false;
                            orgInfo.audit = false;

                            orgInfo.sharepointURL = "N/A";
                        }

                        objType = "Ex_Info";
                        jsonString = JsonConvert.SerializeObject(orgInfo);
                    }

                    // 10 Transport Rules ------------------------------------------------------------------
                    if (srv.subKey == 10)
                    {
                        App.debugKey = "200-10";
                        Ex_TrpRules transportRules = new Ex_TrpRules();
                        command = new PSCommand();
                        command.AddCommand("Invoke-Command");
                        command.AddParameter("ScriptBlock", ScriptBlock.Create(
                            "Get-TransportRule"
                        ));
                        shell.Commands = command;
                        App.runningInfo.Component = "Exchange: Transport Rules";
                        App.runningInfo.Elapsed += 1;
                        Collection<PSObject> psObjectsTR = shell.Invoke();
                        // Identity, WhenChanged and State are read without null checks. A null
                        // value throws into the outer catch and ends the whole run with false.
                        foreach (PSObject tr in psObjectsTR)
                        {
                            EX_TrpRule transportRule = new EX_TrpRule();
                            transportRule.identity = tr.Properties["Identity"].Value.ToString();
                            // Description is the only transport rule property with a fallback
                            // text.
                            transportRule.description = (tr.Properties["Description"].Value != null ? tr.Properties["Description"].Value.ToString() : "no Description");
                            transportRule.whenChanged = tr.Properties["WhenChanged"].Value.ToString();
                            transportRule.state = tr.Properties["State"].Value.ToString();
                            transportRules.Add(transportRule);
                        }

                        objType = "Ex_TrpRules";
                        jsonString = JsonConvert.SerializeObject(transportRules);
                    }
                    if (srv.subKey == 20)
                    {
                        App.debugKey = "200-20";
                        Ex_Litigations litigations = new Ex_Litigations();
                        command = new PSCommand();
                        command.AddCommand("Invoke-Command");
                        // Only mailboxes with litigation hold enabled are returned, so the count
                        // below reflects held mailboxes.
                        command.AddParameter("ScriptBlock", ScriptBlock.Create("Get-Mailbox -filter {LitigationHoldEnabled -eq $true}"));
                        shell.Commands = command;
                        App.runningInfo.Component = "Exchange: Litigation Hold";
                        App.runningInfo.Elapsed += 1;
                        Collection<PSObject> psObjectsLit = shell.Invoke();
                        if (psObjectsLit.Count > 0)
                        {
                            int excludedCount = 0;
                            // add marks whether the current mailbox is in scope. It is reset after
                            // every mailbox. excludedCount counts the excluded mailboxes for the summary
                            // row.
                            bool add = true;
                            foreach (PSObject lit in psObjectsLit)
                            {
                                Ex_Litigation litigation = new Ex_Litigation();
                                litigation.displayName = (lit.Properties["DisplayName"].Value != null ? lit.Properties["DisplayName"].Value.ToString() : "Name unknown");
                                
                                //nochmal checken wegen scope 
                                if (App.isRestricted && App.restrictionField != "")
                                {
                                    if (!App.useCertificate)
                                    {
                                        // The existing command is cleared and refilled, then
                                        // reassigned to shell.Commands, so each lookup runs alone.
                                        command.Clear();
                                        command.AddCommand("Invoke-Command");
                                        // Both the UPN and the field name are quoted.
                                        // Select-Object then returns an object with just that
                                        // property, which is read by the same name below.
                                        string text = "Get-AzureADUser -ObjectID " + quote(lit.Properties["UserPrincipalName"].Value.ToString()) + " |Select-Object " + quote(App.restrictionField);
                                        command.AddParameter("ScriptBlock", ScriptBlock.Create(text));
                                        shell.Commands = command;
                                        Collection<PSObject> psObjects2 = shell.Invoke();
                                        // A mailbox is in scope only when exactly one user is
                                        // returned and the field has a value equal to
                                        // restrictionValue. For example, a UPN that yields no user
                                        // counts as excluded.
                                        if (psObjects2.Count() == 1 && psObjects2[0].Properties[App.restrictionField].Value != null)
                                        {
                                            if (psObjects2[0].Properties[App.restrictionField].Value.ToString() == App.restrictionValue)
                                            {
                                                litigation.userPrincipal = (lit.Properties["UserPrincipalName"].Value != null ? lit.Properties["UserPrincipalName"].Value.ToString() : "Name unknown");
                                            }
                                            else
                                            {
                                                excludedCount++;
                                                add = false;
                                            }
                                        }
                                        else
                                        {
                                            excludedCount++;
                                            add = false;
                                        }
                                    }
                                    else
                                    {
                                        // In certificate mode the field is read through Graph with
                                        // the bearer token obtained earlier. A new HttpClient is
                                        // created per mailbox and disposed when this branch ends.
                                        string url = "https://graph.microsoft.com/v1.0/users/" + lit.Properties["UserPrincipalName"].Value.ToString() + "?$select=" + App.restrictionField;
                                        using var httpClient = new HttpClient();
                                        httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                                        httpClient.DefaultRequestHeaders.Accept.Clear();
                                        HttpResponseMessage httpResponse = httpClient.GetAsync(url).GetAwaiter().GetResult();
                                        if (httpResponse.IsSuccessStatusCode)
                                        {
                                            JObject jsonResponse = JObject.Parse(await httpResponse.Content.ReadAsStringAsync());
                                            string val = "";
                                            // Graph returns camelCase property names, so the
                                            // setting's field name is mapped before reading the
                                            // JSON. Country, for example, becomes country.
                                            switch (App.restrictionField)
                                            {
                                                case "Country":
                                                    val="country";
                                                    break;
                                                case "CompanyName":
                                                    val="companyName";
                                                    break;
                                                case "UsageLocation":
                                                    val="usageLocation";
                                                    break;
                                            }
                                            // Graph lookups compare against the RestrictValue
                                            // setting. Any non-success response also counts the
                                            // mailbox as excluded.
                                            if (jsonResponse[val].ToString() == App.Settings["RestrictValue"])
                                            {
                                                litigation.userPrincipal = (lit.Properties["UserPrincipalName"].Value != null ? lit.Properties["UserPrincipalName"].Value.ToString() : "Name unknown");
                                            }
                                            else
                                            {
                                                excludedCount++;
                                                add = false;
                                            }
                                        }
                                        else
                                        {
                                            excludedCount++;
                                            add = false;
                                        }
                                    }

                                }
                                else
                                {
                                    litigation.userPrincipal = (lit.Properties["UserPrincipalName"].Value != null ? lit.Properties["UserPrincipalName"].Value.ToString() : "Name unknown");
                                }
                                // These fields are filled for excluded mailboxes too, but such
                                // rows are dropped by the add check.
                                litigation.retentionPolicy = (lit.Properties["RetentionPolicy"].Value != null ? lit.Properties["RetentionPolicy"].Value.ToString() : "Policy unknown");
                                litigation.retentionComment = (lit.Properties["RetentionComment"].Value != null ? lit.Properties["RetentionComment"].Value.ToString() : "no Comment");
                                litigation.litigationOwner = (lit.Properties["LitigationHoldOwner"].Value != null ? lit.Properties["LitigationHoldOwner"].Value.ToString() : "no Owner");
                                if(add) litigations.Add(litigation);
                                add = true;
                            }
                            // Excluded mailboxes are reported as one summary row instead of
                            // individually. For example, three excluded mailboxes give a
                            // userPrincipal of "3 " followed by the localized user text.
                            if (excludedCount>0)
                            {
                                Ex_Litigation litigation = new Ex_Litigation();
                                litigation.displayName = Properties.Language.str_outOfScope;
                                litigation.litigationOwner = "Out of scope";
                                litigation.retentionPolicy = "Out of scope";
                                litigation.retentionComment = "Out of scope";
                                litigation.userPrincipal = excludedCount.ToString()+" "+Properties.Language.str_user1;
                                litigations.Add(litigation);
                            }
                            objType = "Ex_Litigation";
                            jsonString = JsonConvert.SerializeObject(litigations);
                        }
                        else
                        {
                            // With no held mailboxes, one placeholder row is stored so the report
                            // shows "None found" rather than an empty list.
                            Ex_Litigation litigation = new Ex_Litigation();
                            litigation.displayName = "None found";
                            litigation.litigationOwner = "";
                            litigation.retentionPolicy = "";
                            litigation.retentionComment = "";
                            litigation.userPrincipal = "empty";
                            litigations.Add(litigation);
                            objType = "Ex_Litigation";
                            jsonString = JsonConvert.SerializeObject(litigations);

                        }
                    }
                    if (srv.subKey == 30)
                    {
                        // Sections 30 and 50 run no query. They store one static row with
                        // localized text and leave debugKey at the previous section's value.
                        Ex_DLPs dlps = new Ex_DLPs();
                        Ex_DLP dlp = new Ex_DLP();
                        dlp.name = Properties.Language.str_decommisioned;
                        dlp.description = Properties.Language.str_DLPmove;
                        dlps.Add(dlp);
                        objType = "Ex_DLPs";
                        jsonString = JsonConvert.SerializeObject(dlps);
                    }
                    if (srv.subKey == 40)
                    {
                        App.debugKey = "200-40";
                        Ex_Journals journals = new Ex_Journals();
                        command = new PSCommand();
                        command.AddCommand("Invoke-Command");
                        // Journal rules are selected with only the fields copied into each
                        // Ex_Journal below.
                        command.AddParameter("ScriptBlock", ScriptBlock.Create("get-JournalRule  |Select-Object Name, Recipient, JournalEmailAddress, Scope, Enabled, WhenChanged "));
                        shell.Commands = command;
                        App.runningInfo.Component = "Exchange: Journal";
                        App.runningInfo.Elapsed += 1;
                        int excludedCount = 0;
                        string recipient = "";
                        Collection<PSObject> psObjectsJournal = shell.Invoke();
                        foreach (PSObject journalRule in psObjectsJournal)
                        {
                            Ex_Journal journal = new Ex_Journal();
                            // Name, JournalEmailAddress, Scope, Enabled and WhenChanged are read
                            // without null checks. A null value ends the run in the outer catch.
                            journal.name = journalRule.Properties["Name"].Value.ToString();
                            bool add = true;
                            // A rule without a recipient applies to all messages, so it gets the
                            // display text All External. That text is also what the scope lookup
                            // below receives.
                            if (journalRule.Properties["Recipient"].Value == null)
                            {
                                recipient = "All External";
                            }
                            else
                            {
                                recipient = journalRule.Properties["Recipient"].Value.ToString();
                            }
                            if (App.isRestricted && App.restrictionField != "")
                            {
                                if (!App.useCertificate)
                                {
                                    command.Clear();
                                    command.AddCommand("Invoke-Command");
                                    string text = "Get-AzureADUser -ObjectID "+ quote(recipient)+ " |Select-Object "+quote(App.restrictionField);
                                    command.AddParameter("ScriptBlock", ScriptBlock.Create(text));
                                    shell.Commands = command;
                                    Collection<PSObject> psObjects2 = shell.Invoke();
                                    // Unlike the litigation section, a lookup that does not return
                                    // exactly one user with the field set keeps the rule. Only a
                                    // user whose field differs from restrictionValue is excluded.
                                    if (psObjects2.Count() == 1 && psObjects2[0].Properties[App.restrictionField].Value != null)
                                    {
                                        if (psObjects2[0].Properties[App.restrictionField].Value.ToString() == App.restrictionValue)
                                        {
                                            journal.recipient = recipient;
                                        }
                                        else
                                        {
                                            excludedCount++;
                                            add = false;
                                        }
                                    }
                                    else
                                    {
                                        journal.recipient = recipient;
                                    }
                                }
                                else
                                {
                                    // The Graph lookup mirrors the litigation section but compares
                                    // against App.restrictionValue.
                                    string url = "https://graph.microsoft.com/v1.0/users/" + recipient + "?$select=" + App.restrictionField;
                                    using var httpClient = new HttpClient();
                                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                                    httpClient.DefaultRequestHeaders.Accept.Clear();
                                    HttpResponseMessage httpResponse = httpClient.GetAsync(url).GetAwaiter().GetResult();
                                    if (httpResponse.IsSuccessStatusCode)
                                    {
                                        JObject jsonResponse = JObject.Parse(await httpResponse.Content.ReadAsStringAsync());
                                        string val = "";
                                        switch (App.restrictionField)
                                        {
                                            case "Country":
                                                val = "country";
                                                break;
                                            case "CompanyName":
                                                val = "companyName";
                                                break;
                                            case "UsageLocation":
                                                val = "usageLocation";
                                                break;
                                        }
                                        if (jsonResponse[val].ToString() == App.restrictionValue)
                                        {
                                            journal.recipient = recipient;
                                        }
                                        else
                                        {
                                            excludedCount++;
                                            add = false;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                journal.recipient = recipient;
                            }
                            journal.email = journalRule.Properties["JournalEmailAddress"].Value.ToString();
                            journal.scope = journalRule.Properties["Scope"].Value.ToString();
                            // As in the organization section, only the exact text "False" maps to
                            // false.
                            journal.enabled = ((journalRule.Properties["Enabled"].Value.ToString() == "False") ? false : true);
                            journal.WhenChanged = journalRule.Properties["WhenChanged"].Value.ToString();

                            if (add) journals.Add(journal);
                            add = true;
  
                            
                        }
                        // The summary row counts excluded rules the same way as the litigation
                        // section. It leaves scope unset.
                        if (excludedCount > 0)
                        {
                            Ex_Journal journal = new Ex_Journal();
                            journal.name = Properties.Language.str_outOfScope;
                            journal.email = "Out of scope";
                            journal.enabled = false;
                            journal.WhenChanged = "Out of scope";
                            journal.recipient = excludedCount.ToString() + " " + Properties.Language.str_user1;
                            journals.Add(journal);
                        }
                        // The placeholder row is added only when PowerShell returned no rules.
                        // Because excludedCount can only grow inside the loop, the summary row and
                        // the placeholder never appear together.
                        if (psObjectsJournal.Count == 0)
                        {
                            Ex_Journal journal = new Ex_Journal();
                            journal.name = "None found";
                            journal.email = "";
                            journal.enabled = false;
                            journal.WhenChanged = "";
                            journal.recipient = "";
                            journals.Add(journal);

                        }
                        objType = "Ex_Journal";
                        jsonString = JsonConvert.SerializeObject(journals);
                    }
                    if (srv.subKey == 50)
                    {
                        Ex_eDiscoveries dlps = new Ex_eDiscoveries();
                        Ex_eDiscovery dlp = new Ex_eDiscovery();
                        dlp.name = Properties.Language.str_decommisioned;
                        dlp.description = Properties.Language.str_eDiscoverymove;
                        dlps.Add(dlp);
                        objType = "Ex_eDiscoveries";
                        jsonString = JsonConvert.SerializeObject(dlps);
                    }
                    if (srv.subKey == 60)
                    {
                        App.debugKey = "200-60";
                        SC_Audits policies = new SC_Audits();
                        App.runningInfo.Component = "Exchange: Audit";
                        App.runningInfo.Elapsed += 1;
                        command = new PSCommand();
                        command.AddCommand("Invoke-Command");
                        // Supervisory review policies are read first. Each one then triggers a
                        // second query for its rules, so the call count grows with the number of
                        // policies.
                        command.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewPolicyV2 |Select-Object Name, Enabled, Mode"));
                        shell.Commands = command;
                        Collection<PSObject> psObjectsAudit = shell.Invoke();
                        foreach (PSObject policy in psObjectsAudit)
                        {
                            SC_Audit pol = new SC_Audit();
                            pol.name = (policy.Properties["Name"].Value != null ? policy.Properties["Name"].Value.ToString() : "");
                            pol.enabled = (policy.Properties["Enabled"].Value != null ? policy.Properties["Enabled"].Value.ToString() : "");
                            pol.mode = (policy.Properties["Mode"].Value != null ? policy.Properties["Mode"].Value.ToString() : "");
                            pol.rules = new SC_AuditRules();
                            command = new PSCommand();
                            command.AddCommand("Invoke-Command");
                            // The policy name is quoted into the rule query. Each rule's XML is
                            // converted into a JSON string stored on the audit rule.
                            command.AddParameter("ScriptBlock", ScriptBlock.Create("Get-SupervisoryReviewRule -Policy " + quote(pol.name) + " |Select-Object RuleXML"));
                            shell.Commands = command;
                            Collection<PSObject> psObjectsRules = shell.Invoke();
                            foreach (PSObject rule in psObjectsRules)
                            {
                                SC_AuditRule auditRule = new SC_AuditRule();
                                string ruleXML = (rule.Properties["RuleXML"].Value != null ? rule.Properties["RuleXML"].Value.ToString() : "");
                                // Double quotes become single quotes before parsing. XML accepts
                                // either quote style around attribute values, and the later
                                // storage encoding handles single quotes. An empty RuleXML makes
                                // LoadXml throw into the outer catch.
                                ruleXML = ruleXML.Replace('"', Char.Parse("'"));
                                XmlDocument doc = new XmlDocument();
                                // With no resolver, LoadXml does not fetch external DTDs or
                                // entities referenced by the rule XML.
                                doc.XmlResolver = null;
                                doc.LoadXml(ruleXML);
                                auditRule.condition = JsonConvert.SerializeXmlNode(doc);
                                // The converted JSON is itself switched to single quotes, so it
                                // nests as a plain string inside the policy JSON serialized below.
                                auditRule.condition = auditRule.condition.Replace('"', Char.Parse("'"));

                                pol.rules.Add(auditRule);
                            }
                            policies.Add(pol);
                        }
                        objType = "SC_Audits";
                        jsonString = JsonConvert.SerializeObject(policies);
                    }

                    //save data in table Data in intermediate database
                    jsonString = jsonString.Replace('"', Char.Parse("€"));
                    jsonString = jsonString.Replace('\'', Char.Parse("§"));
                    
                    // The insert is parameterized, and key is bracketed as a column name. A null
                    // reportGUID is stored as an empty string.
                    string data = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID, @key, @subkey, @objectType, @json)";
                    SqliteCommand sqlCommand = new SqliteCommand(data, App.DBconn as SqliteConnection);
                    sqlCommand.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                    sqlCommand.Parameters.AddWithValue("@key", srv.key);
                    sqlCommand.Parameters.AddWithValue("@subkey", srv.subKey);
                    sqlCommand.Parameters.AddWithValue("@objectType", objType);
                    sqlCommand.Parameters.AddWithValue("@json", jsonString);
                    // The shared connection is opened on demand and left open for later writers.
                    if (App.DBconn.State != ConnectionState.Open) App.DBconn.Open();
                    sqlCommand.ExecuteNonQuery();
                }
            }
        }
        catch (Exception ex)
        {
            // App.debugKey still holds the section that failed, so the log entry shows, for
            // example, 200-40 before the message.
            string errorLog = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
            using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {
                sw.WriteLine("-------------------------------------------------------");
                sw.WriteLine(DateTime.Now.ToString() + ": " + App.debugKey + " " + errorLog + Environment.NewLine);
                sw.WriteLine("-------------------------------------------------------");
                sw.Close();
            }
            // Returning false from the catch still runs the finally block, so the session is
            // disconnected here as well.
            return false;
        }
        finally
        {
            shell.Commands.Clear();
            // The disconnect command is chosen from the EXOV2 setting alone.
            // Disconnect-ExchangeOnline closes the module connection, and Remove-PSSession closes
            // the imported session of the old path.
            if (App.Settings["EXOV2"] == "1")
            {
                shell.AddScript("Disconnect-ExchangeOnline");
            }
            else
            {
                shell.AddScript("Remove-PSSession $Session");
            }
            shell.Invoke();
            // shell.Runspace refers to the runspace created at the start. Both objects are
            // disposed at the end of every run that reached the main try block.
            runspace.Close();
            shell.Runspace.Close();
            shell.Dispose();
            runspace.Dispose();
        }
        // Reached only when every key-200 service was stored without an exception.
        return true;
    }
}
