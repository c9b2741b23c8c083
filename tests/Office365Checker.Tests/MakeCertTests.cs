/*
 * Runs MakeCert's Main in process on a temporary name and loads both files it writes.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Office365Checker.Tests
{
    public class MakeCertTests
    {
        [Fact]
        public void ThePfxOpensWithThePasswordAndNamesTheDomainAndTheCerBesideItIsItsPublicPart()
        {
            // No extension, so Main appends .pfx; the name has a folder, so it stays in the temp
            // path.
            string name = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
            try
            {
                Assert.Equal(0, MakeCert.Program.Main(new[] { "contoso.com", name, "pw#1" }));
                using (var cert = X509CertificateLoader.LoadPkcs12FromFile(name + ".pfx", "pw#1"))
                using (var cer = X509CertificateLoader.LoadCertificateFromFile(name + ".cer"))
                {
                    Assert.Equal("CN=contoso.com", cert.Subject);
                    Assert.True(cert.HasPrivateKey);
                    Assert.True(cert.NotAfter > System.DateTime.Now.AddYears(1));
                    // The .cer holds the same DER bytes as the PFX's certificate, without the key.
                    Assert.Equal(cert.RawData, cer.RawData);
                    Assert.False(cer.HasPrivateKey);
                }
                // The PFX is protected: another password fails to open it.
                Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => X509CertificateLoader.LoadPkcs12FromFile(name + ".pfx", "wrong"));
            }
            finally
            {
                File.Delete(name + ".pfx");
                File.Delete(name + ".cer");
            }
        }
    }
}
