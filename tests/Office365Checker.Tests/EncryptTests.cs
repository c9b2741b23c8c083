/*
 * Checks Encrypt's round trip, its quiet failure and its hash format, and the licence rule of
 * GraphHelper.isLicensedDomain, all without network or files.
 */
using Xunit;

namespace Office365Checker.Tests
{
    public class EncryptTests
    {
        [Fact]
        public void ATextSurvivesTheRoundTrip()
        {
            string clear = "office365checker#certPwd#tenant#client#secret#Country#DE#True";
            string crypt = Encrypt.EncryptString(clear, "filePassword");
            // Salt, IV and cipher go out as base64, whose alphabet has no '#', so neither the
            // marker nor the field separator can show through.
            Assert.DoesNotContain("office365checker", crypt);
            Assert.DoesNotContain("#", crypt);
            Assert.Equal(clear, Encrypt.DecryptString(crypt, "filePassword"));
        }

        [Fact]
        public void AWrongKeyOrDamagedTextYieldsNoMarkerAndNoException()
        {
            string crypt = Encrypt.EncryptString("Office365Checker#Demo#01.01.2030#example", "right");
            // DecryptString catches the failure and returns "", so Split('#')[0] is "" rather than
            // the marker.
            Assert.NotEqual("Office365Checker", Encrypt.DecryptString(crypt, "wrong").Split('#')[0]);
            Assert.NotEqual("Office365Checker", Encrypt.DecryptString("no base64 text", "right").Split('#')[0]);
        }

        [Fact]
        public void TheUserHashIsLowercaseSha256()
        {
            Assert.Equal("2c26b46b68ffc68ff99b453c1d30413413422d706483bfa0f98a5e886266e7ae", Encrypt.Hash("foo"));
        }

        [Fact]
        public void ATenantDomainPassesTheLicenceRuleOfTheNewReportWindow()
        {
            // "contoso.onmicrosoft.com" loses ".com" and ".onmicrosoft", leaving "contoso", which
            // the licence text contains; "example" is not in it.
            Assert.True(GraphHelper.isLicensedDomain("contoso.onmicrosoft.com", "contoso;fabrikam"));
            Assert.True(GraphHelper.isLicensedDomain("Fabrikam.de", "contoso;fabrikam"));
            Assert.False(GraphHelper.isLicensedDomain("example.com", "contoso;fabrikam"));
        }
    }
}
