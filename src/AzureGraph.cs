/*
 * Collects tenant directory data from Microsoft Graph and stores each result as JSON text in the
 * SQLite Data table. getInfo walks the given services. For each key 100 entry with a known subKey
 * it runs one collector: tenant info, directory roles, PIM roles, administrative units, app
 * registrations or licences. It then serializes the filled object and inserts a row tagged with
 * the report GUID, key, subkey and object type. The collectors share the bearer token cached in
 * App.bearerToken, fetching one through GraphHelper only when it is empty, and each builds its own
 * HttpClient carrying that token. App.debugKey and App.runningInfo are shared progress state set
 * before each collector, so log entries and the progress text name the running step; most failures
 * are appended to a fixed log file and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows;
using System.Windows.Forms;
using System.Net;
using System.Net.Http;
using Microsoft.Identity.Client;
using Microsoft.Graph;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


/***************************
Functions to get Azure Infos
****************************/
using ObjectsComparer;
using System.Management.Automation.Remoting;
using System.Windows.Threading;



namespace Office365Checker
{
    public class AzureGraph
    {
        private static AAD_Roles aadRoles = new AAD_Roles();

        /// <summary>
        /// Runs the collectors in the order the services enumerate and writes one Data row per
        /// service. An exception from a collector, from serialization or from the insert leaves the
        /// loop at once. Rows already written for earlier services stay, later services are not
        /// collected, the error is logged with App.debugKey and false is returned.
        /// </summary>
        public async Task<bool> getInfo(string reportGUID, Services services)
        {
            bool erg = true;
            try
            {
                string json = "";
                string objectType = "";
                foreach (Service srv in services)
                {
                    // Azure AD via Graph
                    if (srv.key == 100)
                    {
                        // Each subKey branch follows the same steps: set debugKey so a logged
                        // error names the step, set the progress text, bump the Elapsed counter,
                        // fill a fresh object, then serialize it for the insert below. subKey 0
                        // fills tenant name, address, phone and user count.
                        if (srv.subKey == 0)
                        {
                            App.debugKey = "100-00G";
                            App.runningInfo.Component = "AAD_Info (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_Info aadInfo = new AAD_Info();
                            // getAADInfoGraph is static and awaited here; its bool result is kept
                            // in erg.
                            erg = await getAADInfoGraph(aadInfo);
                            json = JsonConvert.SerializeObject(aadInfo);
                            objectType = "AAD_Info";
                        }
                        // subKey 10 lists the activated directory roles together with their
                        // members.
                        if (srv.subKey == 10)
                        {
                            App.debugKey = "100-10G";
                            App.runningInfo.Component = "AAD_Roles (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_Roles aadAdmins = new AAD_Roles();
                            erg = await getAdmins(aadAdmins);
                            json = JsonConvert.SerializeObject(aadAdmins);
                            objectType = "AAD_Roles";
                        }
                        // subKey 12 collects PIM assignment schedules grouped by role definition.
                        if (srv.subKey == 12)
                        {
                            App.debugKey = "100-12G";
                            App.runningInfo.Component = "AAD_PIMRoles (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_PIMRoles pimRoles = new AAD_PIMRoles();
                            erg = await getPIMRoles(pimRoles);
                            json = JsonConvert.SerializeObject(pimRoles);
                            objectType = "AAD_PIMRoles";
                        }
                        // subKey 15 lists administrative units with member counts and scoped
                        // administrators.
                        if (srv.subKey == 15)
                        {
                            App.debugKey = "100-15G";
                            App.runningInfo.Component = "AAD_AdminUnits (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_AdminUnits adminUnits = new AAD_AdminUnits();
                            erg = await getAdminUnits(adminUnits);
                            json = JsonConvert.SerializeObject(adminUnits);
                            // The objectType stored for this branch is the singular AAD_AdminUnit,
                            // which matters to anything selecting rows by objectType.
                            objectType = "AAD_AdminUnit";
                        }
                        // subKey 20 pages through all app registrations and resolves their API
                        // permissions; that collector overwrites the progress text per app.
                        if (srv.subKey == 20)
                        {
                            App.debugKey = "100-20G";
                            App.runningInfo.Component = "AAD_Apps (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_Apps aadApps = new AAD_Apps();
                            erg = await getAADApps(aadApps);
                            json = JsonConvert.SerializeObject(aadApps);
                            objectType = "AAD_Apps";
                        }
                        // subKey 30 reads subscribed SKUs; its rows carry the shortened objectType
                        // AAD_Lics.
                        if (srv.subKey == 30)
                        {
                            App.debugKey = "100-30G";
                            App.runningInfo.Component = "AAD_Licenses (via MS Graph)";
                            App.runningInfo.Elapsed += 1;
                            AAD_Licenses aadLics = new AAD_Licenses();
                            erg = await getLicenses(aadLics);
                            json = JsonConvert.SerializeObject(aadLics);
                            objectType = "AAD_Lics";
                        }
                    }

                    // Double quotes become € and apostrophes become §, so the stored text is not
                    // valid JSON until a reader maps them back. For example {"name":"it's"} is
                    // stored as {€name€:€it§s€}.
                    json = json.Replace('"', '€'); //Quotes 
                    json = json.Replace('\'', '§'); // Apostroph
                    // All values are bound as parameters, so the character substitution above is
                    // the only change made to the stored text.
                    string strCmd = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) VALUES(@reportUID, @key, @subkey, @objectType, @json)";
                    var Cmd = new Microsoft.Data.Sqlite.SqliteCommand(strCmd, App.DBconn);
                    Cmd.Parameters.AddWithValue("@reportUID", reportGUID ?? string.Empty);
                    Cmd.Parameters.AddWithValue("@key", srv.key);
                    Cmd.Parameters.AddWithValue("@subkey", srv.subKey);
                    Cmd.Parameters.AddWithValue("@objectType", objectType);
                    Cmd.Parameters.AddWithValue("@json", json);
                    // The shared App.DBconn connection is opened on first use and left open for
                    // later iterations and other callers.
                    if (App.DBconn.State != ConnectionState.Open)
                    {
                        App.DBconn.Open();
                    }
                    // A failing insert throws into the catch below and ends the loop for the
                    // remaining services.
                    Cmd.ExecuteNonQuery();
                }

                if (erg)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The log text is the outer message plus the inner exception's message on a new
                // line, or a fixed placeholder text when there is no inner exception.
                string errorLog = ex.Message + (ex.InnerException != null ? "\n" + ex.InnerException.Message : " -Keine zusätzlichen Infos-");
                // The writer opens the log in append mode, so each error adds a block framed by
                // dashed lines after the earlier ones.
                using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                {
                    log.WriteLine("-------------------------------------------------------");
                    log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " " + errorLog + Environment.NewLine);
                    log.WriteLine("-------------------------------------------------------");
                    log.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// Fills aadInfo with the tenant's organization name, address and first business phone,
        /// plus the directory's user count. It returns false on a failed login or a failed
        /// organization request and true otherwise, even when the user count cannot be read.
        /// </summary>
        public static async Task<bool> getAADInfoGraph(AAD_Info aadInfo)
        {
            //Bearer Token exists in App.bearerToken
            if (App.bearerToken.Length == 0)
            {
                // A token is requested only when none is cached; a non-empty App.bearerToken is
                // reused as it stands by this and every other collector.
                string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                // An empty token means login failed. The localized login error is put into
                // displayName so the stored report shows it, and false is returned before any
                // request is made.
                if (authResult.Length > 0)
                {
                    App.bearerToken = authResult;
                }
                else
                {
                    aadInfo.displayName = Office365Checker.Properties.Language.str_GraphLoginError;
                    return false;
                }
            }

            using (var client = new HttpClient())
            {
                // The Authorization header is set once on this client and serves both the
                // organization request and the user count request below.
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                client.DefaultRequestHeaders.Accept.Clear();
                // Only the organization fields read below are selected; each entry of the value
                // array writes the same aadInfo fields, so with several entries the last one wins.
                var response = client.GetAsync("https://graph.microsoft.com/v1.0/organization?$select=displayName,CountryLetterCode,postalCode,city,street,businessPhones").GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    var d = await response.Content.ReadAsStringAsync();
                    Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(d);
                    // An empty value array leaves the address fields unset and puts a fixed
                    // placeholder into displayName instead of failing.
                    if (result["value"].HasValues)
                    {
                        foreach (Newtonsoft.Json.Linq.JToken r in result["value"])
                        {
                            aadInfo.displayName = r["displayName"].ToString();
                            aadInfo.countryLetterCode = r["countryLetterCode"].ToString();
                            // country is filled with the same letter code as countryLetterCode
                            // rather than a separate country name.
                            aadInfo.country = r["countryLetterCode"].ToString();
                            aadInfo.postalCode = r["postalCode"].ToString();
                            aadInfo.city = r["city"].ToString();
                            aadInfo.street = r["street"].ToString();
                            try
                            {
                                // First() throws when businessPhones is an empty array, and the
                                // catch turns that into an empty string; only the first number is
                                // kept.
                                aadInfo.telephoneNumber = r["businessPhones"].First().ToString();
                            }
                            catch
                            {

                                aadInfo.telephoneNumber = "";
                            }
                            //Following fields are deprecated, not in use
                            aadInfo.privacyUrl = "";
                            aadInfo.privacyContact = "";
                        }
                    }
                    else
                    {
                        aadInfo.displayName = "No Information provided";
                    }

                    // The $count request needs the ConsistencyLevel: eventual header; it is added
                    // to the same client, so the Authorization header set earlier still applies.
                    client.DefaultRequestHeaders.Add("ConsistencyLevel", "eventual");
                    client.DefaultRequestHeaders.Accept.Clear();
                    response = client.GetAsync("https://graph.microsoft.com/v1.0/users/$count").GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode)
                    {
                        d = await response.Content.ReadAsStringAsync();
                        // The count endpoint answers with a bare number as text, for example 1523,
                        // which is stored unchanged as a string.
                        aadInfo.userCount = d;
                    }
                    else
                    {
                        // A failed count only marks userCount as unknown; the method's result
                        // depends on the organization request alone.
                        aadInfo.userCount = "unknown";
                    }

                }
                else
                {
                    // A failed organization request logs its status code and returns false,
                    // leaving aadInfo unfilled apart from what was set before.
                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                    {
                        log.WriteLine("-------------------------------------------------------");
                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Tenant Information via Graph" + response.StatusCode.ToString() + " " + response.Content + Environment.NewLine);
                        log.WriteLine("-------------------------------------------------------");
                        log.Close();
                    }
                    return false;
                }
                return true;
            }
        }

