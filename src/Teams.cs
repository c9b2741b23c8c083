/*
 * Reads Microsoft Teams tenant settings through the MicrosoftTeams PowerShell module and stores
 * each requested group as one JSON row in the SQLite Data table. getInfo opens a private runspace
 * and prepends a module folder to PSModulePath. It then imports the module and connects with a
 * stored credential, with no credential argument, or with a certificate, chosen from
 * App.useCertificate and App.Settings. Next it walks the services with key 400, runs the cmdlet
 * for each subKey, copies the returned properties into Tms_* objects, serializes them with
 * Json.NET and inserts them under reportGUID. Static App members carry the shared state: settings
 * and secrets, App.runningInfo progress, App.debugKey for the log, and App.DBconn for the rows.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Graph;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using static System.Environment;

namespace Office365Checker
{
    /// <summary>
    /// Teams has no fields. Everything getInfo needs comes from its parameters and from static App
    /// members, so each call builds its own runspace and its own Teams connection.
    /// </summary>
    class Teams
    {
        /// <summary>
        /// Writes one row per key-400 entry of services under reportGUID and returns true. On a
        /// failed logon or any exception it appends to a text log and returns false. Rows are
        /// inserted as each service finishes, so after a failure the rows of services handled
        /// before it are already written. Services with another key are ignored. A list with no
        /// key-400 entries still connects and then returns true.
        /// </summary>
        public bool getInfo(string reportGUID, Services services)
        {
            // Placeholder credential, replaced by user name and password unless certificate logon
            // is on. The certificate connect script never refers to $Credential, so the
            // placeholder is not used to log on.
            PSCredential psCred = new PSCredential("");
            if (!App.useCertificate)
            {
                // App.password goes straight into the two-argument PSCredential constructor, whose
                // password parameter is a SecureString.
                psCred = new PSCredential(App.userName, App.password);
            }

            // One runspace serves every command in this method. The imported module and the Teams
            // connection made at the start are therefore still present when the policy cmdlets run
            // later.
            Runspace myRunSpace = RunspaceFactory.CreateRunspace();
            myRunSpace.Open();
            PowerShell ps = PowerShell.Create();
            ps.Runspace = myRunSpace;
            
            // Exposes the credential to scripts as $Credential, the name the connect scripts below
            // read. With useMFA set to anything other than "0", the variable is not set on the
            // session.
            if (App.Settings["useMFA"] == "0")
                ps.Runspace.SessionStateProxy.SetVariable("Credential", psCred);
            // Prepends the program's PS folder to PSModulePath so that Import-Module below can
            // find MicrosoftTeams there. $p is created first as an empty session variable.
            // SetEnvironmentVariable with no target changes only this process's environment.
            // Example: a path of A;B becomes the folder, then "; ", then A;B.
            ps.Runspace.SessionStateProxy.SetVariable("p", "");
            ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            ps.AddScript(@"$p = 'C:\Data\Office365Checker\PS\; ' + $p");
            ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            // PowerShell.Invoke leaves the added commands in ps.Commands. Later Invoke calls that
            // only append (AddStatement, AddScript) therefore run these path scripts again before
            // the new command.
            ps.Invoke();


            PSCommand command;
            Collection<PSObject> cRes;

            try
            {
                command = new PSCommand();
                // AddStatement starts a separate statement after the path scripts, so
                // Import-Module runs on its own instead of receiving their output.
                ps.AddStatement().AddCommand("Import-Module").AddParameter("Name", "MicrosoftTeams");
                ps.Invoke();

                if (!App.useCertificate)
                {
                    if (App.Settings["useMFA"] == "0")
                    {
                        // Without MFA, the connect script passes $Credential, which was set on the
                        // session above.
                        if (App.Settings["useProxy"] == "0")
                            ps.AddScript("Connect-MicrosoftTeams -Credential $Credential");
                        else
                            ps.AddScript("Connect-MicrosoftTeams -Credential $Credential");
                    }
                    else
                    {
                        // With MFA and useProxy "0", Connect-MicrosoftTeams is added as its own
                        // statement with no arguments, so the module handles the sign-in itself.
                        if (App.Settings["useProxy"] == "0")
                            ps.AddStatement().AddCommand("Connect-MicrosoftTeams");
                        else
                            ps.AddScript("Connect-MicrosoftTeams -Credential $Credential");
                    }
                }
                else
                {
                    // The certificate path, its password, the client id and the tenant id are
                    // handed over as session variables. The script below refers to them by name
                    // instead of having them spliced into its text.
                    ps.Runspace.SessionStateProxy.SetVariable("certPath", App.certPath);
                    ps.Runspace.SessionStateProxy.SetVariable("certPassword", App.certPassword);
                    ps.Runspace.SessionStateProxy.SetVariable("clientId", App.Settings["ClientId"]);
                    ps.Runspace.SessionStateProxy.SetVariable("tenantId", App.Settings["TenantId"]);
                    // Loads the certificate file into an X509Certificate2, using the password
                    // converted to a SecureString. It then connects as application $clientId in
                    // tenant $tenantId.
                    ps.AddScript(@"Connect-MicrosoftTeams -Certificate(New-Object System.Security.Cryptography.X509Certificates.X509Certificate2($certPath,(ConvertTo-SecureString $certPassword -AsPlainText -Force))) -ApplicationID $clientId -TenantId $tenantId");
                }

                // Progress text shown while the logon runs; each case below overwrites it with its
                // own step name.
                App.runningInfo.Component = "Teams: Connecting";

                // Runs everything accumulated in ps so far: the path scripts, Import-Module and
                // the chosen connect command.
                cRes = ps.Invoke();

                // When the connect run returned no output objects, the same accumulated commands
                // are run a second time. Only that second run's HadErrors is checked below.
                if (cRes.Count() == 0)
                {
                    cRes = ps.Invoke();
                }
                else
                {

                    foreach (var res in cRes)
                    {
                        var c = JsonConvert.SerializeObject(res.Properties.ToDictionary(k => k.Name, v => v.Value));
                    }
                }

                try
                {
                    var errorMessage = "";

                    // HadErrors reflects the latest Invoke. Each error record is turned into text
                    // and joined with " # ", so two errors E1 and E2 give "E1 # E2 # ". ReadAll
                    // empties the error stream as it reads. The exception thrown here is caught
                    // just below, so a failed logon ends up in the log rather than with the
                    // caller.
                    if (ps.HadErrors)
                    {
                        foreach (var error in ps.Streams.Error.ReadAll())
                        {
                            errorMessage += error?.ToString() + " # ";
                        }
                        throw new PSModulException("[MicrosoftTeams logon]" + Environment.NewLine + errorMessage);
                    }
                }
                catch (Exception ex)
                {
                    // The log message is the exception text plus the inner exception's message on
                    // a new line, or a fixed note when there is no inner exception. The file is
                    // opened for appending. Each entry is framed by dashed lines and tagged
                    // "(Logon400)" to set logon failures apart from step failures.
                    string msg = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                    using (StreamWriter sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        sw.WriteLine("-------------------------------------------------------");
                        sw.WriteLine(DateTime.Now.ToString() + ": (Logon400) " + msg + Environment.NewLine);
                        sw.WriteLine("-------------------------------------------------------");
                        sw.Close();
                    }
                    myRunSpace.Close();
                    ps.Dispose();
                    myRunSpace.Dispose();
                    return false;
                }

                // Only services with key 400 are handled. Each of them produces exactly one row,
                // even when its subKey matches no case.
                foreach (Service service in services)
                {
                    if (service.key == 400)
                    {
                        // data and dataObject start empty, so a subKey without a case is still
                        // inserted, with an empty objectType and empty JSON.
                        string data = "", dataObject = "", cmd;

                        switch (service.subKey)
                        {
                            // subKey 0 counts the teams. Assigning ps.Commands replaces the
                            // accumulated logon commands, so from here on each Invoke runs only
                            // the command just built.
                            case 0:
                                App.debugKey = "400-00";
                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"(Get-Team).Count"));

                                ps.Commands = command;

                                Tms_Info teamsInfo = new Tms_Info();

                                Collection<PSObject> results = ps.Invoke();

                                // On error the count is 0. Otherwise the first output's BaseObject
                                // is converted. With no output, FirstOrDefault gives null and
                                // Convert.ToInt32(null) also yields 0. The number lands in
                                // userCount even though it is the result of (Get-Team).Count.
                                if (!ps.HadErrors)  
                                    teamsInfo.userCount = Convert.ToInt32(results.FirstOrDefault()?.BaseObject);
                                else
                                    teamsInfo.userCount = 0;

                                // Fixed label stored next to the count in the same JSON object.
                                teamsInfo.name = "Teams";

                                dataObject = "Tms_Info";
                                data = JsonConvert.SerializeObject(teamsInfo);

                                break;

                            // subKey 10 produces one Tms_MsgRule per messaging policy. Elapsed is
                            // increased once per step, before the step's cmdlet runs.
                            case 10:  // *** Teams-Messaging-Policies
                                App.debugKey = "400-10";
                                Tms_MsgRules tms_MsgRules = new Tms_MsgRules();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsMessagingPolicy"));

                                ps.Commands = command;

                                
                                App.runningInfo.Component = "Teams: Message Policies";
                                App.runningInfo.Elapsed++;
                                // ps.Invoke in the foreach header returns a finished Collection,
                                // so the loop body works on values already fetched.
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_MsgRule tms_MsgRule = new Tms_MsgRule();

                                    // Booleans follow one rule: only the exact text "False" gives
                                    // false, and anything else, including "True" or an empty
                                    // string, gives true. A property whose Value is null makes
                                    // ToString throw, which ends the whole method through the
                                    // outer catch with debugKey "400-10". Only Description is
                                    // null-checked and becomes "". The two *EnabledType fields
                                    // keep the cmdlet's text unchanged.
                                    tms_MsgRule.identity = res.Properties["Identity"].Value.ToString();

                                    tms_MsgRule.description = res.Properties["Description"].Value == null ? "" : res.Properties["Description"].Value.ToString();
                                    tms_MsgRule.AllowUrlPreviews = res.Properties["AllowUrlPreviews"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowOwnerDeleteMessage = res.Properties["AllowOwnerDeleteMessage"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowRemoveUser = res.Properties["AllowRemoveUser"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUrlPreviews = res.Properties["AllowUrlPreviews"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUserChat = res.Properties["AllowUserChat"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUserDeleteMessage = res.Properties["AllowUserDeleteMessage"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUserEditMessage = res.Properties["AllowUserEditMessage"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUserTranslation = res.Properties["AllowUserTranslation"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowUserDeleteChat = res.Properties["AllowUserDeleteChat"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowGiphys = res.Properties["AllowGiphy"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowMemes = res.Properties["AllowMemes"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowStickers = res.Properties["AllowStickers"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AllowFluidCollaborate = res.Properties["AllowFluidCollaborate"].Value.ToString() == "False" ? false : true;
                                    tms_MsgRule.AudioMessageEnabledType = res.Properties["AudioMessageEnabledType"].Value.ToString();
                                    tms_MsgRule.ReadReceiptsEnabledType = res.Properties["ReadReceiptsEnabledType"].Value.ToString();

                                    tms_MsgRules.Add(tms_MsgRule);
                                }
                               

                                dataObject = "Tms_MsgRules";
                                data = JsonConvert.SerializeObject(tms_MsgRules);

                                break;

                            // subKey 20 reads the meeting policies, plus the number of users
                            // assigned to each policy.
                            case 20: // *** Teams Meeting-Policies
                                App.debugKey = "400-20";
                                Tms_MeetingRules tms_MeetingRules = new Tms_MeetingRules();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsMeetingPolicy"));
                                ps.Commands = command;
                                ps.Runspace = myRunSpace;
                                App.runningInfo.Component = "Teams: Meeting Policies";
                                App.runningInfo.Elapsed++;
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_MeetingRule tms_MeetingRule = new Tms_MeetingRule();

                                    tms_MeetingRule.identity = res.Properties["Identity"].Value.ToString();
                                    tms_MeetingRule.description = res.Properties["Description"].Value == null ? "" : res.Properties["Description"].Value.ToString();

                                    // Same "False" rule for booleans as in the messaging policies:
                                    // only "False" maps to false.
                                    tms_MeetingRule.AllowAnonymousUsersToDialOut = res.Properties["AllowAnonymousUsersToDialOut"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowAnonymousUsersToStartMeeting = res.Properties["AllowAnonymousUsersToStartMeeting"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowChannelMeetingScheduling = res.Properties["AllowChannelMeetingScheduling"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowCloudRecording = res.Properties["AllowCloudRecording"].Value.ToString() == "False" ? false : true;
                                    // Nested ternary: when the object lacks the property entirely,
                                    // the result is false. Otherwise "False" gives false and
                                    // anything else gives true.
                                    tms_MeetingRule.AllowCloudRecordingForCalls = res.Properties["AllowCloudRecordingForCalls"] != null ? res.Properties["AllowCloudRecordingForCalls"].Value.ToString() == "False" ? false : true : false;
                                    tms_MeetingRule.AllowExternalParticipantGiveRequestControl = res.Properties["AllowExternalParticipantGiveRequestControl"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowIPVideo = res.Properties["AllowIPVideo"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowMeetNow = res.Properties["AllowMeetNow"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowOrganizersToOverrideLobbySettings = res.Properties["AllowOrganizersToOverrideLobbySettings"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowOutlookAddIn = res.Properties["AllowOutlookAddIn"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowParticipantGiveRequestControl = res.Properties["AllowParticipantGiveRequestControl"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowPowerPointSharing = res.Properties["AllowPowerPointSharing"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowPrivateMeetingScheduling = res.Properties["AllowPrivateMeetingScheduling"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowPrivateMeetNow = res.Properties["AllowPrivateMeetNow"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowPSTNUsersToBypassLobby = res.Properties["AllowPSTNUsersToBypassLobby"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowSharedNotes = res.Properties["AllowSharedNotes"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowTranscription = res.Properties["AllowTranscription"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowWhiteboard = res.Properties["AllowWhiteboard"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AutoAdmittedUsers = res.Properties["AutoAdmittedUsers"].Value.ToString();
                                    tms_MeetingRule.ScreenSharingMode = res.Properties["ScreenSharingMode"].Value.ToString();
                                    tms_MeetingRule.AllowEngagementReport = res.Properties["AllowEngagementReport"].Value.ToString();
                                    tms_MeetingRule.RecordingStorageMode = res.Properties["RecordingStorageMode"].Value.ToString();
                                    tms_MeetingRule.VideoFiltersMode = res.Properties["VideoFiltersMode"].Value.ToString();
                                    tms_MeetingRule.AllowMeetingReactions = res.Properties["AllowMeetingReactions"].Value.ToString() == "False" ? false : true;
                                    tms_MeetingRule.AllowMeetingRegistration = res.Properties["AllowMeetingRegistration"].Value.ToString() == "False" ? false : true;
                                    // Two guards appear from here on. Comparing .Value with null
                                    // catches a property that exists but is unset. Comparing
                                    // Properties[name] itself with null catches a property the
                                    // object does not have, because the indexer then returns null.
                                    // Either way the field becomes "--", so JSON readers see "--"
                                    // for absent data. The JSON field
                                    // MeetingRecordingExpirationDays is filled from
                                    // NewMeetingRecordingExpirationDays.
                                    tms_MeetingRule.MeetingRecordingExpirationDays = res.Properties["NewMeetingRecordingExpirationDays"].Value != null ? res.Properties["NewMeetingRecordingExpirationDays"].Value.ToString() : "--";
                                    tms_MeetingRule.LiveCaptionsEnabledType = res.Properties["LiveCaptionsEnabledType"].Value.ToString();
                                    tms_MeetingRule.MeetingChatEnabledType = res.Properties["MeetingChatEnabledType"].Value.ToString();
                                    tms_MeetingRule.AllowNDIStreaming = res.Properties["AllowNDIStreaming"].Value != null ? res.Properties["AllowNDIStreaming"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowBreakoutRooms = res.Properties["AllowBreakoutRooms"].Value != null ? res.Properties["AllowBreakoutRooms"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowMeetingCoach = res.Properties["AllowMeetingCoach"].Value != null ? res.Properties["AllowMeetingCoach"].Value.ToString() : "--";
                                    tms_MeetingRule.ChannelRecordingDownload = res.Properties["ChannelRecordingDownload"].Value != null ? res.Properties["ChannelRecordingDownload"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowTasksFromTranscript = res.Properties["AllowTasksFromTranscript"].Value != null ? res.Properties["AllowTasksFromTranscript"].Value.ToString() : "--";
                                    tms_MeetingRule.InfoShownInReportMode = res.Properties["InfoShownInReportMode"].Value != null ? res.Properties["InfoShownInReportMode"].Value.ToString() : "--";
                                    tms_MeetingRule.QnAEngagementMode = res.Properties["QnAEngagementMode"].Value != null ? res.Properties["QnAEngagementMode"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowAvatarsInGallery = res.Properties["AllowAvatarsInGallery"].Value != null ? res.Properties["AllowAvatarsInGallery"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowWatermarkForScreenSharing = res.Properties["AllowWatermarkForScreenSharing"].Value != null ? res.Properties["AllowWatermarkForScreenSharing"].Value.ToString() : "--";
                                    tms_MeetingRule.AllowWatermarkForCameraVideo = res.Properties["AllowWatermarkForCameraVideo"].Value != null ? res.Properties["AllowWatermarkForCameraVideo"].Value.ToString() : "--";
                                    tms_MeetingRule.IPAudioMode = res.Properties["IPAudioMode"].Value != null ? res.Properties["IPAudioMode"].Value.ToString() : "--";
                                    tms_MeetingRule.IPVideoMode = res.Properties["IPVideoMode"].Value != null ? res.Properties["IPVideoMode"].Value.ToString() : "--";
                                    tms_MeetingRule.ExplicitRecordingConsent = res.Properties["ExplicitRecordingConsent"].Value != null ? res.Properties["ExplicitRecordingConsent"].Value.ToString() : "--";
                                    tms_MeetingRule.AudibleRecordingNotification = res.Properties["AudibleRecordingNotification"].Value != null ? res.Properties["AudibleRecordingNotification"].Value.ToString() : "--";
                                    tms_MeetingRule.SpeakerAttributionMode = res.Properties["SpeakerAttributionMode"].Value != null ? res.Properties["SpeakerAttributionMode"].Value.ToString() : "--";
                                    tms_MeetingRule.CopyRestriction = res.Properties["CopyRestriction"] != null ? res.Properties["CopyRestriction"].Value.ToString() : "--";
                                    tms_MeetingRule.RoomPeopleNameUserOverride = res.Properties["RoomPeopleNameUserOverride"].Value != null ? res.Properties["RoomPeopleNameUserOverride"].Value.ToString() : "--";
                                    tms_MeetingRule.CopilotWithoutTranscript = res.Properties["CopilotWithoutTranscript"] != null ? res.Properties["CopilotWithoutTranscript"].Value.ToString() : "--";
                                    tms_MeetingRule.Copilot = res.Properties["Copilot"] != null ? res.Properties["Copilot"].Value.ToString() : "--";
                                    tms_MeetingRule.AutomaticallyStartCopilot = res.Properties["AutomaticallyStartCopilot"] != null ? res.Properties["AutomaticallyStartCopilot"].Value.ToString() : "--";
                                    tms_MeetingRule.VoiceIsolation = res.Properties["VoiceIsolation"] != null ? res.Properties["VoiceIsolation"].Value.ToString() : "--";
                                    tms_MeetingRule.EnrollUserOverride = res.Properties["EnrollUserOverride"] != null ? res.Properties["EnrollUserOverride"].Value.ToString() : "--";
                                    tms_MeetingRule.RoomAttributeUserOverride = res.Properties["RoomAttributeUserOverride"] != null ? res.Properties["RoomAttributeUserOverride"].Value.ToString() : "--";

                                    {
                                        // Counts the users who hold this policy. The identity is
                                        // placed inside single quotes in the filter: identity X
                                        // gives (Get-CsOnlineUser -Filter {TeamsMeetingPolicy -eq
                                        // 'X'}).Count. Replacing ps.Commands here does not change
                                        // what the outer loop enumerates, since that collection
                                        // was filled beforehand.
                                        command = new PSCommand();
                                        command.AddCommand("Invoke-Command");
                                        command.AddParameter("ScriptBlock", ScriptBlock.Create(@"(Get-CsOnlineUser -Filter {TeamsMeetingPolicy -eq '" + tms_MeetingRule.identity + @"'}).Count"));

                                        ps.Commands = command;
                                        ps.Runspace = myRunSpace;

                                        Collection<PSObject> cnt;
                                        // An empty result gives 0. Any failure of the count query,
                                        // including a result that cannot be converted to Int32,
                                        // also sets 0 and lets the policy loop continue.
                                        try
                                        {
                                            cnt = ps.Invoke();
                                            if (cnt != null)
                                            {
                                                if (cnt.FirstOrDefault() != null)
                                                    tms_MeetingRule.userCount = Convert.ToInt32(cnt.FirstOrDefault().BaseObject);
                                                else
                                                    tms_MeetingRule.userCount = 0;
                                            }
                                        }
                                        catch
                                        {
                                            tms_MeetingRule.userCount = 0;
                                        }
                                    }

                                    tms_MeetingRules.Add(tms_MeetingRule);
                                }
                                

                                dataObject = "Tms_MeetingRules";
                                data = JsonConvert.SerializeObject(tms_MeetingRules);

                                break;

                            // subKey 25 reads the events (webinar) policies. Every field is kept
                            // as text, and a null value becomes "". DataSource and Key are instead
                            // checked for being present on the object, and become "" when absent.
                            case 25:  // Teams Event policies
                                App.debugKey = "400-25";
                                Tms_EventPolicies tms_EventPolicies = new Tms_EventPolicies();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsEventsPolicy"));

                                ps.Commands = command;
                                ps.Runspace = myRunSpace;

                                App.runningInfo.Component = "Teams: Webinar Policies";
                                App.runningInfo.Elapsed++;
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_EventPolicy tms_EventPolicy = new Tms_EventPolicy();

                                    tms_EventPolicy.identity = res.Properties["identity"].Value == null ? "" : res.Properties["identity"].Value.ToString();
                                    tms_EventPolicy.description = res.Properties["description"].Value == null ? "" : res.Properties["description"].Value.ToString();
                                    tms_EventPolicy.allowWebinars = res.Properties["AllowWebinars"].Value == null ? "" : res.Properties["AllowWebinars"].Value.ToString();
                                    tms_EventPolicy.eventAccessType = res.Properties["EventAccessType"].Value == null ? "" : res.Properties["EventAccessType"].Value.ToString();
                                    tms_EventPolicy.allowTownHalls = res.Properties["AllowTownHalls"].Value == null ? "" : res.Properties["AllowTownHalls"].Value.ToString();
                                    tms_EventPolicy.allowEmailEditing = res.Properties["AllowEmailEditing"].Value == null ? "" : res.Properties["AllowEmailEditing"].Value.ToString();
                                    tms_EventPolicy.dataSource = res.Properties["DataSource"] == null ? "" : res.Properties["DataSource"].Value.ToString();
                                    tms_EventPolicy.key = res.Properties["Key"] == null ? "" : res.Properties["Key"].Value.ToString();
                                    tms_EventPolicies.Add(tms_EventPolicy);

                                }
                                dataObject = "Tms_EventsPolicies";
                                data = JsonConvert.SerializeObject(tms_EventPolicies);

                                break;
                            // subKey 27 reads the AI policies. Identity and the two enroll
                            // settings are kept as text, with null values turned into "".
                            case 27:  // Teams AI-Policies
                                App.debugKey = "400-27";
                                Tms_AIPolicies tms_AIPolicies = new Tms_AIPolicies();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsAIPolicy"));

                                ps.Commands = command;
                                ps.Runspace = myRunSpace;

                                App.runningInfo.Component = "Teams: AI Policies";
                                App.runningInfo.Elapsed++;
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_AIPolicy tms_AIPolicy = new Tms_AIPolicy();

                                    tms_AIPolicy.identity = res.Properties["identity"].Value == null ? "" : res.Properties["identity"].Value.ToString();
                                    tms_AIPolicy.enrollFace = res.Properties["enrollFace"].Value == null ? "" : res.Properties["enrollFace"].Value.ToString();
                                    tms_AIPolicy.enrollVoice = res.Properties["enrollVoice"].Value == null ? "" : res.Properties["enrollVoice"].Value.ToString();
             
                                    tms_AIPolicies.Add(tms_AIPolicy);

                                }

                                dataObject = "Tms_AIPolicies";
                                data = JsonConvert.SerializeObject(tms_AIPolicies);

                                break;
                            // subKey 28 reads the work location detection policies. Identity and
                            // the single setting are kept as text, with null turned into "".
                            case 28:  // Teams WP-Policies
                                App.debugKey = "400-28";
                                Tms_WPPolicies tms_WPPolicies = new Tms_WPPolicies();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsWorkLocationDetectionPolicy"));

                                ps.Commands = command;
                                ps.Runspace = myRunSpace;

                                App.runningInfo.Component = "Teams: Workplace Policies";
                                App.runningInfo.Elapsed++;
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_WPPolicy tms_WPPolicy = new Tms_WPPolicy();

                                    tms_WPPolicy.identity = res.Properties["identity"].Value == null ? "" : res.Properties["identity"].Value.ToString();
                                    tms_WPPolicy.EnableWorkLocationDetection = res.Properties["EnableWorkLocationDetection"].Value == null ? "" : res.Properties["EnableWorkLocationDetection"].Value.ToString();

                                    tms_WPPolicies.Add(tms_WPPolicy);

                                }

                                dataObject = "Tms_WPPolicies";
                                data = JsonConvert.SerializeObject(tms_WPPolicies);

                                break;
                            // subKey 30 reads the meeting broadcast policies. The two booleans
                            // follow the "False" rule, and the two mode settings fall back to "".
                            // Each policy then gets a user count in the same way as subKey 20,
                            // filtering on TeamsMeetingBroadcastPolicy.
                            case 30: // *** Teams Event-Policies
                                App.debugKey = "400-30";
                                Tms_EventRules tms_EventRules = new Tms_EventRules();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsMeetingBroadcastPolicy"));

                                ps.Commands = command;
                                ps.Runspace = myRunSpace;

                                App.runningInfo.Component = "Teams: Event Policies";
                                App.runningInfo.Elapsed++;
                                foreach (PSObject res in ps.Invoke())
                                {
                                    Tms_EventRule tms_EventRule = new Tms_EventRule();

                                    tms_EventRule.identity = res.Properties["Identity"].Value.ToString();
                                    tms_EventRule.description = res.Properties["Description"].Value == null ? "" : res.Properties["Description"].Value.ToString();
                                    tms_EventRule.AllowBroadcastScheduling = res.Properties["AllowBroadcastScheduling"].Value.ToString() == "False" ? false : true;
                                    tms_EventRule.AllowBroadcastTranscription = res.Properties["AllowBroadcastTranscription"].Value.ToString() == "False" ? false : true;
                                    tms_EventRule.BroadcastAttendeeVisibilityMode = res.Properties["BroadcastAttendeeVisibilityMode"].Value == null ? "" : res.Properties["BroadcastAttendeeVisibilityMode"].Value.ToString();
                                    tms_EventRule.BroadcastRecordingMode = res.Properties["BroadcastRecordingMode"].Value == null ? "" : res.Properties["BroadcastRecordingMode"].Value.ToString();

                                    command = new PSCommand();
                                    command.AddCommand("Invoke-Command");
                                    command.AddParameter("ScriptBlock", ScriptBlock.Create(@"(Get-CsOnlineUser -Filter {TeamsMeetingBroadcastPolicy -eq '" + tms_EventRule.identity + @"'}).Count"));

                                    ps.Commands = command;
                                    ps.Runspace = myRunSpace;

                                    Collection<PSObject> cnt;
                                    // A failed or unconvertible count query sets 0 for this
                                    // policy, and an empty result also gives 0. The loop then
                                    // moves on.
                                    try
                                    {
                                        cnt = ps.Invoke();
                                        if (cnt != null)
                                        {
                                            if (cnt.FirstOrDefault() != null)
                                                tms_EventRule.userCount = Convert.ToInt32(cnt.FirstOrDefault().BaseObject);
                                            else
                                                tms_EventRule.userCount = 0;
                                        }
                                    }
                                    catch
                                    {
                                        tms_EventRule.userCount = 0;
                                    }

                                    tms_EventRules.Add(tms_EventRule);
                                }
                                

                                dataObject = "Tms_EventRules";
                                data = JsonConvert.SerializeObject(tms_EventRules);

                                break;


                            // subKey 40 reads the app permission policies. Each of the three
                            // catalogs is stored as a run of "Id=<id>, " fragments. Afterwards
                            // those fragments are replaced by app display names inside the
                            // serialized JSON.
                            case 40: // *** Teams App-Permission-Policies
                                App.debugKey = "400-40";
                                Tms_AppPermissions tms_AppPermissions = new Tms_AppPermissions();

                                command = new PSCommand();
                                command.AddCommand("Invoke-Command");
                                command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsAppPermissionPolicy"));

                                ps.Commands = command;
                                ps.Runspace = myRunSpace;

                                App.runningInfo.Component = "Teams: App Policies";
                                App.runningInfo.Elapsed++;

                                // The policies are fetched in full before the per-app lookups
                                // below, which reuse ps and command.
                                Collection<PSObject> appPolicies = ps.Invoke();

                                // appIds collects every "Id=…, " fragment from all three catalogs of
                                // all policies. It is later used to look up app names once per
                                // distinct Id.
                                var appIds = "";

                                foreach (PSObject res in appPolicies)
                                {
                                    Tms_AppPermission tms_AppPermission = new Tms_AppPermission();

                                    tms_AppPermission.identity = res.Properties["Identity"].Value.ToString();

                                    tms_AppPermission.description = res.Properties["Description"].Value == null ? "" : res.Properties["Description"].Value.ToString();

                                    tms_AppPermission.DefaultCatalogApps = res.Properties["DefaultCatalogApps"].Value == null ? "" : res.Properties["DefaultCatalogApps"].Value.ToString();

                                    // A catalog value that is a generic List prints as its type
                                    // name, because List<T>.ToString gives the type's full name;
                                    // that is how the list form is recognized. Its items go
                                    // through JArray.FromObject, and each item's Id becomes a
                                    // fragment, so items with Ids a and b give "Id=a, Id=b, ".
                                    // Text in any other form is appended to appIds unchanged. An
                                    // empty or null value adds nothing.
                                    if (tms_AppPermission.DefaultCatalogApps != "")
                                    {
                                        if (tms_AppPermission.DefaultCatalogApps.StartsWith(@"System.Collections.Generic.List"))
                                        {
                                            var catalogApps = JArray.FromObject(res.Properties["DefaultCatalogApps"].Value);

                                            tms_AppPermission.DefaultCatalogApps = "";

                                            foreach (var catalogApp in catalogApps)
                                            {
                                                tms_AppPermission.DefaultCatalogApps += "Id=" + catalogApp["Id"] + ", ";
                                            }
                                            appIds += tms_AppPermission.DefaultCatalogApps;
                                        }
                                        else
                                            appIds += tms_AppPermission.DefaultCatalogApps;
                                    }

                                    // The catalog type setting is kept as plain text, with null
                                    // turned into "".
                                    tms_AppPermission.DefaultCatalogAppsType = res.Properties["DefaultCatalogAppsType"].Value == null ? "" : res.Properties["DefaultCatalogAppsType"].Value.ToString();

                                    tms_AppPermission.GlobalCatalogApps = res.Properties["GlobalCatalogApps"].Value == null ? "" : res.Properties["GlobalCatalogApps"].Value.ToString();

                                    // GlobalCatalogApps gets the same list detection and fragment
                                    // building as DefaultCatalogApps, and adds its fragments to
                                    // the same appIds.
                                    if (tms_AppPermission.GlobalCatalogApps != "")
                                    {
                                        if (tms_AppPermission.GlobalCatalogApps.StartsWith(@"System.Collections.Generic.List"))
                                        {
                                            var catalogApps = JArray.FromObject(res.Properties["GlobalCatalogApps"].Value);

                                            tms_AppPermission.GlobalCatalogApps = "";

                                            foreach (var catalogApp in catalogApps)
                                            {
                                                tms_AppPermission.GlobalCatalogApps += "Id=" + catalogApp["Id"] + ", ";
                                            }
                                            appIds += tms_AppPermission.GlobalCatalogApps;
                                        }
                                        else
                                            appIds += tms_AppPermission.GlobalCatalogApps;
                                    }

                                    tms_AppPermission.GlobalCatalogAppsType = res.Properties["GlobalCatalogAppsType"].Value == null ? "" : res.Properties["GlobalCatalogAppsType"].Value.ToString();

                                    tms_AppPermission.PrivateCatalogApps = res.Properties["PrivateCatalogApps"].Value == null ? "" : res.Properties["PrivateCatalogApps"].Value.ToString();

                                    // PrivateCatalogApps is handled in the same way, completing
                                    // the three catalogs gathered into appIds.
                                    if (tms_AppPermission.PrivateCatalogApps != "")
                                    {
                                        if (tms_AppPermission.PrivateCatalogApps.StartsWith(@"System.Collections.Generic.List"))
                                        {
                                            var catalogApps = JArray.FromObject(res.Properties["PrivateCatalogApps"].Value);

                                            tms_AppPermission.PrivateCatalogApps = "";

                                            foreach (var catalogApp in catalogApps)
                                            {
                                                tms_AppPermission.PrivateCatalogApps += "Id=" + catalogApp["Id"] + ", ";
                                            }
                                            appIds += tms_AppPermission.PrivateCatalogApps;
                                        }
                                        else
                                            appIds += tms_AppPermission.PrivateCatalogApps;
                                    }

                                    tms_AppPermission.PrivateCatalogAppsType = res.Properties["PrivateCatalogAppsType"].Value == null ? "" : res.Properties["PrivateCatalogAppsType"].Value.ToString();

                                    tms_AppPermissions.Add(tms_AppPermission);
                                }

                                // data is serialized before the Id lookups, so the name
                                // substitution below edits the JSON text rather than the objects.
                                dataObject = "Tms_AppPermissions";
                                data = JsonConvert.SerializeObject(tms_AppPermissions);

                                // Turns every "Id=" into "#" and splits on "#". Example: "Id=a1,
                                // Id=b2, Id=a1, " gives the tokens "", "a1, ", "b2, ", "a1, ".
                                // Tokens from list catalogs keep their trailing ", ", and the
                                // lookup key below depends on that.
                                appIds = appIds.Replace("Id=", "#");

                                var idTokens = appIds.Split('#');
                                var list = new List<string>();
                                list.AddRange(idTokens);
                                // Sorting puts equal Ids next to each other, so comparing with the
                                // previous token (lastId) skips repeats.
                                list.Sort();

                                var lastId = "";

                                foreach (var idToken in list)
                                {
                                    // Tokens of four characters or fewer are skipped, such as the
                                    // empty token before the first "#". A token equal to the last
                                    // one looked up is skipped as well.
                                    if (idToken.Length > 4 & idToken != lastId)
                                    {
                                        lastId = idToken;
                                        // The case's command object is reused: it and ps.Commands
                                        // are both emptied, and then it receives one get-teamsapp
                                        // call. Removing the commas keeps the trailing space, so
                                        // "a1, " becomes "a1 " in the script text.
                                        ps.Commands.Clear();
                                        command.Clear();
                                        command.AddCommand("Invoke-Command");
                                        var appId = idToken.Replace(@",", "");
                                        command.AddParameter("ScriptBlock", ScriptBlock.Create("get-teamsapp -id " + appId));
                                        ps.Commands = command;

                                        try
                                        {
                                            cRes = ps.Invoke();

                                            // Only a single match is used. The key rebuilt as
                                            // "Id=" plus the token, e.g. "Id=a1, ", is replaced
                                            // everywhere in data by the app's DisplayName followed
                                            // by ", ", so every policy listing that app shows its
                                            // name. With no match, several matches or a swallowed
                                            // exception, the Id fragment stays in the JSON.
                                            if (cRes.Count == 1)
                                            {
                                                var key = "Id=" + idToken;
                                                var value = cRes[0].Properties["DisplayName"].Value + ", ";
                                                data = data.Replace(key, value);
                                            }
                                        }
                                        catch { }

                                    }
                                }


                                break;


                        // subKey 50 reads the compliance recording policies. Enabled and
                        // WarnUserOnRemoval follow the "False" rule. The applications field gets
                        // one of two localized texts from Properties.Language.
                        case 50: // *** Compliance-Recording-Policies
                            App.debugKey = "400-50";
                            Tms_CompRecordings tms_CompRecordings = new Tms_CompRecordings();

                            command = new PSCommand();
                            command.AddCommand("Invoke-Command");
                            command.AddParameter("ScriptBlock", ScriptBlock.Create(@"Get-CsTeamsComplianceRecordingPolicy"));

                            ps.Commands = command;
                            ps.Runspace = myRunSpace;

                            App.runningInfo.Component = "Teams: Compliance Recording";
                            App.runningInfo.Elapsed++;
                            foreach (PSObject res in ps.Invoke())
                            {
                                Tms_CompRecording tms_CompRecording = new Tms_CompRecording();

                                tms_CompRecording.identity = res.Properties["Identity"].Value.ToString();
                                tms_CompRecording.description = res.Properties["Description"].Value == null ? "" : res.Properties["Description"].Value.ToString();
                                tms_CompRecording.enabled = res.Properties["Enabled"].Value.ToString() == "False" ? false : true;
                                tms_CompRecording.warnUser = res.Properties["WarnUserOnRemoval"].Value.ToString() == "False" ? false : true;
                                // Any application in ComplianceRecordingApplications is shown
                                // as "recording apps configured". The individual apps are not
                                // stored.
                                object apps = res.Properties["ComplianceRecordingApplications"].Value;
                                // For a collection, any element selects the "on" text and an empty
                                // list selects the "off" text. For a value that GetEnumerable
                                // returns null for, meaning it is not treated as a collection, a
                                // non-empty ToString selects "on".
                                if (LanguagePrimitives.GetEnumerable(apps)?.Cast<object>().Any() ?? apps.ToString() != "")
                                    tms_CompRecording.applications = Office365Checker.Properties.Language.str_AppRecording;
                                else
                                    tms_CompRecording.applications = Office365Checker.Properties.Language.str_AppRecordingOff;

                                tms_CompRecordings.Add(tms_CompRecording);
                            }
                            

                            dataObject = "Tms_CompRecordings";
                            data = JsonConvert.SerializeObject(tms_CompRecordings);

                            break;
                        }

                        // Before storing, every double quote in the JSON becomes '€' and every
                        // single quote becomes '§'. The stored text is not valid JSON until a
                        // reader reverses both. Example: {"name":"Teams"} is stored as
                        // {€name€:€Teams€}. Quotes inside values, such as app display names, are
                        // replaced too.
                        data = data.Replace('"', '€');
                        data = data.Replace("'", "§");

                        // All values go in as parameters, so the JSON and the names are not
                        // spliced into the SQL text. A null reportGUID is stored as "". Each row's
                        // content is identified by key, subKey and the objectType string set by
                        // its case, exactly as spelled there.
                        cmd = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID, @key, @subKey, @objectType, @json)";
                        DbCommand insertCommand;
                        insertCommand = new SqliteCommand(cmd, App.DBconn);
                        insertCommand.Parameters.Add(new SqliteParameter("@reportUID", reportGUID ?? ""));
                        insertCommand.Parameters.Add(new SqliteParameter("@key", service.key));
                        insertCommand.Parameters.Add(new SqliteParameter("@subKey", service.subKey));
                        insertCommand.Parameters.Add(new SqliteParameter("@objectType", dataObject));
                        insertCommand.Parameters.Add(new SqliteParameter("@json", data));
                        // Opens the shared connection only when it is not already open. It stays
                        // open after the insert, ready for the next service.
                        if (App.DBconn.State != System.Data.ConnectionState.Open)
                            App.DBconn.Open();
                        insertCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown after the runspace setup, such as a failed property read
                // or a failed insert. The log entry carries App.debugKey, the tag of the step last
                // entered (e.g. "400-20" during meeting policies), so it shows which subKey
                // failed. Rows inserted before the failure remain.
                string msg = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                using (StreamWriter sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": " + App.debugKey + " " + msg + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                myRunSpace.Close();
                ps.Dispose();
                myRunSpace.Dispose();
                return false;

            }
            finally
            {
                // Runs on success and on failure alike, so the runspace and the PowerShell object
                // are released however the try ends.
                myRunSpace.Close();
                ps.Dispose();
                myRunSpace.Dispose();
            }
            // *** Service-Ende

            return true;
        }
    }
}
