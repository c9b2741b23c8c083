/*
 * Gathers Microsoft Viva Insights details for a report and stores each result as a row in the
 * SQLite Data table. getInfo walks the selected services and acts only on key 500: subKey 0 stores
 * a fixed info object, and subKey 10 calls getAdmins to fill a list of Insights directory roles
 * with their members. getAdmins queries Microsoft Graph with the bearer token cached in
 * App.bearerToken, and fetches one from App.Settings only while that token is empty. Both methods
 * rely on shared App state: App.DBconn for the insert, App.adminCountOnly to switch member lists
 * to count rows, and App.debugKey and App.runningInfo for progress.
 */
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Office365Checker
{
    public class VivaGraph
    {
        /// <summary>
        /// Returns true once every service has been visited, and false if anything throws. Rows
        /// inserted before an exception stay in the table, because each insert runs on its own.
        /// Services with any key other than 500 are passed over.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> getInfo(string reportGUID, Services services)
        {
            bool blnReturn = true;
            string objectType = "";
            // infoBlob is not cleared per service. It is only read when objectType was set in the
            // same pass, and both branches that set objectType also write infoBlob.
            string infoBlob = "";

            try
            {
                //
                // Loop through list of selected services
                //
                foreach (Service srv in services)
                {
                    // objectType and blnReturn start anew for each key-500 service, so one with an
                    // unhandled subKey or a failed role lookup is skipped alone.
                    if (srv.key == 500)
                    {
                        objectType = "";
                        blnReturn = true;
                        // App.debugKey is moved to a key-subKey marker at each stage, so it holds
                        // the last step reached.
                        App.debugKey = "500-0";
                        App.runningInfo.Component = "Viva_Insights";
                        // Elapsed goes up by one for each key-500 service, whatever its subKey.
                        App.runningInfo.Elapsed = App.runningInfo.Elapsed +1;

                        //
                        // Viva Insights
                        //
                        if (srv.subKey == 0)
                        {
                            App.debugKey = "500-00";
                            // subKey 0 needs no Graph call: the stored object carries only its
                            // name.
                            Viva_Info viva = new Viva_Info();
                            viva.name = "Microsoft Viva";
                            objectType = "Viva_Info";
                            infoBlob = Newtonsoft.Json.JsonConvert.SerializeObject(viva);
                        }
                        // Any subKey other than 0 or 10 leaves objectType empty, so the check
                        // below stores nothing for that service.
                        if (srv.subKey == 10)
                        {
                            App.debugKey = "500-10";
                            AAD_Roles viva_Roles = new AAD_Roles();

                            // A false result skips this service's row.
                            blnReturn = await getAdmins(viva_Roles);

                            // Serialized even when getAdmins returned false; the blnReturn check
                            // below keeps such a result out of the table.
                            infoBlob = Newtonsoft.Json.JsonConvert.SerializeObject(viva_Roles);
                            objectType = "Viva_InsightsRoles";
                        }
                        if (blnReturn && objectType != "")
                        {
                            // The stored JSON has every double quote turned into '€' and every
                            // single quote into '§', so {"name":"Microsoft Viva"} is saved as
                            // {€name€:€Microsoft Viva€}. Whatever reads the JSON column has to map
                            // these characters back before parsing.
                            infoBlob = infoBlob.Replace('"', '€');
                            infoBlob = infoBlob.Replace('\'', '§');

                            string strSQL = "INSERT INTO Data(" +
                            "reportUID,[key], subkey,  objectType, JSON) VALUES(" +
                            "@reportUID, @key, @subkey, @objectType, @json)";

                            // Values go in as parameters, with null strings stored as empty text.
                            // reportGUID ties the row to its report, and key and subkey tie it to
                            // the service that produced it.
                            using var cmd = new Microsoft.Data.Sqlite.SqliteCommand(strSQL, App.DBconn);
                            cmd.Parameters.AddWithValue("@reportUID", reportGUID ?? "");
                            cmd.Parameters.AddWithValue("@key", srv.key);
                            cmd.Parameters.AddWithValue("@subkey", srv.subKey);
                            cmd.Parameters.AddWithValue("@objectType", objectType ?? "");
                            cmd.Parameters.AddWithValue("@json", infoBlob ?? "");

                            // The shared connection is opened on first use and left open for later
                            // calls.
                            if (App.DBconn.State != System.Data.ConnectionState.Open)
                            {
                                App.DBconn.Open();
                            }
                            cmd.ExecuteNonQuery();

                        }

                    }

                }

                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Appends one entry to aadAdmins for each role result, in the order of arrRoles. Returns
        /// false when no token can be obtained or when a role query gets a non-success status;
        /// entries added before that point stay in the list. Failed member or group lookups do not
        /// change the result.
        /// </summary>
        public async static System.Threading.Tasks.Task<bool> getAdmins(AAD_Roles aadAdmins)
        {
            // A non-empty cached token is used as is. An empty result from GetAccessToken makes
            // the method give up before sending any request.
            if (App.bearerToken.Length == 0)
            {
                string token = await GraphHelper.GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);

                if (token.Length > 0)
                {
                    App.bearerToken = token;
                }
                else
                {
                    return false;
                }

            }

            // One HttpClient serves every request in this call and is disposed at the end; its
            // Authorization header carries the cached token.
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                //
                // Role: Insights Analyst 25df335f-86eb-4119-b717-0ff02de207e9
                // Role: Insights Administrator eb1f4a8d-243a-41f0-9fbd-c7cdf6c5ef7c
                // Role: Insights Busines Leader 31e939ad-9672-4796-9c2e-873181342d2d
                //
                //
                // Viva insights marktplace templatcode
                //
                string[] arrRoles = {"25df335f-86eb-4119-b717-0ff02de207e9" , "eb1f4a8d-243a-41f0-9fbd-c7cdf6c5ef7c",  "31e939ad-9672-4796-9c2e-873181342d2d" };


                // Roles are queried in this order. Each value is a roleTemplateId, which the
                // directoryRoles filter matches against the tenant's directory role objects, if
                // any exist.
                foreach (string role in arrRoles)
                {
                    //
                    // roleID des roleTemplateId
                    //

                    var response = await httpClient.GetAsync("https://graph.microsoft.com/v1.0/directoryRoles?$select=id,description,displayName&$filter=roleTemplateId+eq+'" + role + "'");

                    if (response.IsSuccessStatusCode)
                    {
                        string strAAD_role = await response.Content.ReadAsStringAsync();
                        JObject jAAD_role = JObject.Parse(strAAD_role);
                        // When no directory role matches, a placeholder entry is added with the
                        // role's display name, description "not defined", objectId "--" and no
                        // member list.
                        if (jAAD_role["value"].Count() == 0)
                        {
                            AAD_Role roleManuell = new AAD_Role();
                            switch (role)
                            {
                                case "25df335f-86eb-4119-b717-0ff02de207e9":
                                    roleManuell.displayName = "Insights Analyst";
                                    break;
                                case "eb1f4a8d-243a-41f0-9fbd-c7cdf6c5ef7c":
                                    roleManuell.displayName = "Insights Administrator";
                                    break;
                                case "31e939ad-9672-4796-9c2e-873181342d2d":
                                    roleManuell.displayName = "Insights Busines Leader";
                                    break;
                            }
                            roleManuell.description = "not defined";
                            roleManuell.objectId = "--";
                            aadAdmins.Add(roleManuell);
                        }
                        else
                        {
                            // adminCount is reset for each role, so each count row covers only
                            // that role's direct user members.
                            int adminCount = 0;

                            foreach (var item in jAAD_role["value"])
                            {
                                AAD_Role aadAdmin = new AAD_Role();
                                adminCount = 0;
                                aadAdmin.displayName = item["displayName"].ToString();
                                aadAdmin.description = item["description"].ToString();
                                aadAdmin.objectId = item["id"].ToString();
                                AAD_RoleMembers roleMembers = new AAD_RoleMembers();


                                // response is reused for the member query. If that query fails,
                                // the role is still added below with an empty member list.
                                response = await httpClient.GetAsync("https://graph.microsoft.com/v1.0/directoryRoles/" + aadAdmin.objectId + "/members?$select=type,displayName,givenName,surname,mail,id");
                                if (response.IsSuccessStatusCode)
                                {
                                    string strGroupMember = await response.Content.ReadAsStringAsync();
                                    JObject jGroupMember = JObject.Parse(strGroupMember);
                                    // A role without members gets a single count row reading 0, in
                                    // either mode.
                                    if (jGroupMember["value"].Children().Count() > 0)
                                    {
                                        foreach (var member in jGroupMember["value"])
                                        {
                                            // Members whose @odata.type is not user are treated as
                                            // groups and expanded one level through the groups
                                            // endpoint, using their id.
                                            if (member["@odata.type"].ToString() == "#microsoft.graph.user")
                                            {
                                                // In count mode, direct users are only counted;
                                                // otherwise each becomes an AAD_User with name and
                                                // mail fields.
                                                if (!App.adminCountOnly)
                                                {
                                                    AAD_User user = new AAD_User();
                                                    user.displayName = member["displayName"].ToString();
                                                    user.givenName = member["givenName"].ToString();
                                                    user.surname = member["surname"].ToString();
                                                    user.email = member["mail"].ToString();
                                                    roleMembers.Add(user);

                                                }
                                                else
                                                {
                                                    adminCount++;
                                                }

                                            }
                                            else
                                            {
                                                response = await httpClient.GetAsync("https://graph.microsoft.com/v1.0/groups/" + member["id"] + "/members?$select=type,displayName,givenName,surname,mail");
                                                // A failed group query is skipped and adds nothing
                                                // for that group.
                                                if (response.IsSuccessStatusCode)
                                                {
                                                    string strGroupMemberItem = await response.Content.ReadAsStringAsync();

                                                    JObject jGroupMemberUser = JObject.Parse(strGroupMemberItem);
                                                    if (!App.adminCountOnly)
                                                    {
                                                        foreach (var groupMember in jGroupMemberUser["value"])
                                                        {
                                                            AAD_User groupUser = new AAD_User();
                                                            // Missing fields in group member entries become
                                                            // empty strings.
                                                            groupUser.displayName = groupMember["displayName"] != null ? groupMember["displayName"].ToString() : "";
                                                            groupUser.givenName = groupMember["givenName"] != null ? groupMember["givenName"].ToString() : "";
                                                            groupUser.surname = groupMember["surname"] != null ? groupMember["surname"].ToString() : "";
                                                            groupUser.email = groupMember["mail"] != null ? groupMember["mail"].ToString() : "";

                                                            roleMembers.Add(groupUser);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Count mode adds one row per group: the label gets
                                                        // " (Group)" appended, and givenName holds the
                                                        // number of entries the group query returned.
                                                        AAD_User groupCount = new AAD_User();
                                                        groupCount.displayName = Properties.Language.str_count + " (Group)";
                                                        groupCount.givenName = jGroupMemberUser["value"].Count().ToString();
                                                        roleMembers.Add(groupCount);

                                                    }


                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        AAD_User zeroCount = new AAD_User();
                                        zeroCount.displayName = Properties.Language.str_count;
                                        zeroCount.givenName = "0";
                                        roleMembers.Add(zeroCount);

                                    }
                                    //
                                    // Wenn es nur um count Admins geht zaehler ergaenzen
                                    //
                                    if (App.adminCountOnly && adminCount > 0)
                                    {
                                        // Added after the member loop, and only when direct users
                                        // were counted. For example, a role with two direct users
                                        // and one group ends with the group's row followed by a
                                        // row whose givenName is "2". A role with only group
                                        // members gets no direct-count row.
                                        AAD_User countRow = new AAD_User();
                                        countRow.displayName = Properties.Language.str_count;
                                        countRow.givenName = adminCount.ToString();
                                        roleMembers.Add(countRow);
                                    }
                                }
                                aadAdmin.members = roleMembers;
                                aadAdmins.Add(aadAdmin);
                                aadAdmin = null;
                                roleMembers = null;
                            }
                        }

                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }



        }









    }

}
