using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Office365Checker
{
    /// <summary>
    /// Anmeldung an MS Graph mit der App-Registrierung (Client-Secret) und Lizenzprüfung des Tenants.
    /// </summary>
    public static class GraphHelper
    {
        /// <summary>
        /// App-only token for Graph, "" when none is obtained.
        /// </summary>
        public static async Task<string> GetAccessToken(string tenantId, string clientId, string clientSecret)
        {
            try
            {
                IConfidentialClientApplication app = ConfidentialClientApplicationBuilder.Create(clientId)
                    .WithClientSecret(clientSecret)
                    .WithTenantId(tenantId)
                    .Build();
                AuthenticationResult result = await app.AcquireTokenForClient(new[] { "https://graph.microsoft.com/.default" }).ExecuteAsync();
                return result.AccessToken ?? "";
            }
            catch (Exception ex)
            {
                using (var sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
                {
                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (Graph token) " + ex.Message + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                return "";
            }
        }

        /// <summary>
        /// True when one of the tenant's verified domains passes the licence rule of window_newReport.
        /// A sign-in by account with no Graph app registration gets no app-only token, so there the
        /// domain of the login name is checked, as window_newReport does.
        /// </summary>
        public static async Task<bool> checkLicense()
        {
            if (App.license.Domain.Length == 0) return true;
            if (!App.useCertificate && App.Settings["ClientId"].Length == 0)
                return isLicensedDomain(App.userName.Substring(App.userName.LastIndexOf('@') + 1), App.license.Domain);
            if (App.bearerToken.Length == 0)
            {
                App.bearerToken = await GetAccessToken(App.Settings["TenantId"], App.Settings["ClientId"], App.Settings["ClientSecret"]);
                if (App.bearerToken.Length == 0) return false;
            }
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.bearerToken);
                var response = await client.GetAsync("https://graph.microsoft.com/v1.0/organization?$select=verifiedDomains");
                if (!response.IsSuccessStatusCode) return false;
                JObject result = JObject.Parse(await response.Content.ReadAsStringAsync());
                foreach (var org in result["value"])
                {
                    foreach (var domain in org["verifiedDomains"])
                    {
                        if (isLicensedDomain((string)domain["name"], App.license.Domain)) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The rule of window_newReport: the domain without its top level and ".onmicrosoft"
        /// must appear in the licence's domain text.
        /// </summary>
        internal static bool isLicensedDomain(string domain, string licenseDomain)
        {
            int pos = domain.LastIndexOf('.');
            if (pos <= 0) return false;
            string upnDomain = domain.Substring(0, pos).ToLower().Replace(".onmicrosoft", "");
            return licenseDomain.ToLower().Contains(upnDomain);
        }
    }
}
