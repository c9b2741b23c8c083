using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MakeCert
{
    /// <summary>
    /// MakeCert "domain" "file" "password": writes a self-signed certificate for CN=domain (RSA 2048,
    /// server authentication, valid two years) as a PFX protected by the password, and beside it the
    /// public certificate as .cer (DER) for the app registration. A file name with no folder goes
    /// into C:\Data\office365checker\certs, where windows_AccessFile and the new-report window look,
    /// and gets .pfx when it has no extension. view_SettingsCert starts it; windows_AccessFile reads
    /// the domain back from the friendly name.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("MakeCert \"domain\" \"file\" \"password\"");
                return 1;
            }
            try
            {
                string file = args[1];
                if (Path.GetDirectoryName(file).Length == 0) file = Path.Combine(@"C:\Data\office365checker\certs", file);
                if (!Path.HasExtension(file)) file += ".pfx";
                using (RSA rsa = RSA.Create(2048))
                {
                    var request = new CertificateRequest("CN=" + args[0], rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(2)))
                    {
                        // The friendly name is kept in the PFX on Windows only.
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT) cert.FriendlyName = args[0];
                        File.WriteAllBytes(file, cert.Export(X509ContentType.Pfx, args[2]));
                        File.WriteAllBytes(Path.ChangeExtension(file, ".cer"), cert.Export(X509ContentType.Cert));
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
