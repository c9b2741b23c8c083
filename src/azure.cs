/*
 * Collects Azure AD tenant data, mostly through the AzureAD PowerShell module and through
 * AzureGraph where that is switched on, and stores each result as JSON in the Data table. getInfo
 * opens one private runspace, puts a local folder in front of PSModulePath, imports the module and
 * signs in once, and every later PowerShell command reuses that signed-in session. It then walks
 * the services, acts only on those with key 100, and picks a section by subKey: tenant details,
 * directory roles, PIM roles, administrative units, applications or licenses. Each section fills a
 * model object, which is serialized, has its quote characters swapped and inserted with the report
 * id, key, subkey and object type. Progress is shown through App.runningInfo, and failures are
 * appended to a log file together with App.debugKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net.Http;
using System.Windows;
using Office365Checker.Properties;
using Newtonsoft.Json;
using Microsoft.Graph;
using System.IO;

namespace Office365Checker
{
    /// <summary>
    /// Has no fields of its own; settings, credentials, progress display, the debug marker and the
    /// database connection are all read from or written to members of App.
    /// </summary>
    public class Azure
    {
        /// <summary>
        /// Turns a value into a single-quoted PowerShell string literal so ids can be pasted into
        /// script text without being parsed as code or expanded as variables. The content is
        /// escaped by the PowerShell code generator, so an embedded single quote is doubled:
        /// O'Brien becomes 'O''Brien'. A null value becomes the empty literal ''.
        /// </summary>
        private static string psQuote(string value)
        {
            return "'" + System.Management.Automation.Language.CodeGeneration.EscapeSingleQuotedStringContent(value ?? "") + "'";
        }

        /// <summary>
        /// Runs every key-100 service in the order the services collection yields them and writes
        /// one Data row per service under reportGUID. Returns true once all of them are done, and
        /// false if sign-in or any later step throws. Rows inserted before a failure stay in the
        /// table because nothing here wraps the inserts in a transaction.
        /// </summary>
        public bool getInfo(string reportGUID, Services services)
        {
            AAD_Info info = new AAD_Info();
            // One runspace serves the whole run, so the imported module and the Connect-AzureAD
            // session are still there for every later Invoke on ps.
            Runspace myRunSpace = RunspaceFactory.CreateRunspace();
            myRunSpace.Open();
            PowerShell ps = PowerShell.Create();
            ps.Runspace = myRunSpace;
            // Component is the text shown as the current step; each section below replaces it with
            // its own name.
            App.runningInfo.Component = "AAD_Login";

            // The three scripts run together in one Invoke and leave the process-wide PSModulePath
            // with the local PS folder in front, so Import-Module below looks there first. This
            // Invoke sits outside the try, so an exception here is not logged and leaves getInfo
            // directly.
            ps.Runspace.SessionStateProxy.SetVariable("p", "");
            ps.AddScript("$p = [Environment]::GetEnvironmentVariable('PSModulePath')");
            ps.AddScript("$p = 'C:\\Data\\Office365Checker\\PS\\; ' + $p");
            ps.AddScript("[Environment]::SetEnvironmentVariable('PSModulePath',$p)");
            ps.Invoke();

            try
            {
                var cmd = new PSCommand();

                // Every step builds a new PSCommand and assigns it to ps.Commands, which replaces
                // the previous pipeline, so each Invoke runs only the command that was just built.
                cmd = new PSCommand();
                cmd.AddCommand("Import-Module");
                cmd.AddParameter("Name", "AzureAD");
                cmd.AddParameter("Force", true);
                // Global scope makes the module's commands visible to the scripts run later
                // through Invoke-Command in the same runspace.
                cmd.AddParameter("Scope", "Global");
                ps.Commands = cmd;
                ps.Invoke();

                cmd = new PSCommand();
                cmd.AddCommand("Connect-AzureAD");

                // With useMFA set to "0" the stored user name and password go in as a PSCredential
                // for a non-interactive sign-in. Any other value passes only the account id and
                // leaves the sign-in itself to Connect-AzureAD.
                if (App.Settings["useMFA"] == "0")
                {
                    PSCredential credObject = new PSCredential(App.userName, App.password);
                    cmd.AddParameter("Credential", credObject);
                }
                else
                {
                    cmd.AddParameter("AccountID", App.userName);
                }
                ps.Commands = cmd;
                // Sign-in has its own try so that a failed login is logged with the fixed marker
                // Logon100 rather than with App.debugKey, and no service is processed.
                try
                {
                    ps.Invoke();
                }
                catch (Exception ex)
                {
                    // The inner exception's message is added on a new line when there is one;
                    // otherwise a fixed text is appended so the log entry shows there was nothing
                    // more.
                    string returnErr = ex.Message + (ex.InnerException == null ? " -Keine zusätzlichen Infos-" : "\n" + ex.InnerException.Message);
                    // The second constructor argument true appends to the log file, so earlier
                    // entries are kept.
                    using (StreamWriter writer = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                    {
                        writer.WriteLine("-------------------------------------------------------");
                        writer.WriteLine(DateTime.Now.ToString() + ": (Logon100) " + returnErr + Environment.NewLine);
                        writer.WriteLine("-------------------------------------------------------");
                        writer.Close();
                    }
                    myRunSpace.Close();
                    ps.Dispose();
                    myRunSpace.Dispose();
                    return false;
                }

                // Services with any other key are skipped. A key-100 service whose subKey matches
                // no section below still gets a row, holding an empty JSON string and an empty
                // object type.
                foreach (var service in services)
                {
                    if (service.key == 100)
                    {
                        string generatedJson = "";
                        string objType = "";
                        // debugKey names the running section for the outer catch; each section
                        // below overwrites it with its own key, so a failure while storing the
                        // subKey 10 result is logged as 100-10.
                        App.debugKey = "100-00";

                        if (service.subKey == 0)
                        {
                            App.runningInfo.Component = "AAD_Info";
                            // Elapsed goes up by one for each section that starts, so it counts
                            // handled services.
                            App.runningInfo.Elapsed+=1d;
                            cmd = new PSCommand();
                            cmd.AddCommand("Invoke-Command");
                            // Invoke-Command with a script block lets a whole pipeline, including
                            // Select-Object, run as one command in the signed-in runspace.
                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADTenantDetail | Select-object Displayname, Street, PostalCode, City, Country,CountryLetterCode, TelephoneNumber,  MarketingNotificationEmails, PrivacyProfile"));
                            ps.Commands = cmd;
                            Collection<PSObject> psObjectInfo = ps.Invoke();

                            if (psObjectInfo != null)
                            {
                                // Only the first tenant object is read. A property whose value is
                                // null leaves the matching info field untouched rather than
                                // writing an empty string.
                                if (psObjectInfo[0].Properties["DisplayName"].Value != null) info.displayName = psObjectInfo[0].Properties["DisplayName"].Value.ToString();
                                if (psObjectInfo[0].Properties["City"].Value != null) info.city = psObjectInfo[0].Properties["City"].Value.ToString();
                                if (psObjectInfo[0].Properties["Country"].Value != null) info.country = psObjectInfo[0].Properties["Country"].Value.ToString();
                                if (psObjectInfo[0].Properties["CountryLetterCode"].Value != null) info.countryLetterCode = psObjectInfo[0].Properties["CountryLetterCode"].Value.ToString();
                                if (psObjectInfo[0].Properties["PostalCode"].Value != null) info.postalCode = psObjectInfo[0].Properties["PostalCode"].Value.ToString();
                                if (psObjectInfo[0].Properties["Street"].Value != null) info.street = psObjectInfo[0].Properties["Street"].Value.ToString();
                                if (psObjectInfo[0].Properties["TelephoneNumber"].Value != null) info.telephoneNumber = psObjectInfo[0].Properties["TelephoneNumber"].Value.ToString();

                                info.privacyContact = "";
                                info.privacyUrl = "";

                                cmd = new PSCommand();
                                cmd.AddCommand("Invoke-Command");
                                // With -All $true every user is fetched and the script returns
                                // only the count, which arrives as a single object whose
                                // BaseObject is the number.
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("(Get-AzureADUser -all $true).Count"));
                                ps.Commands = cmd;
                                Collection<PSObject> psObjectInfo2 = ps.Invoke();
                                if (psObjectInfo2 != null && psObjectInfo2[0].BaseObject != null)
                                {
                                    info.userCount = psObjectInfo2[0].BaseObject.ToString();
                                }
                            }
                            // The info object is serialized even if the queries returned nothing,
                            // so the row always exists for this subKey.
                            generatedJson = JsonConvert.SerializeObject(info);
                            objType = "AAD_Info";
                        }

                        if (service.subKey == 10)
                        {
                            App.debugKey = "100-10";
                            App.runningInfo.Component = "AAD_Roles";
                            App.runningInfo.Elapsed+=1d;

                            AAD_Roles roles = new AAD_Roles();
                            // Graph is used only when the global useGraph setting is "1" and this
                            // service also has graphEnabled set to 1; otherwise the PowerShell
                            // path below runs.
                            if (App.Settings["useGraph"] == "1" && service.graphEnabled == 1)
                            {
                                App.runningInfo.Component +=" (via MS Graph)";
                                // Wait blocks until the Graph call finishes, and an exception
                                // inside the task surfaces here and is caught by the outer catch.
                                // The same roles object is then serialized below.
                                AzureGraph.getAdmins(roles).Wait();
                            }
                            else
                            {
                                cmd = new PSCommand();
                                cmd.AddCommand("Invoke-Command");
                                // Lists the directory roles; one role entry is built for each
                                // returned object, and each then needs one more call for its
                                // members.
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADDirectoryRole |Select-Object DisplayName, Description, ObjectID, ObjectType"));
                                ps.Commands = cmd;
                                Collection<PSObject> psObject = ps.Invoke();

                                if (psObject != null)
                                {
                                    foreach (PSObject member in psObject)
                                    {
                                        AAD_Role memberInfo = new AAD_Role();
                                        // PowerShell property lookups ignore case, so Displayname
                                        // finds the DisplayName property. These three values are
                                        // converted with ToString without a null check.
                                        memberInfo.displayName = member.Properties["Displayname"].Value.ToString();
                                        memberInfo.description = member.Properties["Description"].Value.ToString();
                                        memberInfo.objectId = member.Properties["ObjectId"].Value.ToString();

                                        int cnt = 0;
                                        cmd = new PSCommand();
                                        cmd.AddCommand("Invoke-Command");
                                        // The object id goes in through psQuote, so it reaches the
                                        // cmdlet as one literal argument.
                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADDirectoryRoleMember -ObjectId " + psQuote(memberInfo.objectId)));
                                        ps.Commands = cmd;

                                        AAD_RoleMembers users = new AAD_RoleMembers();
                                        Collection<PSObject> psObjectDetails = ps.Invoke();
                                        // A role with no members still gets one entry: a count
                                        // line whose givenName is "0".
                                        if (psObjectDetails.Count != 0)
                                        {
                                            foreach (PSObject memberDetail in psObjectDetails)
                                            {
                                                // Group members are expanded one level deep: the
                                                // group's members are piped through Get-AzureADUser
                                                // and reported as users, while nested groups are not
                                                // followed.
                                                if (memberDetail.Properties["ObjectType"].Value.ToString() == "Group")
                                                {
                                                    // Clear empties the same PSCommand object, which
                                                    // drops the role-member command before the group
                                                    // query is added to it.
                                                    cmd.Clear();
                                                    cmd.AddCommand("Invoke-Command");
                                                    cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADGroupMember -ObjectId " + psQuote(memberDetail.Properties["ObjectId"].Value.ToString()) + " |Get-AzureADUser |Select-Object DisplayName, GivenName, Surname, Mail "));
                                                    ps.Commands = cmd;
                                                    Collection<PSObject> psObjectUsers = ps.Invoke();
                                                    if (psObjectUsers.Count != 0)
                                                    {
                                                        // adminCountOnly switches between listing every user
                                                        // and adding a single count entry. For a group the
                                                        // count goes into givenName, and the display name is
                                                        // marked "(Group)".
                                                        if (!App.adminCountOnly)
                                                        {
                                                            foreach (PSObject psUser in psObjectUsers)
                                                            {
                                                                AAD_User tempUser = new AAD_User();
                                                                if (psUser != null)
                                                                {
                                                                    tempUser.displayName = (psUser.Properties["DisplayName"].Value == null ? "" : psUser.Properties["DisplayName"].Value.ToString());
                                                                    tempUser.givenName = (psUser.Properties["givenname"].Value == null ? "" : psUser.Properties["givenname"].Value.ToString());
                                                                    tempUser.surname = (psUser.Properties["surname"].Value == null ? "" : psUser.Properties["surname"].Value.ToString());
                                                                    tempUser.email = (psUser.Properties["mail"].Value == null ? "" : psUser.Properties["mail"].Value.ToString());
                                                                }
                                                                // The entry is added even when psUser is null, in
                                                                // which case its fields keep their defaults.
                                                                users.Add(tempUser);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            AAD_User tempUser = new AAD_User();
                                                            tempUser.displayName = Office365Checker.Properties.Language.str_count + " (Group)";
                                                            tempUser.givenName = psObjectUsers.Count.ToString();
                                                            users.Add(tempUser);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // An empty group still produces a "(Group)" count
                                                        // entry with "0", whatever adminCountOnly says.
                                                        AAD_User tempUser = new AAD_User();
                                                        tempUser.displayName = Office365Checker.Properties.Language.str_count + " (Group)";
                                                        tempUser.givenName = "0";
                                                        users.Add(tempUser);
                                                    }
                                                }
                                                else
                                                {
                                                    // Direct members that are not groups. In list mode
                                                    // users get their names and mail, and any other
                                                    // object type gets its type name stored in
                                                    // givenName.
                                                    if (!App.adminCountOnly)
                                                    {
                                                        AAD_User tempUser = new AAD_User();
                                                        tempUser.displayName = (memberDetail.Properties["DisplayName"].Value == null ? "" : memberDetail.Properties["DisplayName"].Value.ToString());
                                                        if (memberDetail.Properties["ObjectType"].Value.ToString() == "User")
                                                        {
                                                            tempUser.givenName = (memberDetail.Properties["givenname"].Value == null ? "" : memberDetail.Properties["givenname"].Value.ToString());
                                                            tempUser.surname = (memberDetail.Properties["surname"].Value == null ? "" : memberDetail.Properties["surname"].Value.ToString());
                                                            tempUser.email = (memberDetail.Properties["mail"].Value == null ? "" : memberDetail.Properties["mail"].Value.ToString());
                                                        }
                                                        else
                                                            tempUser.givenName = (memberDetail.Properties["ObjectType"].Value == null ? "" : memberDetail.Properties["ObjectType"].Value.ToString());
                                                        users.Add(tempUser);
                                                    }
                                                    else
                                                    {
                                                        // cnt counts only direct non-group members; members
                                                        // reached through groups are counted in the separate
                                                        // "(Group)" entries instead.
                                                        cnt++;
                                                    }
                                                }
                                            }
                                            // Example in count mode: a role with two direct users
                                            // and one group of five gets a "(Group)" entry with 5,
                                            // added while looping, and then this count entry with
                                            // 2.
                                            if (App.adminCountOnly)
                                            {
                                                AAD_User tempUser = new AAD_User();
                                                tempUser.displayName = Office365Checker.Properties.Language.str_count;
                                                tempUser.givenName = cnt.ToString();
                                                users.Add(tempUser);
                                            }
                                        }
                                        else
                                        {
                                            AAD_User tempUser = new AAD_User();
                                            tempUser.displayName = Office365Checker.Properties.Language.str_count;
                                            tempUser.givenName = "0";
                                            users.Add(tempUser);
                                        }
                                        // The members list is attached and the role added only
                                        // after all of its members have been processed.
                                        memberInfo.members = users;
                                        roles.Add(memberInfo);
                                    }
                                }
                            }
                            generatedJson = JsonConvert.SerializeObject(roles);
                            objType = "AAD_Roles";
                        }
                        if (service.subKey == 12)
                        {
                            App.debugKey = "100-12";
                            App.runningInfo.Component = "AAD_PIMRoles";
                            App.runningInfo.Elapsed+=1d;

                            AAD_PIMRoles PIMroles = new AAD_PIMRoles();
                            // Same Graph switch as for roles: both the setting and the service
                            // flag must be 1.
                            if (App.Settings["useGraph"] == "1" && service.graphEnabled == 1)
                            {
                                App.runningInfo.Component +=" (via MS Graph)";
                                AzureGraph.getPIMRoles(PIMroles).Wait();
                            }
                            else
                            {
                                string rscID = "";
                                // The PowerShell path for PIM roles needs the preview cmdlets and
                                // runs only with useAADPreview set to "1". Otherwise the result is
                                // a single placeholder role with id "0" carrying the preview
                                // notice.
                                if (App.Settings["useAADPreview"] == "1")
                                {
                                    cmd = new PSCommand();
                                    cmd.AddCommand("Invoke-Command");
                                    cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADTenantDetail"));
                                    ps.Commands = cmd;
                                    Collection<PSObject> baseTenant = ps.Invoke();
                                    if (baseTenant != null)
                                    {
                                        // The tenant's ObjectId serves as the resource id for the
                                        // aadRoles provider in both PIM queries below.
                                        rscID = baseTenant[0].Properties["ObjectId"].Value.ToString();
                                        cmd = new PSCommand();
                                        cmd.AddCommand("Invoke-Command");
                                        // First every role definition is loaded into PIMroles,
                                        // each with an empty assignment list, so assignments can
                                        // be attached to their role by id afterwards.
                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADMSPrivilegedRoleDefinition -ProviderId aadRoles -ResourceId " + psQuote(rscID)));
                                        ps.Commands = cmd;
                                        foreach (PSObject member in ps.Invoke())
                                        {
                                            AAD_PIMRole singleRole = new AAD_PIMRole();
                                            // These checks look for the property itself being
                                            // absent, not for a null value.
                                            singleRole.id = (member.Properties["ID"] == null ? "" : member.Properties["ID"].Value.ToString());
                                            singleRole.displayName = (member.Properties["DisplayName"] == null ? "" : member.Properties["DisplayName"].Value.ToString());
                                            singleRole.assignments = new AAD_PIMAssignments();
                                            PIMroles.Add(singleRole);
                                        }
                                        cmd = new PSCommand();
                                        cmd.AddCommand("Invoke-Command");
                                        // Second query: all PIM assignments for the tenant, each
                                        // of which refers to a role definition and a subject.
                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADMSPrivilegedRoleAssignment -ProviderId aadRoles -ResourceId " + psQuote(rscID)));
                                        ps.Commands = cmd;
                                        Collection<PSObject> psObject = ps.Invoke();

                                        // With no assignments at all, the role definitions just
                                        // loaded are discarded and replaced by one placeholder
                                        // role with id "0" carrying the no-PIM notice.
                                        if (psObject.Count > 0)
                                        {
                                            foreach (PSObject member in psObject)
                                            {
                                                AAD_PIMAssignment assignment = new AAD_PIMAssignment();
                                                assignment.id = (member.Properties["Id"] == null ? "" : member.Properties["Id"].Value.ToString());
                                                assignment.roleDefinitionId = (member.Properties["RoleDefinitionId"] == null ? "" : member.Properties["RoleDefinitionId"].Value.ToString());
                                                assignment.subjectId = (member.Properties["SubjectId"] == null ? "" : member.Properties["SubjectId"].Value.ToString());
                                                // Start and end dates are checked for a null value
                                                // rather than for a missing property, so an absent
                                                // date is stored as "".
                                                assignment.startDateTime = (member.Properties["StartDateTime"].Value == null ? "" : member.Properties["StartDateTime"].Value.ToString());
                                                assignment.endDateTime = (member.Properties["EndDateTime"].Value == null ? "" : member.Properties["EndDateTime"].Value.ToString());
                                                assignment.assignmentState = (member.Properties["AssignmentState"] == null ? "" : member.Properties["AssignmentState"].Value.ToString());
                                                assignment.memberType = (member.Properties["MemberType"] == null ? "" : member.Properties["MemberType"].Value.ToString());

                                                // Every assignment gets a members list before its
                                                // subject is looked up, so it holds a list even when
                                                // no case below adds to it.
                                                assignment.members = new AAD_RoleMembers();

                                                //find normal user
                                                cmd = new PSCommand();
                                                cmd.AddCommand("Invoke-Command");
                                                // Resolves the assignment's subject to find out its
                                                // object type. Only ServicePrincipal, User and Group
                                                // are handled. Any other type, or a deleted subject,
                                                // leaves the members list empty.
                                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADObjectByObjectId -ObjectIds " + psQuote(assignment.subjectId)));
                                                ps.Commands = cmd;
                                                Collection<PSObject> psObjectDetails = ps.Invoke();

                                                // The null-conditional chain makes an empty lookup
                                                // result switch on null, which matches none of the
                                                // cases.
                                                switch (psObjectDetails.FirstOrDefault()?.Properties["ObjectType"].Value.ToString())
                                                {
                                                    case "ServicePrincipal":
                                                        AAD_User SPuser = new AAD_User();
                                                        // A service principal is shown by its application
                                                        // display name, with surname marking its type.
                                                        SPuser.displayName = psObjectDetails[0].Properties["AppDisplayName"].Value.ToString();
                                                        SPuser.surname = "ServicePrincipal";
                                                        assignment.members.Add(SPuser);
                                                        break;
                                                    case "User":
                                                        //Userassignment
                                                        cmd = new PSCommand();
                                                        cmd.AddCommand("Invoke-Command");
                                                        // The subject is loaded again as a user to read its
                                                        // names and mail.
                                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADUser -ObjectId " + psQuote(assignment.subjectId)));
                                                        ps.Commands = cmd;
                                                        foreach (PSObject psUser in ps.Invoke())
                                                        {
                                                            AAD_User user = new AAD_User();
                                                            if (!App.adminCountOnly)
                                                            {
                                                                user.displayName = (psUser.Properties["DisplayName"].Value == null ? "" : psUser.Properties["DisplayName"].Value.ToString());
                                                                user.givenName = (psUser.Properties["givenname"].Value == null ? "" : psUser.Properties["givenname"].Value.ToString());
                                                                user.surname = (psUser.Properties["surname"].Value == null ? "" : psUser.Properties["surname"].Value.ToString());
                                                                user.email = (psUser.Properties["mail"].Value == null ? "" : psUser.Properties["mail"].Value.ToString());
                                                            }
                                                            else
                                                            {
                                                                user.displayName = Office365Checker.Properties.Language.str_count;
                                                                // In count mode a user assignment counts as one, and
                                                                // the number goes into surname here, whereas the
                                                                // AAD_Roles section puts counts in givenName.
                                                                user.surname = "1";
                                                            }
                                                            assignment.members.Add(user);
                                                        }
                                                        break;
                                                    case "Group":
                                                        //Is Group?
                                                        cmd = new PSCommand();
                                                        cmd.AddCommand("Invoke-Command");
                                                        // Group members are listed directly, without piping
                                                        // through Get-AzureADUser, so non-user members
                                                        // appear as well and may lack names or mail.
                                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADGroupMember -ObjectId " + psQuote(assignment.subjectId)));
                                                        ps.Commands = cmd;
                                                        Collection<PSObject> psObjectPIMUsers = ps.Invoke();
                                                        if (App.adminCountOnly)
                                                        {
                                                            AAD_User user = new AAD_User();
                                                            // In count mode the group's member count goes into
                                                            // surname; the label is str_count followed directly
                                                            // by "Group".
                                                            user.displayName = Office365Checker.Properties.Language.str_count + "Group";
                                                            user.surname = psObjectPIMUsers.Count.ToString();
                                                            assignment.members.Add(user);
                                                        }
                                                        else
                                                        {
                                                            foreach (PSObject psUser in psObjectPIMUsers)
                                                            {
                                                                AAD_User user = new AAD_User();
                                                                user.displayName = (psUser.Properties["DisplayName"].Value == null ? "" : psUser.Properties["DisplayName"].Value.ToString());
                                                                user.givenName = (psUser.Properties["givenname"].Value == null ? "" : psUser.Properties["givenname"].Value.ToString());
                                                                user.surname = (psUser.Properties["surname"].Value == null ? "" : psUser.Properties["surname"].Value.ToString());
                                                                user.email = (psUser.Properties["mail"].Value == null ? "" : psUser.Properties["mail"].Value.ToString());
                                                                assignment.members.Add(user);
                                                            }
                                                        }
                                                        break;
                                                }
                                                // The assignment is attached to the role definition
                                                // whose id equals its roleDefinitionId. If no role
                                                // matches, First throws, the empty catch swallows it
                                                // and the assignment is left out of the result.
                                                try
                                                {
                                                    //attach assignment
                                                    PIMroles.Where(obj => obj.id == assignment.roleDefinitionId).First().assignments.Add(assignment);
                                                }
                                                catch { }
                                            }
                                        }
                                        else
                                        {
                                            // Clear runs first, so the placeholder is the only
                                            // entry in the list.
                                            PIMroles.Clear();
                                            AAD_PIMRole singleRole = new AAD_PIMRole();
                                            singleRole.id = "0";
                                            singleRole.displayName = Office365Checker.Properties.Language.str_noPIM;
                                            PIMroles.Add(singleRole);
                                        }
                                    }
                                }
                                else
                                {
                                    AAD_PIMRole singleRole = new AAD_PIMRole();
                                    singleRole.id = "0";
                                    singleRole.displayName = Office365Checker.Properties.Language.str_AUPreview;
                                    PIMroles.Add(singleRole);
                                }
                                //Cleanup empty roles
                                try {
                                    // ToList takes a snapshot of the roles with no assignments
                                    // before removing them, because removing items while the Where
                                    // query is still being enumerated would throw. Any exception
                                    // here leaves the list as it stands.
                                    foreach (AAD_PIMRole obj in PIMroles.Where(p => p.assignments.Count == 0).ToList())
                                        PIMroles.Remove(obj);
                                }catch { }
                            }
                            // The roles are serialized whichever path filled them, including the
                            // placeholder cases.
                            generatedJson = JsonConvert.SerializeObject(PIMroles);
                            objType = "AAD_PIMRoles";
                        }
                        if (service.subKey == 15)
                        {
                            App.debugKey = "100-15";
                            App.runningInfo.Component = "AAD_AdminUnits";
                            App.runningInfo.Elapsed+=1d;

                            AAD_AdminUnits adminUnits = new AAD_AdminUnits();
                            // Same Graph switch as the other sections.
                            if (App.Settings["useGraph"] == "1" && service.graphEnabled == 1)
                            {
                                App.runningInfo.Component +=" (via MS Graph)";
                                AzureGraph.getAdminUnits(adminUnits).Wait();
                            }
                            else
                            {
                                cmd = new PSCommand();
                                cmd.AddCommand("Invoke-Command");
                                // Lists the administrative units; with the preview setting each
                                // unit then needs several more calls.
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADMSAdministrativeUnit"));
                                ps.Commands = cmd;
                                Collection<PSObject> psObject = ps.Invoke();
                                if (psObject != null)
                                {
                                    foreach (PSObject member in psObject)
                                    {
                                        //Basic Information
                                        AAD_AdminUnit singleAdminUnit = new AAD_AdminUnit();
                                        // DisplayName is converted with ToString without a null
                                        // check, unlike the fields after it.
                                        singleAdminUnit.displayName = member.Properties["DisplayName"].Value.ToString();
                                        singleAdminUnit.description = (member.Properties["Description"].Value == null ? "" : member.Properties["Description"].Value.ToString());
                                        singleAdminUnit.id = (member.Properties["ID"] == null ? "" : member.Properties["ID"].Value.ToString());
                                        singleAdminUnit.isMembershipRestricted = (member.Properties["IsMembershipRestricted"] == null ? "" : member.Properties["IsMembershipRestricted"].Value.ToString());
                                        // These three fields check both that the property exists
                                        // and that its value is not null, so either case gives "".
                                        singleAdminUnit.membershipRule = (member.Properties["MembershipRule"] == null || member.Properties["MembershipRule"].Value == null ? "" : member.Properties["MembershipRule"].Value.ToString());
                                        singleAdminUnit.membershipRuleProcessingState = (member.Properties["MembershipRuleProcessingState"] == null || member.Properties["MembershipRuleProcessingState"].Value == null ? "" : member.Properties["MembershipRuleProcessingState"].Value.ToString());
                                        singleAdminUnit.membershipType = (member.Properties["MembershipType"] == null || member.Properties["MembershipType"].Value == null ? "" : member.Properties["MembershipType"].Value.ToString());

                                        // With useAADPreview "1", each unit gets two sections in
                                        // its list: member counts for users, groups and devices,
                                        // and then the scoped role holders.
                                        if (App.Settings["useAADPreview"] == "1")
                                        {
                                            //Detailed Information
                                            AAD_AppPermission memberSection = new AAD_AppPermission();
                                            memberSection.name = Office365Checker.Properties.Language.str_member;
                                            AAD_AppRole memCnt = new AAD_AppRole();
                                            AAD_AppRoles roles = new AAD_AppRoles();
                                            
                                            //UserRoles
                                            cmd = new PSCommand();
                                            cmd.AddCommand("Invoke-Command");
                                            // Each count lists all members of the unit again and
                                            // keeps those whose OdataType ends in .user, so a unit
                                            // costs three member listings. When nothing matches,
                                            // the expression's Count gives 0, which is still
                                            // returned as a value.
                                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("(Get-AzureADMSAdministrativeUnitMember -Id " + psQuote(singleAdminUnit.id) + "| Where-Object {$_.OdataType -like \"*.user\"}).Count"));
                                            ps.Commands = cmd;
                                            Collection<PSObject> AUmembers = ps.Invoke();
                                            if (AUmembers != null)
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_usercount;
                                                // The count arrives as the first returned object and
                                                // is stored as text in description, with the label
                                                // in name.
                                                memCnt.description = AUmembers[0].ToString();
                                            }
                                            else
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_usercount;
                                                memCnt.description = "0";
                                            }
                                            roles.Add(memCnt);

                                            //GroupRoles
                                            memCnt = new AAD_AppRole();
                                            cmd = new PSCommand();
                                            cmd.AddCommand("Invoke-Command");
                                            // Same query as above, filtered to group members.
                                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("(Get-AzureADMSAdministrativeUnitMember -Id " + psQuote(singleAdminUnit.id) + "| Where-Object {$_.OdataType -like \"*.group\"}).Count"));
                                            ps.Commands = cmd;
                                            AUmembers = ps.Invoke();
                                            if (AUmembers != null)
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_Groups;
                                                memCnt.description = AUmembers[0].ToString();
                                            }
                                            else
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_Groups;
                                                memCnt.description = "0";
                                            }
                                            roles.Add(memCnt);

                                            //DeviceRoles
                                            memCnt = new AAD_AppRole();
                                            cmd = new PSCommand();
                                            cmd.AddCommand("Invoke-Command");
                                            // Same query again, filtered to device members.
                                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("(Get-AzureADMSAdministrativeUnitMember -Id " + psQuote(singleAdminUnit.id) + "| Where-Object {$_.OdataType -like \"*.device\"}).Count"));
                                            ps.Commands = cmd;
                                            AUmembers = ps.Invoke();
                                            if (AUmembers != null)
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_devices;
                                                memCnt.description = AUmembers[0].ToString();
                                            }
                                            else
                                            {
                                                memCnt.name = Office365Checker.Properties.Language.str_devices;
                                                memCnt.description = "0";
                                            }
                                            roles.Add(memCnt);

                                            // The member section goes into a new list first, so it
                                            // always comes before the admin section.
                                            memberSection.roles = roles;
                                            AAD_AppPermissions list = new AAD_AppPermissions();
                                            singleAdminUnit.list = list;
                                            singleAdminUnit.list.Add(memberSection);

                                            AAD_AppPermission adminSection = new AAD_AppPermission();
                                            adminSection.name = Office365Checker.Properties.Language.str_Admins;

                                            //Roles/admins
                                            cmd = new PSCommand();
                                            cmd.AddCommand("Invoke-Command");
                                            // Lists the unit's scoped role memberships, one object
                                            // for each holder of each role.
                                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADMSScopedRoleMembership -Id " + psQuote(singleAdminUnit.id)));
                                            ps.Commands = cmd;
                                            Collection<PSObject> AUScopedMembers = ps.Invoke();
                                            
                                            AAD_AppRoles adminRoles = new AAD_AppRoles();
                                            // A unit without scoped roles gets one entry named
                                            // "none defined" with an empty description.
                                            if (AUScopedMembers.Count == 0)
                                            {
                                                AAD_AppRole memberRole = new AAD_AppRole();
                                                memberRole.name = "none defined";
                                                memberRole.description = "";
                                                adminRoles.Add(memberRole);
                                            }
                                            else
                                            {
                                                foreach (PSObject scpMem in AUScopedMembers)
                                                {
                                                    // RoleId is resolved to the role's display name
                                                    // below, which costs one extra call for each
                                                    // membership.
                                                    string adminRole = scpMem.Properties["RoleId"].Value.ToString();
                                                    string adminPerson = "";
                                                    if (!App.adminCountOnly)
                                                    {
                                                        // The member text is cut down to a substring by
                                                        // fixed offsets.
                                                        adminPerson = scpMem.Properties["RoleMemberInfo"].Value.ToString();
                                                        adminPerson = adminPerson.Substring(27, adminPerson.Length - 30);
                                                    }
                                                    else
                                                        adminPerson = "1";

                                                    cmd = new PSCommand();
                                                    cmd.AddCommand("Invoke-Command");
                                                    cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADDirectoryRole -ObjectId " + psQuote(adminRole)));
                                                    ps.Commands = cmd;
                                                    Collection<PSObject> directoryRole = ps.Invoke();
                                                    // Only the first returned role object is read for
                                                    // its display name.
                                                    string adminDisplayName = directoryRole[0].Properties["DisplayName"].Value.ToString();

                                                    AAD_AppRole memberRole = new AAD_AppRole();
                                                    // name holds the person, or "1" in count mode, and
                                                    // description holds the role's display name.
                                                    memberRole.name = adminPerson;
                                                    memberRole.description = adminDisplayName;
                                                    adminRoles.Add(memberRole);
                                                }

                                            }
                                            adminSection.roles = adminRoles;
                                            singleAdminUnit.list.Add(adminSection);
                                        }
                                        else
                                        {
                                            // Without the preview cmdlets both sections are still
                                            // built, each with a single entry carrying the preview
                                            // notice, so the unit keeps the same two-section
                                            // shape.
                                            AAD_AppPermission memberSection = new AAD_AppPermission();
                                            memberSection.name = Office365Checker.Properties.Language.str_member;
                                            AAD_AppRole memCnt = new AAD_AppRole();
                                            memCnt.name = Office365Checker.Properties.Language.str_selection2;
                                            memCnt.description = Office365Checker.Properties.Language.str_AUPreview;
                                            AAD_AppRoles roles = new AAD_AppRoles();
                                            memberSection.roles = roles;
                                            memberSection.roles.Add(memCnt);
                                            AAD_AppPermissions list = new AAD_AppPermissions();
                                            singleAdminUnit.list = list;
                                            singleAdminUnit.list.Add(memberSection);

                                            AAD_AppPermission adminSection = new AAD_AppPermission();
                                            adminSection.name = Office365Checker.Properties.Language.str_Admins;
                                            memCnt = new AAD_AppRole();
                                            memCnt.name = Office365Checker.Properties.Language.str_selection2;
                                            memCnt.description = Office365Checker.Properties.Language.str_AUPreview;
                                            AAD_AppRoles adminRoles = new AAD_AppRoles();
                                            adminSection.roles = adminRoles;
                                            adminSection.roles.Add(memCnt);
                                            singleAdminUnit.list.Add(adminSection);
                                        }
                                        adminUnits.Add(singleAdminUnit);
                                    }
                                }
                            }
                            generatedJson = JsonConvert.SerializeObject(adminUnits);
                            // The stored object type is the singular AAD_AdminUnit.
                            objType = "AAD_AdminUnit";
                        }
                        if (service.subKey == 20)
                        {
                            App.debugKey = "100-20";
                            App.runningInfo.Component = "AAD_Apps";
                            App.runningInfo.Elapsed+=1d;

                            AAD_Apps aads = new AAD_Apps();
                            if (App.Settings["useGraph"] == "1" && service.graphEnabled == 1)                        {
                                App.runningInfo.Component +=" (via MS Graph)";
                                AzureGraph.getAADApps(aads).Wait();
                            }
                            else
                            {
                                cmd = new PSCommand();
                                cmd.AddCommand("Invoke-Command");
                                // Every application is fetched with its display name, object id
                                // and permission-related properties in a single query.
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADApplication -All $true |Select-Object DisplayName,ObjectID, Oauth2Permissions, RequiredResourceAccess "));
                                ps.Commands = cmd;
                                Collection<PSObject> psObject = ps.Invoke();
                                if (psObject != null)
                                {
                                    // The total is taken once, so the progress text below can show
                                    // a position out of a fixed count.
                                    var totalCount = psObject.Count();
                                    string myCount = totalCount.ToString();
                                    int pos = 0;
                                    foreach (PSObject member in psObject)
                                    {
                                        pos += 1;
                                        // Example: the third of 40 applications shows "AAD_Apps (3
                                        // / 40)".
                                        App.runningInfo.Component = "AAD_Apps (" + pos.ToString() + " / " + myCount + ")";
                                        AAD_App singleApp = new AAD_App();
                                        // The app is added to the list before it is filled; the
                                        // list holds the same object, so later changes still end
                                        // up in the JSON.
                                        aads.Add(singleApp);
                                        //New Flat requiredPermissions List
                                        AAD_AppPermissions reqPerm = new AAD_AppPermissions();
                                        singleApp.permissions = reqPerm;

                                        //Basic Information
                                        singleApp.name = member.Properties["DisplayName"].Value.ToString();
                                        singleApp.id = member.Properties["ObjectId"].Value.ToString();

                                        // Owner lookup costs one call for each app and is skipped
                                        // in count mode, where the owner is shown as "--".
                                        if (!App.adminCountOnly)
                                        {
                                            //Owner
                                            cmd = new PSCommand();
                                            cmd.AddCommand("Invoke-Command");
                                            cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADApplicationOwner -ObjectID " + psQuote(member.Properties["ObjectId"].Value.ToString())));
                                            ps.Commands = cmd;
                                            Collection<PSObject> ownerObject = ps.Invoke();
                                            // Only the first owner's display name is kept; an app
                                            // with no owners leaves owner unset.
                                            if (ownerObject.Count != 0)
                                                if (ownerObject[0].Properties["DisplayName"] != null)
                                                    singleApp.owner = ownerObject[0].Properties["DisplayName"].Value.ToString();
                                        }
                                        else
                                            singleApp.owner = "--";

                                        //Requested Permissions (Resource and Permission)

                                        //Each ResourceAppId -> Exactly one Enterprise Application (whos object is not included in the application) -> Which exposes RBAC

                                        //foreach Required Resource Access
                                        foreach (PSPropertyInfo rows in member.Properties)
                                        {
                                            // Of all the properties only RequiredResourceAccess is
                                            // processed; each of its rows names one resource API
                                            // and the permissions requested from it.
                                            if (rows.Name == "RequiredResourceAccess")
                                            {
                                                // requiredAccess and requiredAccessRows hold the same
                                                // RequiredResourceAccess value. accessIndex indexes requiredAccess
                                                // in step with the enumeration of requiredAccessRows, so both
                                                // refer to the same resource entry.
                                                dynamic requiredAccess = rows.Value;
                                                dynamic requiredAccessRows = rows.Value;
                                                //AppRoles && OAuth2Permissions

                                                int accessIndex = 0;
                                                // Each row becomes one permission section in the
                                                // app's flat list, added before its name and roles
                                                // are filled in.
                                                foreach (var row in requiredAccessRows)
                                                {
                                                    AAD_AppPermission SubReqPerm = new AAD_AppPermission();
                                                    reqPerm.Add(SubReqPerm);
                                                    AAD_AppRoles SubAppRoles = new AAD_AppRoles();
                                                    SubReqPerm.roles = SubAppRoles;
                                                    if (requiredAccess.Count != 0)
                                                    {
                                                        cmd = new PSCommand();
                                                        cmd.AddCommand("Invoke-Command");
                                                        // Service principals are filtered on the client
                                                        // after fetching all of them, and this is done twice
                                                        // for each requested resource, which makes this the
                                                        // slowest part of the run on large tenants.
                                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADServicePrincipal -All $true |Where Appid -eq " +
                                                            psQuote((string)requiredAccess[accessIndex].ResourceAppId) + " |select-Object DisplayName, ObjectId"));
                                                        ps.Commands = cmd;
                                                        Collection<PSObject> resourcePrincipal = ps.Invoke();
                                                        if (resourcePrincipal.Count > 0)
                                                        {
                                                            //Resource Principal
                                                            SubReqPerm.name = resourcePrincipal[0].Properties["DisplayName"].Value.ToString();
                                                            SubReqPerm.id = resourcePrincipal[0].Properties["ObjectId"].Value.ToString();
                                                            SubReqPerm.id = requiredAccess[accessIndex].ResourceAppId;
                                                        }
                                                        else
                                                        {
                                                            // When no service principal has this app id, the
                                                            // section is named "unknown ServicePrincipal" but
                                                            // keeps the resource app id, and the permission
                                                            // lookup below still runs.
                                                            SubReqPerm.name = "unknown ServicePrincipal";
                                                            SubReqPerm.id = requiredAccess[accessIndex].ResourceAppId;
                                                        }

                                                        //Resource Permissions / Delegated/Application
                                                        cmd = new PSCommand();
                                                        cmd.AddCommand("Invoke-Command");
                                                        // Same scan as above, this time keeping the
                                                        // principal's AppRoles and OAuth2Permissions for
                                                        // resolving the requested permission ids.
                                                        cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADServicePrincipal -All $true |Where Appid -eq " +
                                                            psQuote((string)requiredAccess[accessIndex].ResourceAppId) + " |select-Object AppRoles, OAuth2Permissions"));
                                                        ps.Commands = cmd;
                                                        Collection<PSObject> principalPermissions = ps.Invoke();
                                                        //Application PERMISSIONS
                                                        if (principalPermissions.Count > 0)
                                                        {
                                                            //AppRoles
                                                            dynamic principalAppRoles = principalPermissions[0].Properties["AppRoles"];
                                                            // The principal's app roles are copied into Graph
                                                            // AppRole models so they can be searched by Id with
                                                            // LINQ below.
                                                            List<Microsoft.Graph.Models.AppRole> appRoles = new List<Microsoft.Graph.Models.AppRole>();
                                                            foreach (var principalAppRole in principalAppRoles.Value)
                                                                appRoles.Add(new Microsoft.Graph.Models.AppRole { Id = new Guid(principalAppRole.Id), Value = principalAppRole.Value, DisplayName = principalAppRole.DisplayName });

                                                            //OAuth2Permissions
                                                            dynamic Oauth2p = principalPermissions[0].Properties["OAuth2Permissions"];

                                                            //Each Permission Requested?
                                                            foreach (var permission in requiredAccessRows[accessIndex].ResourceAccess)
                                                            {
                                                                // Each requested permission gets an entry that is
                                                                // added first and then filled. An exception anywhere
                                                                // in this block adds a further entry marked "unknown
                                                                // API".
                                                                try
                                                                {
                                                                    AAD_AppRole SubAppRoleP = new AAD_AppRole();
                                                                    SubAppRoles.Add(SubAppRoleP);
                                                                    string permissionId = permission.Id;

                                                                    // Type "Role" means an application permission looked
                                                                    // up among the app roles; any other type is taken as
                                                                    // a delegated scope and looked up among the OAuth2
                                                                    // permissions.
                                                                    if (permission.Type == "Role")
                                                                    {
                                                                        // Matching is a substring test on the GUID's string
                                                                        // form. Only the first match is used. No match makes
                                                                        // matches[0] throw, which leads to the "unknown" entry.
                                                                        List<Microsoft.Graph.Models.AppRole> matches = appRoles.Where(t => t.Id.ToString().Contains(permissionId)).ToList();
                                                                        SubAppRoleP.description = matches[0].Value;
                                                                        SubAppRoleP.id = matches[0].Id.ToString();
                                                                        SubAppRoleP.name = matches[0].DisplayName;
                                                                        SubAppRoleP.type = "Application";
                                                                    }
                                                                    else
                                                                    {
                                                                        // Scopes are matched by equal Id. If none matches,
                                                                        // the entry stays in the list with its fields unset,
                                                                        // and if several match, the last one wins.
                                                                        foreach (var scope in Oauth2p.Value)
                                                                        {
                                                                            if (scope.Id == permissionId)
                                                                            {
                                                                                SubAppRoleP.description = scope.Value;
                                                                                SubAppRoleP.id = scope.Id;
                                                                                SubAppRoleP.name = scope.UserConsentDisplayName;
                                                                                SubAppRoleP.type = "Delegated";
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                    AAD_AppRole SubAppRoleP = new AAD_AppRole();
                                                                    SubAppRoles.Add(SubAppRoleP);

                                                                    SubAppRoleP.description = "unknown";
                                                                    SubAppRoleP.id = "x-x-x";
                                                                    SubAppRoleP.name = "unknown API";
                                                                }

                                                            }
                                                        }
                                                        else
                                                        {
                                                            // When no service principal matches, the resource
                                                            // gets one entry marked "unknown Permission" in
                                                            // place of its requested permissions.
                                                            AAD_AppRole SubAppRoleP = new AAD_AppRole();
                                                            SubAppRoles.Add(SubAppRoleP);

                                                            SubAppRoleP.description = "unknown";
                                                            SubAppRoleP.id = "x-x-x";
                                                            SubAppRoleP.name = "unknown Permission";
                                                        }
                                                    }
                                                    // accessIndex moves on after every row, so
                                                    // requiredAccess[accessIndex] keeps pointing at the
                                                    // row being enumerated.
                                                    accessIndex += 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            generatedJson = JsonConvert.SerializeObject(aads);
                            objType = "AAD_Apps";
                        }
                        if (service.subKey == 30)
                        {

                            App.debugKey = "100-30";
                            App.runningInfo.Component = "AAD_Licenses";
                            App.runningInfo.Elapsed+=1d;

                            AAD_Licenses lics = new AAD_Licenses();
                            // Same Graph switch as the other sections.
                            if (App.Settings["useGraph"] == "1" && service.graphEnabled == 1)
                            {
                                App.runningInfo.Component +=" (via MS Graph)";
                                AzureGraph.getLicenses(lics).Wait();
                            }
                            else
                            {
                                cmd = new PSCommand();
                                cmd.AddCommand("Invoke-Command");
                                // -ExpandProperty PrepaidUnits puts the prepaid unit fields, such
                                // as Enabled, on the output objects themselves, and the selected
                                // SKU fields are added to them, so both can be read at the top
                                // level below.
                                cmd.AddParameter("ScriptBlock", ScriptBlock.Create("Get-AzureADSubscribedSku | Select SkuPartNumber, ConsumedUnits, ObjectID -ExpandProperty PrepaidUnits"));
                                ps.Commands = cmd;
                                Collection<PSObject> psObject = ps.Invoke();
                                if (psObject != null)
                                {
                                    foreach (PSObject member in psObject)
                                    {
                                        AAD_License singleLic = new AAD_License();
                                        singleLic.name = member.Properties["SkuPartNumber"].Value == null ? "" : member.Properties["SkuPartNumber"].Value.ToString();
                                        // Enabled is the count from the prepaid units; a missing
                                        // value is shown as "-" rather than an empty string.
                                        singleLic.count = member.Properties["Enabled"].Value == null ? "-" : member.Properties["Enabled"].Value.ToString();
                                        singleLic.used = member.Properties["ConsumedUnits"].Value == null ? "-" : member.Properties["ConsumedUnits"].Value.ToString();

                                        lics.Add(singleLic);
                                    }
                                }
                            }
                            generatedJson = JsonConvert.SerializeObject(lics);
                            // The stored object type here is AAD_Lics.
                            objType = "AAD_Lics";
                        }

                        // Every double quote in the JSON becomes € and every single quote becomes
                        // §, so the stored text contains no quote characters. Whatever reads the
                        // Data table gets the JSON in this altered form.
                        generatedJson = generatedJson.Replace('"', '€');
                        generatedJson = generatedJson.Replace('\'', '§');

                        // All values are bound as parameters, so the JSON text is never spliced
                        // into the SQL.
                        string insertSQL = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES($reportUID, $key, $subKey, $objectType, $json)";
                        Microsoft.Data.Sqlite.SqliteCommand myInsertSQL = new Microsoft.Data.Sqlite.SqliteCommand(insertSQL, App.DBconn);
                        // A null report id is stored as an empty string.
                        myInsertSQL.Parameters.AddWithValue("$reportUID", reportGUID ?? "");
                        myInsertSQL.Parameters.AddWithValue("$key", service.key);
                        myInsertSQL.Parameters.AddWithValue("$subKey", service.subKey);
                        myInsertSQL.Parameters.AddWithValue("$objectType", objType);
                        myInsertSQL.Parameters.AddWithValue("$json", generatedJson);
                        // The connection is shared through App and is opened on demand; it is left
                        // open after the insert.
                        if (App.DBconn.State != System.Data.ConnectionState.Open)
                            App.DBconn.Open();

                        // One row per key-100 service, inserted right after its section, so
                        // earlier rows are already stored if a later section fails.
                        myInsertSQL.ExecuteNonQuery();
                    }
                }
                // Success path: the PowerShell object and runspace are released and true is
                // returned; the finally block below runs as well.
                ps.Dispose();
                myRunSpace.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Covers every failure after sign-in and before it in this try, including module
                // import and exceptions raised by the Graph calls.
                string returnErr = ex.Message + (ex.InnerException == null ? " -Keine zusätzlichen Infos-" : "\n" + ex.InnerException.Message);
                using (StreamWriter writer = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    writer.WriteLine("-------------------------------------------------------");
                    // The log entry carries App.debugKey, which names the section that was
                    // running, such as 100-20 for applications. A failure during module import
                    // logs whatever value debugKey held before.
                    writer.WriteLine(DateTime.Now.ToString() + ": " + App.debugKey + " " + returnErr + Environment.NewLine);
                    writer.WriteLine("-------------------------------------------------------");
                    writer.Close();
                }
                myRunSpace.Close();
                ps.Dispose();
                myRunSpace.Dispose();
                // false tells the caller that at least part of the run did not complete; rows
                // already inserted for earlier services stay in the table.
                return false;
            }
            finally
            {
                // Runs after the return value is settled, on both the success and failure paths,
                // as well as after the early return on a failed sign-in.
                myRunSpace.Close();
                ps.Dispose();
                myRunSpace.Dispose();
            }
        }

    }
}
