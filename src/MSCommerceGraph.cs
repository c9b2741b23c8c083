/*
 * Writes the key 30 MSCommerce rows from a licensing REST endpoint, using a token acquired through
 * MSAL with an interactive sign-in against the tenant in App.Settings["TenantId"]. Certificate
 * login and the .o3c file each lead to a single placeholder row, with no sign-in. Otherwise the
 * first key-30 service in the list decides the row: subkey 0 triggers the token request and HTTP
 * call, and any other subkey writes an empty list. Failures are appended to the shared log file
 * under tags starting with 30G, and getInfo then returns false.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Identity.Client;
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Office365Checker
{
    /// <summary>
    /// Holds no state of its own. getInfo is async because of the MSAL calls and the response read.
    /// </summary>
    class MSCommerceGraph
    {
        /// <summary>
        /// Does the same as the PowerShell version but reads the policies over HTTPS with an
        /// interactively acquired token. The method returns true on success, and false when an
        /// exception is logged.
        /// </summary>
        public async Task<bool> getInfo(String reportGUID, Services services)
        {
            // Leere Policy erzeugen
            if (App.useCertificate == true)      // Falls mit Zertifikat eingeloggt (GRAPH API wird benutzt) kann auf die Policy nicht zugegriffen werden)
            {
                // Certificate login writes the same fixed placeholder row (key 30, subkey 0) as
                // the PowerShell path, without any token request.
                SSP_Policies policies = new SSP_Policies();
                SSP_Policy policy = new SSP_Policy();
                policy.product = Office365Checker.Properties.Language.str_CommerceCert;
                policy.productID = "no data available";
                policy.setting = "--";
                policies.Add(policy);

                // In DB schreiben 
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(policies);
                // Double quotes become € and apostrophes become §, as in the other inserts, so the
                // stored text is not valid JSON until they are mapped back.
                json = json.Replace('"', '€');
                json = json.Replace('\'', '§');

                String sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) " +
                         "VALUES($reportUID,30,0,'MSCommerce', $json)";

                using SqliteCommand insertCommand = new SqliteCommand(sql, App.DBconn);
                insertCommand.Parameters.AddWithValue("$reportUID", reportGUID ?? "");
                insertCommand.Parameters.AddWithValue("$json", json);
                // The shared connection is opened here only if needed and is left open afterwards.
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
                    // Adds a progress step for the component before the services are scanned.
                    App.runningInfo.Component = "MSCommerce";
                    App.runningInfo.Elapsed += 0.2;

                    try
                    {
                        String objectType = "MSCommerce";
                        SSP_Policies policies = new SSP_Policies();

                        // The method returns right after the first key-30 row is inserted, so
                        // later key-30 services are never written. With no key-30 service, the
                        // loop ends without an insert.
                        foreach (Service srv in services)
                        {
                            if (srv.key == 30)
                            {
                                // Only subkey 0 makes network calls; for any other subkey the
                                // still-empty list is serialized.
                                if (srv.subKey == 0)
                                {
                                    App.runningInfo.Component = "Self-Service Purchase (Graph)";
                                    App.runningInfo.Elapsed += 0.2;
                                    App.debugKey = "30";


                                    // Passed to PublicClientApplicationBuilder.Create as the
                                    // application's client id.
                                    string TeamsClientId = "YOUR_CLIENT_ID";
                                    string commerceToken = "";

                                    // Authority URL built from the tenant id in settings. The true
                                    // argument to WithAuthority makes MSAL validate it.
                                    string authority = $"https://login.microsoftonline.com/{App.Settings["TenantId"]}";

                                    // The loopback redirect URI must match the app registration
                                    // for the interactive sign-in to complete.
                                    var app = PublicClientApplicationBuilder
                                                .Create(TeamsClientId)
                                                .WithAuthority(authority, true)
                                                .WithRedirectUri("http://localhost/m365/commerce")
                                                .Build();

                                    var accounts = await app.GetAccountsAsync(); // gets a list of cached accounts

                                    var scopes = new[] { "aeb86249-8ea3-49e2-900b-54cc8e308f85/.default" };
                                    // If sign-in fails, the MsalException is only written to the
                                    // console. commerceToken stays empty, and the request below is
                                    // sent with an empty bearer value.
                                    try
                                    {
                                        // first call to AcquireToken - ask the user for credentials and consent
                                        var result = await app.AcquireTokenInteractive(scopes).ExecuteAsync();
                                        commerceToken = result.AccessToken;

                                    }
                                    catch (MsalException ex)
                                    {

                                        Console.WriteLine("Error acquiring token: " + ex.Message);
                                    }

                                    using (var client = new HttpClient())
                                    {
                                        // A new correlation GUID is sent as x-ms-correlation-id
                                        // with each request.
                                        string cuid = Guid.NewGuid().ToString();
                                        client.DefaultRequestHeaders.Add("Authorization", $"Bearer {commerceToken}");
                                        client.DefaultRequestHeaders.Add("x-ms-correlation-id", cuid);
                                        // Clears the Accept header list, so the request carries no
                                        // Accept header.
                                        client.DefaultRequestHeaders.Accept.Clear();

                                        // Waits synchronously on the GET through GetResult; the
                                        // response body is then read asynchronously.
                                        var response = client.GetAsync("https://licensing.m365.microsoft.com/v1.0/policies/AllowSelfServicePurchase/products").GetAwaiter().GetResult();
                                        // Any non-success status is logged as (30G)c, and the
                                        // method returns false without writing a row.
                                        if (response.IsSuccessStatusCode)
                                        {

                                            var responseJson = JObject.Parse(await response.Content.ReadAsStringAsync());
                                            // Expects an "items" array. If it is missing, products is
                                            // null, the loop throws, and the exception is caught
                                            // and logged below.
                                            var products = responseJson["items"];

                                            foreach (var item in products)
                                            {
                                                SSP_Policy policy = new SSP_Policy();
                                                // Each item becomes one policy, and a missing field
                                                // falls back to "--" through ?. and ??. Example: an
                                                // item with productId "A" and no productName gives
                                                // productID "A" and product "--".
                                                policy.productID = item["productId"]?.ToString() ?? "--";
                                                policy.product = item["productName"]?.ToString() ?? "--";
                                                policy.setting = item["policyValue"]?.ToString() ?? "--";

                                                policies.Add(policy);

                                            }

                                        }
                                        else
                                        {
                                            // fehler in Log schreibe
                                            using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                                            {

                                                w.WriteLine("-------------------------------------------------------");
                                                w.WriteLine(DateTime.Now.ToString() + ": (30G)c " + App.debugKey + " " + "Could not read SSP-Policies" + Environment.NewLine);
                                                w.WriteLine("-------------------------------------------------------");
                                                w.Close();
                                            }
                                            return false;
                                        }
                                    }
                                }

                                // Reached for the first key-30 service, with the queried policies
                                // for subkey 0 or an empty list otherwise.
                                var json = Newtonsoft.Json.JsonConvert.SerializeObject(policies);
                                json = json.Replace('"', '€');
                                json = json.Replace('\'', '§');

                                String sql = "INSERT INTO Data(reportUID,[key], subkey,  objectType, JSON) " +
                                         "VALUES($reportUID,"
                                         + srv.key + ","
                                         + srv.subKey + ",'"
                                         + objectType + "', $json)";

                                using SqliteCommand insertCommand = new SqliteCommand(sql, App.DBconn);
                                // A null reportGUID is stored as an empty string.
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
                    catch (Exception e)
                    {
                        // Exceptions are logged under (30G)b and returned as failure.
                        String exceptionText = e.Message + ((e.InnerException != null) ? "\n" + e.InnerException.Message : " -Keine zusätzlichen Infos-");
                        using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                        {

                            w.WriteLine("-------------------------------------------------------");
                            w.WriteLine(DateTime.Now.ToString() + ": (30G)b " + App.debugKey + " " + exceptionText + Environment.NewLine);
                            w.WriteLine("-------------------------------------------------------");
                            w.Close();
                        }
                        return false;
                    }
                }
                else
                {
                    // Locked Mode
                    SSP_Policies policies = new SSP_Policies();
                    // Placeholder row used when the .o3c file exists; no sign-in or HTTP call
                    // happens.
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
            // Reached only when the services list has no key-30 entry: nothing is written, yet
            // true is returned.
            return true;
        }

        
        /// <summary>
        /// Uses the same append-only log format as the PowerShell class, tagged (MSCommerceGraph).
        /// </summary>
        public void logError(string message)
        {
            using (StreamWriter w = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {

                w.WriteLine("-------------------------------------------------------");
                w.WriteLine(DateTime.Now.ToString() + ": (MSCommerceGraph) " + message + Environment.NewLine);
                w.WriteLine("-------------------------------------------------------");
                w.Close();
            }
        }
    }
}
