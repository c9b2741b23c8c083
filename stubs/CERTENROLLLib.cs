// Stand-in for CERTENROLLLib, Windows' certificate-enrollment COM library, which no package serves.
// It holds only the types and members that view_SettingsCert.CreateSelfSignedCertificate names, so
// that the file compiles; nothing calls that method, and these types do no work.
using System;

namespace CERTENROLLLib
{
    public interface CX500DistinguishedName
    {
        void Encode(string name, X500NameFlags flags);
    }

    public interface CX509PrivateKey
    {
        string ProviderName { get; set; }
        bool MachineContext { get; set; }
        int Length { get; set; }
        X509KeySpec KeySpec { get; set; }
        X509PrivateKeyExportFlags ExportPolicy { get; set; }
        void Create();
    }

    public interface CObjectId
    {
        void InitializeFromAlgorithmName(ObjectIdGroupId group, ObjectIdPublicKeyFlags keyFlags, AlgorithmFlags algorithmFlags, string algorithm);
        void InitializeFromValue(string value);
    }

    public interface CObjectIds
    {
        void Add(CObjectId value);
    }

    public interface CX509Extension
    {
    }

    public interface CX509ExtensionEnhancedKeyUsage : CX509Extension
    {
        void InitializeEncode(CObjectIds usages);
    }

    public interface CX509Extensions
    {
        void Add(CX509Extension extension);
    }

    public interface CX509CertificateRequestCertificate
    {
        void InitializeFromPrivateKey(X509CertificateEnrollmentContext context, CX509PrivateKey key, string template);
        CX500DistinguishedName Subject { get; set; }
        CX500DistinguishedName Issuer { get; set; }
        DateTime NotBefore { get; set; }
        DateTime NotAfter { get; set; }
        CX509Extensions X509Extensions { get; }
        CObjectId HashAlgorithm { get; set; }
        void Encode();
    }

    public interface IX509Enrollment2
    {
        void InitializeFromRequest(CX509CertificateRequestCertificate request);
        string CertificateFriendlyName { get; set; }
        string CreateRequest(EncodingType encoding);
        void InstallResponse(InstallResponseRestrictionFlags restrictions, string response, EncodingType encoding, string password);
        string CreatePFX(string password, PFXExportOptions options, EncodingType encoding);
    }

    /// <summary>
    /// Each enum here has one member, worth 0; in CertEnroll XCN_AT_SIGNATURE is 2,
    /// XCN_CRYPT_STRING_BASE64 is 1 and ContextMachine is 2, and the enums hold further members.
    /// </summary>
    public enum X500NameFlags { XCN_CERT_NAME_STR_NONE }
    public enum X509KeySpec { XCN_AT_SIGNATURE }
    public enum X509PrivateKeyExportFlags { XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG }
    public enum ObjectIdGroupId { XCN_CRYPT_HASH_ALG_OID_GROUP_ID }
    public enum ObjectIdPublicKeyFlags { XCN_CRYPT_OID_INFO_PUBKEY_ANY }
    public enum AlgorithmFlags { AlgorithmFlagsNone }
    public enum X509CertificateEnrollmentContext { ContextMachine }
    public enum EncodingType { XCN_CRYPT_STRING_BASE64 }
    public enum InstallResponseRestrictionFlags { AllowUntrustedCertificate }
    public enum PFXExportOptions { PFXExportChainWithRoot }
}