        //Fills the values for CustomObject AAD_Roles -> returns true if succeeds
        public static async Task<bool> getAdmins(AAD_Roles aadAdmins)
        {
            // Lists the activated directory roles and, for each role, its members; groups assigned
            // to a role are expanded into their members. In count-only mode, names are replaced by
            // count entries. Roles are appended to aadAdmins as they are built.
            using (var client = new HttpClient())
            {

                // A failed token fetch returns false with nothing logged and aadAdmins untouched.
                if (App.bearerToken.Length == 0)
                {
                    string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                    if (authResult.Length > 0)
                    {
                        App.bearerToken = authResult;
                    }
                    else
                    {
                        return false;
                    }
                }
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                client.DefaultRequestHeaders.Accept.Clear();
                // Only roles returned by directoryRoles are listed, each with its id, description
                // and display name.
                var response = await client.GetAsync("https://graph.microsoft.com/v1.0/directoryRoles?$select=id,+description,+displayName");
                if (response.IsSuccessStatusCode)
                {
                    //Parse string to list
                    Newtonsoft.Json.Linq.JObject result = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
                    // Each role costs one members request, plus one more request per group found
                    // among its members.
                    foreach (Newtonsoft.Json.Linq.JToken r in result["value"])
                    {
                        AAD_Role role = new AAD_Role();
                        int userCount = 0;
                        role.displayName = r["displayName"].ToString();
                        role.description = r["description"].ToString();
                        role.objectId = r["id"].ToString();
                        AAD_RoleMembers members = new AAD_RoleMembers();
                        // Members are read from the beta endpoint; the @odata.type of each member
                        // decides how it is recorded.
                        response = await client.GetAsync("https://graph.microsoft.com/beta/directoryRoles/" + role.objectId + "/members?$select=type,displayName,givenName,surname,mail,id");
                        // If this request fails, the role is still added, with an empty member
                        // list and no log entry.
                        if (response.IsSuccessStatusCode)
                        {
                            Newtonsoft.Json.Linq.JObject roleMembers = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
                            // A role without members gets a single count entry whose givenName is
                            // 0, in both modes.
                            if (roleMembers["value"].Children().Count() > 0)
                            {
                                foreach (Newtonsoft.Json.Linq.JToken roleMember in roleMembers["value"])
                                {
                                    // Users and service principals are recorded directly; any
                                    // other type is treated as a group, and its own members are
                                    // read.
                                    if (roleMember["@odata.type"].ToString() == "#microsoft.graph.user" || roleMember["@odata.type"].ToString() == "#microsoft.graph.servicePrincipal") // AAD_User (not Group)
                                    {
                                        // In count-only mode, direct users and service principals
                                        // are only tallied in userCount, and one summary entry is
                                        // added after the loop.
                                        if (!App.adminCountOnly)
                                        {
                                            AAD_User member = new AAD_User();
                                            member.displayName = roleMember["displayName"].ToString();
                                            if (roleMember["@odata.type"].ToString() == "#microsoft.graph.user")
                                            {
                                                member.givenName = roleMember["givenName"].ToString();
                                                member.surname = roleMember["surname"].ToString();
                                                member.email = roleMember["mail"].ToString();
                                            }
                                            else
                                            {
                                                // Service principals have no names or mail here, so
                                                // givenName marks the kind and surname carries the
                                                // object id.
                                                member.givenName = "ServicePrincipal";
                                                member.surname = roleMember["id"].ToString();
                                            }
                                            members.Add(member);
                                        }
                                        else
                                        {
                                            userCount++;
                                        }
                                    }
                                    else
                                    {
                                        // Expands the group through its members endpoint; a failed
                                        // request adds nothing for that group and is not logged.
                                        response = await client.GetAsync("https://graph.microsoft.com/v1.0/groups/" + roleMember["id"]?.ToString() + "/members?$select=type,displayName,givenName,surname,mail");
                                        if (response.IsSuccessStatusCode)
                                        {
                                            Newtonsoft.Json.Linq.JObject grpmembers = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
                                            if (!App.adminCountOnly)
                                            {
                                                foreach (Newtonsoft.Json.Linq.JToken groupMember in grpmembers["value"])
                                                {
                                                    AAD_User member = new AAD_User();
                                                    // Keys missing from a group member become empty
                                                    // strings instead of throwing on ToString.
                                                    member.displayName = groupMember["displayName"] == null ? "" : groupMember["displayName"].ToString();
                                                    member.givenName = groupMember["givenName"] == null ? "" : groupMember["givenName"].ToString();
                                                    member.surname = groupMember["surname"] == null ? "" : groupMember["surname"].ToString();
                                                    member.email = groupMember["mail"] == null ? "" : groupMember["mail"].ToString();
                                                    members.Add(member);
                                                }
                                            }
                                            else
                                            {
                                                // Count-only mode adds one entry per group, named
                                                // with the localized count label plus (Group), with
                                                // givenName holding that group's member count.
                                                AAD_User m = new AAD_User();
                                                m.displayName = Office365Checker.Properties.Language.str_count + " (Group)";
                                                int totalCount = grpmembers["value"].Count();
                                                m.givenName = totalCount.ToString();
                                                members.Add(m);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                AAD_User m = new AAD_User();
                                m.displayName = Office365Checker.Properties.Language.str_count;
                                m.givenName = "0";
                                members.Add(m);
                            }
                            //Add counter for users
                            if (App.adminCountOnly && userCount > 0)
                            {
                                AAD_User m = new AAD_User();
                                m.displayName = Office365Checker.Properties.Language.str_count;
                                m.givenName = userCount.ToString();
                                members.Add(m);
                            }
                        }
                        // The member list is attached even when it stayed empty because the
                        // members request failed.
                        role.members = members;
                        aadAdmins.Add(role);
                        role = null;
                        members = null;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
        }

        //Fills the values for CustomObject AAD_Apps -> returns true if succeeds
        public static async Task<bool> getAADApps(AAD_Apps aadApps)
        {
            // Pages through all app registrations. For each one it records name, application id,
            // first owner and every requested API permission, resolved to readable role names. It
            // returns false as soon as any listing, owner or permission request fails.
            using (var client = new HttpClient())
            {
                // Unlike getAdmins, a failed token fetch here is logged before returning false.
                if (App.bearerToken.Length == 0)
                {
                    string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                    if (authResult.Length > 0)
                    {
                        App.bearerToken = authResult;
                    }
                    else
                    {
                        using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not get Bearer Token" + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }
                        return false;
                    }
                }
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                // ConsistencyLevel: eventual lets the $count=true query return @odata.count, the
                // total across all pages, which drives the progress text.
                client.DefaultRequestHeaders.Add("ConsistencyLevel", "eventual");
                client.DefaultRequestHeaders.Accept.Clear();

                // appCount is the total shown in the progress text, and appNumber counts apps 1,
                // 2, 3 … across every page.
                int appCount = 0;

                int appNumber = 0;
                // skipToken holds the full URL of the next request: first this initial query, then
                // each page's @odata.nextLink, and an empty string to stop.
                string skipToken = "https://graph.microsoft.com/v1.0/applications?$select=id,appId,createdDateTime,displayName,description,requiredResourceAccess&$count=true";
                do
                {

                    var response = client.GetAsync(skipToken).GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode)
                    {
                        JObject appsList = JObject.Parse(await response.Content.ReadAsStringAsync());

                        // Example: with 340 apps served 100 per page, the first three pages carry
                        // a nextLink. The fourth, holding 40 apps, has none, so skipToken becomes
                        // empty and the loop ends after it.
                        if (appsList["@odata.nextLink"] != null)
                        {
                            skipToken = appsList["@odata.nextLink"].ToString();
                        }
                        else
                        {
                            skipToken = string.Empty;
                        }

                        if (appsList["@odata.count"] != null)
                        {
                            // When @odata.count is missing, the number of apps on the current page
                            // is used as the total instead.
                            appCount = (int)appsList["@odata.count"];
                        }
                        else
                        {
                            appCount = appsList["value"].Count();
                        }

                        foreach (JToken app in appsList["value"])
                        {
                            // appNumber keeps counting across pages, giving progress text such as
                            // "AAD_Apps (12 / 340)".
                            appNumber++;
                            App.runningInfo.Component = "AAD_Apps (" + appNumber.ToString() + " / " + appCount.ToString() + ")";
                            AAD_App application = new AAD_App();
                            // The app is added to aadApps before its fields are filled, so an
                            // early return keeps the entries collected so far, including one that
                            // may be only partly filled.
                            aadApps.Add(application);
                            AAD_AppPermissions permissions = new AAD_AppPermissions();
                            application.permissions = permissions;
                            application.name = app["displayName"] != null ? app["displayName"].ToString() : "";
                            application.id = app["id"] != null ? app["appId"].ToString() : "";
                            application.owner = "";

                            // Count-only mode skips the owner request and sets owner to --.
                            if (!App.adminCountOnly)
                            {
                                // Only the first owner's displayName is kept; an app with no
                                // owners keeps the empty string set above.
                                response = await client.GetAsync("https://graph.microsoft.com/v1.0/applications(appId='{" + application.id + "}')/owners");
                                if (response.IsSuccessStatusCode)
                                {
                                    JObject owner = JObject.Parse(await response.Content.ReadAsStringAsync());
                                    if (owner["value"].Count() > 0)
                                    {
                                        application.owner = owner["value"][0]["displayName"].ToString();
                                    }
                                }
                                else
                                {
                                    // A failed owner request ends the whole collection with false,
                                    // including the pages not yet read.
                                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                                    {
                                        log.WriteLine("-------------------------------------------------------");
                                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not get List of Applications" + Environment.NewLine);
                                        log.WriteLine("-------------------------------------------------------");
                                        log.Close();
                                    }
                                    return false;
                                }
                            }
                            else
                            {
                                application.owner = "--";
                            }

                            // One service principal request is made per resource API the app asks
                            // for; a resource needed by several apps is fetched again for each of
                            // them.
                            foreach (JToken perm in app["requiredResourceAccess"])
                            {
                                AAD_AppPermission permission = new AAD_AppPermission();
                                permissions.Add(permission);
                                AAD_AppRoles appRolesList = new AAD_AppRoles();
                                permission.roles = appRolesList;
                                // The resource's service principal lists the appRoles and
                                // oauth2PermissionScopes that turn the permission GUIDs in
                                // resourceAccess into names.
                                response = await client.GetAsync("https://graph.microsoft.com/v1.0/servicePrincipals(appId='{" + perm["resourceAppId"]?.ToString() + "}')?$select=appDisplayName,appId,appRoles,oauth2PermissionScopes");
                                if (response.IsSuccessStatusCode)
                                {
                                    JObject appDefinition = JObject.Parse(await response.Content.ReadAsStringAsync());
                                    permission.name = appDefinition["appDisplayName"].ToString();
                                    permission.id = appDefinition["appId"].ToString();

                                    foreach (JToken access in perm["resourceAccess"])
                                    {
                                        AAD_AppRole appR = new AAD_AppRole();

                                        if (access["type"].ToString() == "Role") // "Role" = application, "Scope" = Delegated
                                        {

                                            // Application permissions are matched against the
                                            // resource's appRoles by testing whether the
                                            // definition id contains the requested id; the first
                                            // match is used.
                                            var defList = appDefinition["appRoles"].Where(t => ((string)t["id"]).Contains(access["id"].ToString())).ToList();
                                            if (defList != null && defList.Count() > 0)
                                            {
                                                // description takes the permission's value, the
                                                // claim string such as User.Read.All, while name
                                                // takes its displayName.
                                                appR.description = defList?[0]["value"].ToString();
                                                appR.id = defList?[0]["id"].ToString();
                                                appR.name = defList?[0]["displayName"].ToString();
                                                appR.type = "Application";
                                            }
                                            else
                                            {
                                                // An id missing from the resource's definitions is
                                                // still recorded with placeholder text, so every
                                                // requested permission appears once.
                                                appR.description = "none";
                                                appR.id = "--";
                                                appR.name = "none found";
                                                appR.type = "Application";

                                            }
                                        }
                                        else
                                        {
                                            // Delegated permissions are matched the same way
                                            // against oauth2PermissionScopes, and their name comes
                                            // from userConsentDisplayName.
                                            var defList = appDefinition["oauth2PermissionScopes"].Where(t => ((string)t["id"]).Contains(access["id"].ToString())).ToList();
                                            if (defList != null && defList.Count() > 0)
                                            {
                                                appR.description = defList?[0]["value"].ToString();
                                                appR.id = defList?[0]["id"].ToString();
                                                appR.name = defList?[0]["userConsentDisplayName"].ToString();
                                                appR.type = "Delegated";
                                            }
                                            else
                                            {
                                                appR.description = "none";
                                                appR.id = "--";
                                                appR.name = "none found";
                                                appR.type = "Delegated";

                                            }
                                        }
                                        appRolesList.Add(appR);
                                    }
                                }
                                else
                                {
                                    // Failing to read a resource's service principal ends the
                                    // whole collection with false.
                                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                                    {
                                        log.WriteLine("-------------------------------------------------------");
                                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Application Permissions" + response.ToString() + Environment.NewLine);
                                        log.WriteLine("-------------------------------------------------------");
                                        log.Close();
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed page request, including any later page, is logged with the
                        // response and returns false.
                        using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Applications" + response.ToString() + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }
                        return false;
                    }
                } while (skipToken != string.Empty);
            }
            return true;
        }

        //Fills the values for CustomObject AAD_Licenses -> returns true if succeeds
        public static async Task<bool> getLicenses(AAD_Licenses aadLics)
        {
            // Reads the subscribed SKUs in one request and records, for each SKU, its part number,
            // enabled prepaid units and consumed units, all kept as strings.
            using (var client = new HttpClient())
            {
                // A failed token fetch is logged and returns false without any request.
                if (App.bearerToken.Length == 0)
                {
                    string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                    if (authResult.Length > 0)
                    {
                        App.bearerToken = authResult;
                    }
                    else
                    {
                        using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not get Bearer Token" + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }
                        return false;
                    }
                }
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                client.DefaultRequestHeaders.Accept.Clear();
                // Only the three fields used below are selected; there is no paging here.
                var response = await client.GetAsync("https://graph.microsoft.com/v1.0/subscribedSkus?$select=skuPartNumber,consumedUnits,prepaidUnits");
                if (response.IsSuccessStatusCode)
                {
                    //Parse string to list
                    JObject lics = JObject.Parse(await response.Content.ReadAsStringAsync());
                    foreach (JToken sku in lics["value"])
                    {
                        AAD_License aadLic = new AAD_License();
                        // Missing values become an empty name or - for the numbers. For example
                        // enabled 25 and consumedUnits 18 give count "25" and used "18".
                        aadLic.name = sku["skuPartNumber"] != null ? sku["skuPartNumber"].ToString() : "";
                        aadLic.count = sku["prepaidUnits"]["enabled"] != null ? sku["prepaidUnits"]["enabled"].ToString() : "-";
                        aadLic.used = sku["consumedUnits"] != null ? sku["consumedUnits"].ToString() : "-";
                        aadLics.Add(aadLic);
                    }
                }
                else
                {
                    // A failed request is logged with the response and returns false, leaving
                    // aadLics empty.
                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                    {
                        log.WriteLine("-------------------------------------------------------");
                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Licenses" + response.ToString() + Environment.NewLine);
                        log.WriteLine("-------------------------------------------------------");
                        log.Close();
                    }
                    return false;
                }
            }
            return true;

        }

        //Fills the values for CustomObject AAD_AdminUnits -> returns true if succeeds
        public static async Task<bool> getAdminUnits(AAD_AdminUnits adminUnits)
        {
            // Lists the administrative units and gives each a list of name/description rows built
            // from the AAD_AppPermission and AAD_AppRole shapes. One entry holds the member count,
            // and a second lists the scoped administrators with their role names. Each unit costs
            // one count request, one scopedRoleMembers request and one role lookup per scoped
            // assignment.
            using (var client = new HttpClient())
            {
                // Same token handling as the other collectors: fetch only when the cache is empty,
                // and log and return false on failure.
                if (App.bearerToken.Length == 0)
                {
                    string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                    if (authResult.Length > 0)
                    {
                        App.bearerToken = authResult;
                    }
                    else
                    {
                        using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not get Bearer Token" + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }
                        return false;
                    }
                }
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                client.DefaultRequestHeaders.Accept.Clear();
                // All units come from this single request; each field read below falls back to -
                // when absent.
                var response = await client.GetAsync("https://graph.microsoft.com/v1.0/directory/administrativeUnits");
                if (response.IsSuccessStatusCode)
                {
                    //Parse string to list
                    string rs = await response.Content.ReadAsStringAsync();
                    JObject result = JObject.Parse(rs);
                    // The header is added after the list call but before the per-unit $count
                    // calls, and it stays on the client for the role requests too.
                    client.DefaultRequestHeaders.Add("ConsistencyLevel", "eventual");
                    client.DefaultRequestHeaders.Accept.Clear();
                    foreach (JToken r in result["value"])
                    {
                        AAD_AdminUnit adminUnit = new AAD_AdminUnit();
                        adminUnit.id = r["id"] != null ? r["id"].ToString() : "";

                        adminUnit.displayName = r["displayName"] != null ? r["displayName"].ToString() : "-";
                        adminUnit.description = r["description"] != null ? r["description"].ToString() : "-";
                        adminUnit.membershipRule = r["membershipRule"] != null ? r["membershipRule"].ToString() : "-";
                        adminUnit.membershipType = r["membershipType"] != null ? r["membershipType"].ToString() : "-";
                        adminUnit.membershipRuleProcessingState = r["membershipRuleProcessingState"] != null ? r["membershipRuleProcessingState"].ToString() : "-";
                        adminUnit.isMembershipRestricted = ""; // not supported in graph

                        // $count answers with the member number as plain text, for example 12,
                        // which becomes the description of the user-count row.
                        response = await client.GetAsync("https://graph.microsoft.com/beta/directory/administrativeUnits/" + adminUnit.id + "/members/$count");
                        if (response.IsSuccessStatusCode)
                        {
                            rs = await response.Content.ReadAsStringAsync();

                            // The app permission types serve here as generic name/description
                            // rows: one entry named with the localized member label holds a
                            // user-count row and two group rows.
                            AAD_AppPermission members = new AAD_AppPermission();
                            members.name = Office365Checker.Properties.Language.str_member;
                            AAD_AppRole memberRole = new AAD_AppRole();
                            AAD_AppRoles memberRoles = new AAD_AppRoles();
                            memberRole.name = Office365Checker.Properties.Language.str_usercount;
                            memberRole.description = rs;
                            memberRoles.Add(memberRole);

                            AAD_AppRole memberRole1 = new AAD_AppRole();
                            memberRole1.name = Office365Checker.Properties.Language.str_Groups;
                            // Both group rows carry ? as a fixed description; no group count is
                            // read.
                            memberRole1.description = "?";
                            memberRoles.Add(memberRole1);

                            AAD_AppRole memberRole2 = new AAD_AppRole();
                            memberRole2.name = Office365Checker.Properties.Language.str_Groups;
                            memberRole2.description = "?";
                            memberRoles.Add(memberRole2);

                            members.roles = memberRoles;
                            AAD_AppPermissions perms = new AAD_AppPermissions();
                            // adminUnit.list is created here, or empty when the member count fails.
                            // The admin entry below adds to that same list.
                            adminUnit.list = perms;
                            adminUnit.list.Add(members);
                        }
                        else
                        {
                            using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                            {
                                log.WriteLine("-------------------------------------------------------");
                                log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read memberlist for Admin Unit" + await response.Content.ReadAsStringAsync() + Environment.NewLine);
                                log.WriteLine("-------------------------------------------------------");
                                log.Close();
                            }
                            // A failed count still creates an empty list, so the admins entry
                            // below can be added to it.
                            adminUnit.list = new AAD_AppPermissions();
                        }

                        AAD_AppPermission admins = new AAD_AppPermission();
                        admins.name = Office365Checker.Properties.Language.str_Admins;
                        AAD_AppRoles adminRoles = new AAD_AppRoles();
                        // scopedRoleMembers lists who holds which directory role limited to this
                        // unit.
                        response = await client.GetAsync("https://graph.microsoft.com/beta/directory/administrativeUnits/" + adminUnit.id + "/scopedRoleMembers");
                        if (response.IsSuccessStatusCode)
                        {
                            rs = await response.Content.ReadAsStringAsync();
                            Newtonsoft.Json.Linq.JObject scopedMembers = Newtonsoft.Json.Linq.JObject.Parse(rs);
                            foreach (Newtonsoft.Json.Linq.JToken scopedMember in scopedMembers["value"])
                            {
                                string roleId = scopedMember["roleId"].ToString();

                                string RoleMember = "";
                                // Count-only mode records 1 per assignment instead of the member's
                                // user principal name.
                                if (!App.adminCountOnly) // skip reading AdminUnitMembers in AdminCount Only Mode
                                {
                                    RoleMember = scopedMember["roleMemberInfo"]["userPrincipalName"].ToString();
                                }
                                else
                                {
                                    RoleMember = "1";
                                }

                                // Each assignment's roleId is turned into a role display name by a
                                // filtered directoryRoles query, one request per assignment.
                                response = await client.GetAsync("https://graph.microsoft.com/v1.0/directoryRoles?$filter=id%20eq%20'" + roleId + "'");
                                AAD_AppRole role = new AAD_AppRole();
                                if (response.IsSuccessStatusCode)
                                {
                                    rs = await response.Content.ReadAsStringAsync();
                                    string roleMemberDescription = ((Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.Linq.JObject.Parse(rs)["value"])[0]["displayName"].ToString();
                                    // Row layout for admins: name holds the member (or 1), and
                                    // description holds the role's display name.
                                    role.name = RoleMember;
                                    role.description = roleMemberDescription;
                                    adminRoles.Add(role);
                                }
                                else
                                {
                                    // A failed role lookup still adds an error row, so every
                                    // scoped assignment yields one row.
                                    role.name = "Error";
                                    role.description = "Could nort be read";
                                    adminRoles.Add(role);
                                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                                    {
                                        log.WriteLine("-------------------------------------------------------");
                                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read AdminRole for Admin Unit" + await response.Content.ReadAsStringAsync() + Environment.NewLine);
                                        log.WriteLine("-------------------------------------------------------");
                                        log.Close();
                                    }

                                }
                            }
                            // A unit without scoped assignments gets one "none defined" row rather
                            // than an empty admins entry.
                            if (adminRoles.Count == 0)
                            {
                                AAD_AppRole role = new AAD_AppRole();
                                role.name = "none defined";
                                adminRoles.Add(role);
                            }
                            admins.roles = adminRoles;
                            // If scopedRoleMembers itself fails, the unit is still added below,
                            // without an admins entry.
                            adminUnit.list.Add(admins);
                        }
                        else
                        {
                            using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                            {
                                log.WriteLine("-------------------------------------------------------");
                                log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Adminlist for Admin Unit" + await response.Content.ReadAsStringAsync() + Environment.NewLine);
                                log.WriteLine("-------------------------------------------------------");
                                log.Close();
                            }
                        }

                        // Example for a unit with 12 members and one scoped admin: list holds the
                        // member entry (user count 12, then the two ? rows), then the admins entry
                        // with one row naming that admin and the role's display name.
                        adminUnits.Add(adminUnit);
                    }
                }
                else
                {
                    // A failed unit list is logged with the response and returns false, leaving
                    // adminUnits empty.
                    using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                    {
                        log.WriteLine("-------------------------------------------------------");
                        log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not read Admin Units" + response.ToString() + Environment.NewLine);
                        log.WriteLine("-------------------------------------------------------");
                        log.Close();
                    }
                    return false;
                }
            }
            return true;
        }


        //Fills the values for CustomObject AAD_PIMRoles -> returns true if succeeds
        public static async Task<bool> getPIMRoles(AAD_PIMRoles pimRoles)
        {
            // Reads all role definitions, then all role assignment schedules, resolving each
            // schedule's principal into member entries and attaching the schedule to its role.
            // Roles left without assignments are removed at the end.
            using (var client = new HttpClient())
            {
                // Same token handling as the other collectors: fetch only when the cache is empty,
                // and log and return false on failure.
                if (App.bearerToken.Length == 0)
                {
                    string authResult = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                    if (authResult.Length > 0)
                    {
                        App.bearerToken = authResult;
                    }
                    else
                    {
                        using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                        {
                            log.WriteLine("-------------------------------------------------------");
                            log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " Could not get Bearer Token" + Environment.NewLine);
                            log.WriteLine("-------------------------------------------------------");
                            log.Close();
                        }
                        return false;
                    }
                }
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                client.DefaultRequestHeaders.Accept.Clear();
                // Every role definition becomes an AAD_PIMRole with an empty assignment list; the
                // ids set here are what the schedules are matched against below.
                var response = await client.GetAsync("https://graph.microsoft.com/v1.0/roleManagement/directory/roleDefinitions?$select=id,displayName");
                if (response.IsSuccessStatusCode)
                {
                    //Parse string to list
                    JObject roles = JObject.Parse(await response.Content.ReadAsStringAsync());
                    foreach (JToken r in roles["value"])
                    {
                        AAD_PIMRole pim = new AAD_PIMRole();
                        pim.id = r["id"].ToString();
                        pim.displayName = r["displayName"].ToString();
                        pim.assignments = new AAD_PIMAssignments();
                        pimRoles.Add(pim);
                    }

                    // Schedules are read only after all definitions exist, so each one can be
                    // attached to its role as soon as it is built.
                    response = await client.GetAsync("https://graph.microsoft.com/v1.0/roleManagement/directory/roleAssignmentSchedules?$Select=id,principalId,roleDefinitionId,assignmentType,memberType,scheduleInfo");
                    if (response.IsSuccessStatusCode)
                    {
                        JObject assignments = JObject.Parse(await response.Content.ReadAsStringAsync());
                        foreach (JObject assignment in assignments["value"])
                        {
                            //There is only one "PIM" per assignment, the "AAD_RoleMembers" subitem contains multiple members
                            AAD_PIMAssignment a = new AAD_PIMAssignment();
                            a.id = assignment["id"].ToString();
                            a.roleDefinitionId = assignment["roleDefinitionId"].ToString();
                            a.subjectId = assignment["principalId"].ToString();
                            a.startDateTime = assignment["scheduleInfo"]["startDateTime"].ToString();
                            a.endDateTime = assignment["scheduleInfo"]["expiration"]["endDateTime"].ToString();
                            a.assignmentState = assignment["assignmentType"].ToString();
                            a.memberType = assignment["memberType"].ToString();
                            a.members = new AAD_RoleMembers();
                            // The principal is resolved through directoryObjects, whose
                            // @odata.type tells a service principal, a user and a group apart.
                            response = await client.GetAsync("https://graph.microsoft.com/v1.0/directoryObjects/" + a.subjectId);
                            if (response.IsSuccessStatusCode)
                            {
                                JObject principal = JObject.Parse(await response.Content.ReadAsStringAsync());
                                switch (principal["@odata.type"].ToString())
                                {
                                    case "#microsoft.graph.servicePrincipal":
                                        AAD_User servicePrincipal = new AAD_User();
                                        servicePrincipal.displayName = principal["displayName"].ToString();
                                        // Service principals carry the marker in surname and only
                                        // a display name, and they are recorded the same way in
                                        // count-only mode; getAdmins puts its marker in givenName
                                        // instead.
                                        servicePrincipal.surname = "ServicePrincipal";
                                        a.members.Add(servicePrincipal);
                                        break;
                                    case "#microsoft.graph.user":
                                        AAD_User user = new AAD_User();
                                        if (!App.adminCountOnly)
                                        {
                                            user.displayName = principal["displayName"].ToString();
                                            user.givenName = principal["givenName"].ToString();
                                            user.surname = principal["surname"].ToString();
                                            user.email = principal["mail"].ToString();
                                        }
                                        else
                                        {
                                            // Count-only mode adds one entry per user with surname
                                            // 1 as its count, whereas getAdmins keeps counts in
                                            // givenName.
                                            user.displayName = Office365Checker.Properties.Language.str_count;
                                            user.surname = "1";
                                        }
                                        a.members.Add(user);
                                        break;
                                    case "#microsoft.graph.group":
                                        // Groups are expanded into their members with a further
                                        // request.
                                        response = await client.GetAsync("https://graph.microsoft.com/v1.0/groups/" + principal["id"]?.ToString() + "/members");
                                        if (response.IsSuccessStatusCode)
                                        {
                                            JObject groupMembers = JObject.Parse(await response.Content.ReadAsStringAsync());
                                            if (!App.adminCountOnly)
                                            {
                                                foreach (JToken groupMember in groupMembers["value"])
                                                {
                                                    AAD_User m = new AAD_User();
                                                    m.displayName = groupMember["displayName"]?.ToString() ?? "";
                                                    m.givenName = groupMember["givenName"]?.ToString() ?? "";
                                                    m.surname = groupMember["surname"]?.ToString() ?? "";
                                                    m.email = groupMember["mail"]?.ToString() ?? "";
                                                    a.members.Add(m);
                                                }
                                            }
                                            else
                                            {
                                                AAD_User grpUser = new AAD_User();
                                                grpUser.displayName = Office365Checker.Properties.Language.str_count + "Group";
                                                // The member count comes from the value array, or -1
                                                // when value is not an array.
                                                int totalCount = (groupMembers["value"] as JArray)?.Count ?? -1;
                                                grpUser.surname = totalCount.ToString();
                                                a.members.Add(grpUser);
                                            }
                                        }
                                        else
                                        {
                                            // A failed group expansion is logged, and the
                                            // assignment below is still attached with no members.
                                            reportError(await response.Content.ReadAsStringAsync());
                                        }
                                        break;
                                    // Other principal types add no members, but the assignment is
                                    // still attached to its role.
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // A failed principal lookup is logged, and the assignment is still
                                // attached with an empty member list.
                                reportError(await response.Content.ReadAsStringAsync());
                            }
                            // Requires a.roleDefinitionId to be among the definitions read above;
                            // First() throws otherwise, and the exception reaches getInfo's catch.
                            pimRoles.Where(obj => obj.id == a.roleDefinitionId).First().assignments.Add(a);
                        }
                    }
                    else
                    {
                        // A failed schedule read is taken as PIM being unlicensed. A marker role
                        // with id X holds one assignment whose state carries the message, and the
                        // method still returns true.
                        AAD_PIMAssignment notLicensed = new AAD_PIMAssignment();
                        notLicensed.id = "X";
                        notLicensed.roleDefinitionId = "X";
                        notLicensed.subjectId = "X";
                        notLicensed.startDateTime = "X";
                        notLicensed.endDateTime = "X";
                        notLicensed.assignmentState = "PIM seems to be not licensed in this tenant";
                        notLicensed.memberType = "X";
                        notLicensed.members = new AAD_RoleMembers();
                        // The marker is kept in a role of its own, so the filter below leaves it.
                        AAD_PIMRole notLicensedRole = new AAD_PIMRole();
                        notLicensedRole.id = "X";
                        notLicensedRole.displayName = "Privileged Identity Management";
                        notLicensedRole.assignments = new AAD_PIMAssignments { notLicensed };
                        pimRoles.Add(notLicensedRole);
                        reportError("Not licensed for PIM");
                    }
                    // Removes each role without assignments. For example, if schedules exist only
                    // for two of the role definitions, only those two roles remain, plus the
                    // unlicensed marker role when it was added.
                    List<AAD_PIMRole> toRemove = pimRoles.Where(p => p.assignments.Count == 0).ToList();
                    foreach (AAD_PIMRole r in toRemove)
                    {
                        pimRoles.Remove(r);
                    }
                    return true;
                }
                else
                {
                    // A failed definitions request is logged and returns false with pimRoles still
                    // empty.
                    reportError(await response.Content.ReadAsStringAsync());
                    return false;
                }
            }
        }

        /// <summary>
        /// Appends one timestamped entry tagged with App.debugKey and framed by dashed lines to the
        /// same log file the other methods write. It is declared async but does all its work
        /// synchronously before returning.
        /// </summary>
        public static async Task reportError(string message)
        {
            using (StreamWriter log = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
            {
                log.WriteLine("-------------------------------------------------------");
                log.WriteLine(System.DateTime.Now.ToString() + ": " + App.debugKey + " " + message + Environment.NewLine);
                log.WriteLine("-------------------------------------------------------");
                log.Close();
            }
        }

    }
}
