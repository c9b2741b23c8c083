using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Office365Checker.Tests
{
    public class MakeCertTests
    {
        [Fact]
        public void ThePfxOpensWithThePasswordAndNamesTheDomain()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pfx");
            try
            {
                Assert.Equal(0, MakeCert.Program.Main(new[] { "contoso.com", file, "pw#1" }));
                using (var cert = X509CertificateLoader.LoadPkcs12FromFile(file, "pw#1"))
                {
                    Assert.Equal("CN=contoso.com", cert.Subject);
                    Assert.True(cert.HasPrivateKey);
                    Assert.True(cert.NotAfter > System.DateTime.Now.AddYears(1));
                }
                Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => X509CertificateLoader.LoadPkcs12FromFile(file, "wrong"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
