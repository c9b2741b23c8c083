namespace Office365Checker.Properties {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Office365Checker.Properties.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcennachschlagevorgänge, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string btn_change {
            get {
                return ResourceManager.GetString("btn_change", resourceCulture);
            }
        }

        internal static string btn_close {
            get {
                return ResourceManager.GetString("btn_close", resourceCulture);
            }
        }

        internal static string btn_compare {
            get {
                return ResourceManager.GetString("btn_compare", resourceCulture);
            }
        }

        internal static string btn_data {
            get {
                return ResourceManager.GetString("btn_data", resourceCulture);
            }
        }

        internal static string btn_delete {
            get {
                return ResourceManager.GetString("btn_delete", resourceCulture);
            }
        }

        internal static string btn_edit {
            get {
                return ResourceManager.GetString("btn_edit", resourceCulture);
            }
        }

        internal static string btn_exit {
            get {
                return ResourceManager.GetString("btn_exit", resourceCulture);
            }
        }

        internal static string btn_export {
            get {
                return ResourceManager.GetString("btn_export", resourceCulture);
            }
        }

        internal static string btn_general {
            get {
                return ResourceManager.GetString("btn_general", resourceCulture);
            }
        }

        internal static string btn_license {
            get {
                return ResourceManager.GetString("btn_license", resourceCulture);
            }
        }

        internal static string btn_move {
            get {
                return ResourceManager.GetString("btn_move", resourceCulture);
            }
        }

        internal static string btn_new {
            get {
                return ResourceManager.GetString("btn_new", resourceCulture);
            }
        }

        internal static string btn_overview {
            get {
                return ResourceManager.GetString("btn_overview", resourceCulture);
            }
        }

        internal static string btn_reports {
            get {
                return ResourceManager.GetString("btn_reports", resourceCulture);
            }
        }

        internal static string btn_save {
            get {
                return ResourceManager.GetString("btn_save", resourceCulture);
            }
        }

        internal static string btn_settings {
            get {
                return ResourceManager.GetString("btn_settings", resourceCulture);
            }
        }

        internal static string btn_templates {
            get {
                return ResourceManager.GetString("btn_templates", resourceCulture);
            }
        }

        internal static string btn_view {
            get {
                return ResourceManager.GetString("btn_view", resourceCulture);
            }
        }

        internal static string str_aadapps {
            get {
                return ResourceManager.GetString("str_aadapps", resourceCulture);
            }
        }

        internal static string str_aadroles {
            get {
                return ResourceManager.GetString("str_aadroles", resourceCulture);
            }
        }

        internal static string str_account {
            get {
                return ResourceManager.GetString("str_account", resourceCulture);
            }
        }

        internal static string str_AccountPW {
            get {
                return ResourceManager.GetString("str_AccountPW", resourceCulture);
            }
        }

        internal static string str_Action {
            get {
                return ResourceManager.GetString("str_Action", resourceCulture);
            }
        }

        internal static string str_active {
            get {
                return ResourceManager.GetString("str_active", resourceCulture);
            }
        }

        internal static string str_activity {
            get {
                return ResourceManager.GetString("str_activity", resourceCulture);
            }
        }

        internal static string str_activityalert {
            get {
                return ResourceManager.GetString("str_activityalert", resourceCulture);
            }
        }

        internal static string str_Added {
            get {
                return ResourceManager.GetString("str_Added", resourceCulture);
            }
        }

        internal static string str_AdminCountOnly {
            get {
                return ResourceManager.GetString("str_AdminCountOnly", resourceCulture);
            }
        }

        internal static string str_Admins {
            get {
                return ResourceManager.GetString("str_Admins", resourceCulture);
            }
        }

        internal static string str_AdminUnits {
            get {
                return ResourceManager.GetString("str_AdminUnits", resourceCulture);
            }
        }

        internal static string str_allsources {
            get {
                return ResourceManager.GetString("str_allsources", resourceCulture);
            }
        }

        internal static string str_apppermission {
            get {
                return ResourceManager.GetString("str_apppermission", resourceCulture);
            }
        }

        internal static string str_AppRecording {
            get {
                return ResourceManager.GetString("str_AppRecording", resourceCulture);
            }
        }

        internal static string str_AppRecordingOff {
            get {
                return ResourceManager.GetString("str_AppRecordingOff", resourceCulture);
            }
        }

        internal static string str_AuditErrorDetails {
            get {
                return ResourceManager.GetString("str_AuditErrorDetails", resourceCulture);
            }
        }

        internal static string str_AuditRetentionError {
            get {
                return ResourceManager.GetString("str_AuditRetentionError", resourceCulture);
            }
        }

        internal static string str_AuditRetentionErrorDescription {
            get {
                return ResourceManager.GetString("str_AuditRetentionErrorDescription", resourceCulture);
            }
        }

        internal static string str_AuditRetentions {
            get {
                return ResourceManager.GetString("str_AuditRetentions", resourceCulture);
            }
        }

        internal static string str_AUPreview {
            get {
                return ResourceManager.GetString("str_AUPreview", resourceCulture);
            }
        }

        internal static string str_Backgroud {
            get {
                return ResourceManager.GetString("str_Backgroud", resourceCulture);
            }
        }

        internal static string str_backup {
            get {
                return ResourceManager.GetString("str_backup", resourceCulture);
            }
        }

        internal static string str_badImport {
            get {
                return ResourceManager.GetString("str_badImport", resourceCulture);
            }
        }

        internal static string str_baseline {
            get {
                return ResourceManager.GetString("str_baseline", resourceCulture);
            }
        }

        internal static string str_by {
            get {
                return ResourceManager.GetString("str_by", resourceCulture);
            }
        }

        internal static string str_cancel {
            get {
                return ResourceManager.GetString("str_cancel", resourceCulture);
            }
        }

        internal static string str_cert {
            get {
                return ResourceManager.GetString("str_cert", resourceCulture);
            }
        }

        internal static string str_certAccess {
            get {
                return ResourceManager.GetString("str_certAccess", resourceCulture);
            }
        }

        internal static string str_certChoose {
            get {
                return ResourceManager.GetString("str_certChoose", resourceCulture);
            }
        }

        internal static string str_CertCreateText {
            get {
                return ResourceManager.GetString("str_CertCreateText", resourceCulture);
            }
        }

        internal static string str_certFile {
            get {
                return ResourceManager.GetString("str_certFile", resourceCulture);
            }
        }

        internal static string str_certPW {
            get {
                return ResourceManager.GetString("str_certPW", resourceCulture);
            }
        }

        internal static string str_certPwd {
            get {
                return ResourceManager.GetString("str_certPwd", resourceCulture);
            }
        }

        internal static string str_Changed {
            get {
                return ResourceManager.GetString("str_Changed", resourceCulture);
            }
        }

        internal static string str_checkLogin {
            get {
                return ResourceManager.GetString("str_checkLogin", resourceCulture);
            }
        }

        internal static string str_chooseCert {
            get {
                return ResourceManager.GetString("str_chooseCert", resourceCulture);
            }
        }

        internal static string str_city {
            get {
                return ResourceManager.GetString("str_city", resourceCulture);
            }
        }

        internal static string str_ComCompliance {
            get {
                return ResourceManager.GetString("str_ComCompliance", resourceCulture);
            }
        }

        internal static string str_comment {
            get {
                return ResourceManager.GetString("str_comment", resourceCulture);
            }
        }

        internal static string str_CommerceCert {
            get {
                return ResourceManager.GetString("str_CommerceCert", resourceCulture);
            }
        }

        internal static string str_comp {
            get {
                return ResourceManager.GetString("str_comp", resourceCulture);
            }
        }

        internal static string str_comparison {
            get {
                return ResourceManager.GetString("str_comparison", resourceCulture);
            }
        }

        internal static string str_CompBoundary {
            get {
                return ResourceManager.GetString("str_CompBoundary", resourceCulture);
            }
        }

        internal static string str_content {
            get {
                return ResourceManager.GetString("str_content", resourceCulture);
            }
        }

        internal static string str_contentsearch {
            get {
                return ResourceManager.GetString("str_contentsearch", resourceCulture);
            }
        }

        internal static string str_count {
            get {
                return ResourceManager.GetString("str_count", resourceCulture);
            }
        }

        internal static string str_country {
            get {
                return ResourceManager.GetString("str_country", resourceCulture);
            }
        }

        internal static string str_create {
            get {
                return ResourceManager.GetString("str_create", resourceCulture);
            }
        }

        internal static string str_createCert {
            get {
                return ResourceManager.GetString("str_createCert", resourceCulture);
            }
        }

        internal static string str_created {
            get {
                return ResourceManager.GetString("str_created", resourceCulture);
            }
        }

        internal static string str_createdby {
            get {
                return ResourceManager.GetString("str_createdby", resourceCulture);
            }
        }

        internal static string str_createLoginFile {
            get {
                return ResourceManager.GetString("str_createLoginFile", resourceCulture);
            }
        }

        internal static string str_data {
            get {
                return ResourceManager.GetString("str_data", resourceCulture);
            }
        }

        internal static string str_dateTime {
            get {
                return ResourceManager.GetString("str_dateTime", resourceCulture);
            }
        }

        internal static string str_db {
            get {
                return ResourceManager.GetString("str_db", resourceCulture);
            }
        }

        internal static string str_dbversion {
            get {
                return ResourceManager.GetString("str_dbversion", resourceCulture);
            }
        }

        internal static string str_decommisioned {
            get {
                return ResourceManager.GetString("str_decommisioned", resourceCulture);
            }
        }

        internal static string str_delete1 {
            get {
                return ResourceManager.GetString("str_delete1", resourceCulture);
            }
        }

        internal static string str_delete2 {
            get {
                return ResourceManager.GetString("str_delete2", resourceCulture);
            }
        }

        internal static string str_delete3 {
            get {
                return ResourceManager.GetString("str_delete3", resourceCulture);
            }
        }

        internal static string str_DeleteAccessFile {
            get {
                return ResourceManager.GetString("str_DeleteAccessFile", resourceCulture);
            }
        }

        internal static string str_DeleteAccessFileHeader {
            get {
                return ResourceManager.GetString("str_DeleteAccessFileHeader", resourceCulture);
            }
        }

        internal static string str_Deleted {
            get {
                return ResourceManager.GetString("str_Deleted", resourceCulture);
            }
        }

        internal static string str_DeleteErrorAD {
            get {
                return ResourceManager.GetString("str_DeleteErrorAD", resourceCulture);
            }
        }

        internal static string str_DeleteErrorADP {
            get {
                return ResourceManager.GetString("str_DeleteErrorADP", resourceCulture);
            }
        }

        internal static string str_description {
            get {
                return ResourceManager.GetString("str_description", resourceCulture);
            }
        }

        internal static string str_devices {
            get {
                return ResourceManager.GetString("str_devices", resourceCulture);
            }
        }

        internal static string str_difference {
            get {
                return ResourceManager.GetString("str_difference", resourceCulture);
            }
        }

        internal static string str_disabled {
            get {
                return ResourceManager.GetString("str_disabled", resourceCulture);
            }
        }

        internal static string str_displayname {
            get {
                return ResourceManager.GetString("str_displayname", resourceCulture);
            }
        }

        internal static string str_DLPmove {
            get {
                return ResourceManager.GetString("str_DLPmove", resourceCulture);
            }
        }

        internal static string str_domain {
            get {
                return ResourceManager.GetString("str_domain", resourceCulture);
            }
        }

        internal static string str_eDiscoverymove {
            get {
                return ResourceManager.GetString("str_eDiscoverymove", resourceCulture);
            }
        }

        internal static string str_edit {
            get {
                return ResourceManager.GetString("str_edit", resourceCulture);
            }
        }

        internal static string str_enabled {
            get {
                return ResourceManager.GetString("str_enabled", resourceCulture);
            }
        }

        internal static string str_encrypt {
            get {
                return ResourceManager.GetString("str_encrypt", resourceCulture);
            }
        }

        internal static string str_error {
            get {
                return ResourceManager.GetString("str_error", resourceCulture);
            }
        }

        internal static string str_eventpolicies {
            get {
                return ResourceManager.GetString("str_eventpolicies", resourceCulture);
            }
        }

        internal static string str_exclude {
            get {
                return ResourceManager.GetString("str_exclude", resourceCulture);
            }
        }

        internal static string str_expires {
            get {
                return ResourceManager.GetString("str_expires", resourceCulture);
            }
        }

        internal static string str_failed {
            get {
                return ResourceManager.GetString("str_failed", resourceCulture);
            }
        }

        internal static string str_failedcomment {
            get {
                return ResourceManager.GetString("str_failedcomment", resourceCulture);
            }
        }

        internal static string str_Field {
            get {
                return ResourceManager.GetString("str_Field", resourceCulture);
            }
        }

        internal static string str_fileName {
            get {
                return ResourceManager.GetString("str_fileName", resourceCulture);
            }
        }

        internal static string str_fileSaved {
            get {
                return ResourceManager.GetString("str_fileSaved", resourceCulture);
            }
        }

        internal static string str_filter {
            get {
                return ResourceManager.GetString("str_filter", resourceCulture);
            }
        }

        internal static string str_GraphLoginError {
            get {
                return ResourceManager.GetString("str_GraphLoginError", resourceCulture);
            }
        }

        internal static string str_graphMissing {
            get {
                return ResourceManager.GetString("str_graphMissing", resourceCulture);
            }
        }

        internal static string str_Groups {
            get {
                return ResourceManager.GetString("str_Groups", resourceCulture);
            }
        }

        internal static string str_include {
            get {
                return ResourceManager.GetString("str_include", resourceCulture);
            }
        }

        internal static string str_InfoBarrier {
            get {
                return ResourceManager.GetString("str_InfoBarrier", resourceCulture);
            }
        }

        internal static string str_Insights {
            get {
                return ResourceManager.GetString("str_Insights", resourceCulture);
            }
        }

        internal static string str_installEXOv2 {
            get {
                return ResourceManager.GetString("str_installEXOv2", resourceCulture);
            }
        }

        internal static string str_installEXOv2Error {
            get {
                return ResourceManager.GetString("str_installEXOv2Error", resourceCulture);
            }
        }

        internal static string str_installEXOv2Success {
            get {
                return ResourceManager.GetString("str_installEXOv2Success", resourceCulture);
            }
        }

        internal static string str_IRM {
            get {
                return ResourceManager.GetString("str_IRM", resourceCulture);
            }
        }

        internal static string str_ItemInsights {
            get {
                return ResourceManager.GetString("str_ItemInsights", resourceCulture);
            }
        }

        internal static string str_journal {
            get {
                return ResourceManager.GetString("str_journal", resourceCulture);
            }
        }

        internal static string str_lastchange {
            get {
                return ResourceManager.GetString("str_lastchange", resourceCulture);
            }
        }

        internal static string str_lastrun {
            get {
                return ResourceManager.GetString("str_lastrun", resourceCulture);
            }
        }

        internal static string str_lastrunfrom {
            get {
                return ResourceManager.GetString("str_lastrunfrom", resourceCulture);
            }
        }

        internal static string str_lic1 {
            get {
                return ResourceManager.GetString("str_lic1", resourceCulture);
            }
        }

        internal static string str_lic2 {
            get {
                return ResourceManager.GetString("str_lic2", resourceCulture);
            }
        }

        internal static string str_lic3 {
            get {
                return ResourceManager.GetString("str_lic3", resourceCulture);
            }
        }

        internal static string str_licenser {
            get {
                return ResourceManager.GetString("str_licenser", resourceCulture);
            }
        }

        internal static string str_Licenses {
            get {
                return ResourceManager.GetString("str_Licenses", resourceCulture);
            }
        }

        internal static string str_licensestatus {
            get {
                return ResourceManager.GetString("str_licensestatus", resourceCulture);
            }
        }

        internal static string str_litigation {
            get {
                return ResourceManager.GetString("str_litigation", resourceCulture);
            }
        }

        internal static string str_liveeventpolicy {
            get {
                return ResourceManager.GetString("str_liveeventpolicy", resourceCulture);
            }
        }

        internal static string str_locked {
            get {
                return ResourceManager.GetString("str_locked", resourceCulture);
            }
        }

        internal static string str_Login {
            get {
                return ResourceManager.GetString("str_Login", resourceCulture);
            }
        }

        internal static string str_loginFailed {
            get {
                return ResourceManager.GetString("str_loginFailed", resourceCulture);
            }
        }

        internal static string str_makeReport {
            get {
                return ResourceManager.GetString("str_makeReport", resourceCulture);
            }
        }

        internal static string str_MeetingInsights {
            get {
                return ResourceManager.GetString("str_MeetingInsights", resourceCulture);
            }
        }

        internal static string str_meetingpolicies {
            get {
                return ResourceManager.GetString("str_meetingpolicies", resourceCulture);
            }
        }

        internal static string str_meetingpolicy {
            get {
                return ResourceManager.GetString("str_meetingpolicy", resourceCulture);
            }
        }

        internal static string str_member {
            get {
                return ResourceManager.GetString("str_member", resourceCulture);
            }
        }

        internal static string str_messagepolicies {
            get {
                return ResourceManager.GetString("str_messagepolicies", resourceCulture);
            }
        }

        internal static string str_messagepolicy {
            get {
                return ResourceManager.GetString("str_messagepolicy", resourceCulture);
            }
        }

        internal static string str_messageto {
            get {
                return ResourceManager.GetString("str_messageto", resourceCulture);
            }
        }

        internal static string str_MFA {
            get {
                return ResourceManager.GetString("str_MFA", resourceCulture);
            }
        }

        internal static string str_mismatch {
            get {
                return ResourceManager.GetString("str_mismatch", resourceCulture);
            }
        }

        internal static string str_missing1 {
            get {
                return ResourceManager.GetString("str_missing1", resourceCulture);
            }
        }

        internal static string str_missing2 {
            get {
                return ResourceManager.GetString("str_missing2", resourceCulture);
            }
        }

        internal static string str_mode {
            get {
                return ResourceManager.GetString("str_mode", resourceCulture);
            }
        }

        internal static string str_MSCommerce {
            get {
                return ResourceManager.GetString("str_MSCommerce", resourceCulture);
            }
        }

        internal static string str_name {
            get {
                return ResourceManager.GetString("str_name", resourceCulture);
            }
        }

        internal static string str_new {
            get {
                return ResourceManager.GetString("str_new", resourceCulture);
            }
        }

        internal static string str_newReportLocked {
            get {
                return ResourceManager.GetString("str_newReportLocked", resourceCulture);
            }
        }

        internal static string str_NoAuditLog {
            get {
                return ResourceManager.GetString("str_NoAuditLog", resourceCulture);
            }
        }

        internal static string str_NoCCRule {
            get {
                return ResourceManager.GetString("str_NoCCRule", resourceCulture);
            }
        }

        internal static string str_nocompare {
            get {
                return ResourceManager.GetString("str_nocompare", resourceCulture);
            }
        }

        internal static string str_nodifference {
            get {
                return ResourceManager.GetString("str_nodifference", resourceCulture);
            }
        }

        internal static string str_noImport {
            get {
                return ResourceManager.GetString("str_noImport", resourceCulture);
            }
        }

        internal static string str_nolicense {
            get {
                return ResourceManager.GetString("str_nolicense", resourceCulture);
            }
        }

        internal static string str_none {
            get {
                return ResourceManager.GetString("str_none", resourceCulture);
            }
        }

        internal static string str_noPIM {
            get {
                return ResourceManager.GetString("str_noPIM", resourceCulture);
            }
        }

        internal static string str_noReports {
            get {
                return ResourceManager.GetString("str_noReports", resourceCulture);
            }
        }

        internal static string str_noTemplate {
            get {
                return ResourceManager.GetString("str_noTemplate", resourceCulture);
            }
        }

        internal static string str_noTemplates {
            get {
                return ResourceManager.GetString("str_noTemplates", resourceCulture);
            }
        }

        internal static string str_NotLicensedDomain {
            get {
                return ResourceManager.GetString("str_NotLicensedDomain", resourceCulture);
            }
        }

        internal static string str_NuGet {
            get {
                return ResourceManager.GetString("str_NuGet", resourceCulture);
            }
        }

        internal static string str_NugetError {
            get {
                return ResourceManager.GetString("str_NugetError", resourceCulture);
            }
        }

        internal static string str_NugetErrorHeader {
            get {
                return ResourceManager.GetString("str_NugetErrorHeader", resourceCulture);
            }
        }

        internal static string str_NugetInstall {
            get {
                return ResourceManager.GetString("str_NugetInstall", resourceCulture);
            }
        }

        internal static string str_NuGetInstallHeader {
            get {
                return ResourceManager.GetString("str_NuGetInstallHeader", resourceCulture);
            }
        }

        internal static string str_off {
            get {
                return ResourceManager.GetString("str_off", resourceCulture);
            }
        }

        internal static string str_ok {
            get {
                return ResourceManager.GetString("str_ok", resourceCulture);
            }
        }

        internal static string str_old {
            get {
                return ResourceManager.GetString("str_old", resourceCulture);
            }
        }

        internal static string str_on {
            get {
                return ResourceManager.GetString("str_on", resourceCulture);
            }
        }

        internal static string str_OrgCertificate {
            get {
                return ResourceManager.GetString("str_OrgCertificate", resourceCulture);
            }
        }

        internal static string str_OrgProductivity {
            get {
                return ResourceManager.GetString("str_OrgProductivity", resourceCulture);
            }
        }

        internal static string str_OrgReports {
            get {
                return ResourceManager.GetString("str_OrgReports", resourceCulture);
            }
        }

        internal static string str_OrgSettings {
            get {
                return ResourceManager.GetString("str_OrgSettings", resourceCulture);
            }
        }

        internal static string str_OrgSettingsError {
            get {
                return ResourceManager.GetString("str_OrgSettingsError", resourceCulture);
            }
        }

        internal static string str_OrgSettingsError2 {
            get {
                return ResourceManager.GetString("str_OrgSettingsError2", resourceCulture);
            }
        }

        internal static string str_outdated {
            get {
                return ResourceManager.GetString("str_outdated", resourceCulture);
            }
        }

        internal static string str_outOfScope {
            get {
                return ResourceManager.GetString("str_outOfScope", resourceCulture);
            }
        }

        internal static string str_owner {
            get {
                return ResourceManager.GetString("str_owner", resourceCulture);
            }
        }

        internal static string str_PDFtext {
            get {
                return ResourceManager.GetString("str_PDFtext", resourceCulture);
            }
        }

        internal static string str_permissions {
            get {
                return ResourceManager.GetString("str_permissions", resourceCulture);
            }
        }

        internal static string str_policy {
            get {
                return ResourceManager.GetString("str_policy", resourceCulture);
            }
        }

        internal static string str_printer {
            get {
                return ResourceManager.GetString("str_printer", resourceCulture);
            }
        }

        internal static string str_privacy {
            get {
                return ResourceManager.GetString("str_privacy", resourceCulture);
            }
        }

        internal static string str_Properties {
            get {
                return ResourceManager.GetString("str_Properties", resourceCulture);
            }
        }

        internal static string str_Proxy {
            get {
                return ResourceManager.GetString("str_Proxy", resourceCulture);
            }
        }

        internal static string str_PSinstall {
            get {
                return ResourceManager.GetString("str_PSinstall", resourceCulture);
            }
        }

        internal static string str_psinstallationfail {
            get {
                return ResourceManager.GetString("str_psinstallationfail", resourceCulture);
            }
        }

        internal static string str_psinstallationsuccess {
            get {
                return ResourceManager.GetString("str_psinstallationsuccess", resourceCulture);
            }
        }

        internal static string str_PSinstallError {
            get {
                return ResourceManager.GetString("str_PSinstallError", resourceCulture);
            }
        }

        internal static string str_psmessage {
            get {
                return ResourceManager.GetString("str_psmessage", resourceCulture);
            }
        }

        internal static string str_pssearch {
            get {
                return ResourceManager.GetString("str_pssearch", resourceCulture);
            }
        }

        internal static string str_pw {
            get {
                return ResourceManager.GetString("str_pw", resourceCulture);
            }
        }

        internal static string str_question {
            get {
                return ResourceManager.GetString("str_question", resourceCulture);
            }
        }

        internal static string str_QuestionInstall {
            get {
                return ResourceManager.GetString("str_QuestionInstall", resourceCulture);
            }
        }

        internal static string str_region {
            get {
                return ResourceManager.GetString("str_region", resourceCulture);
            }
        }

        internal static string str_repeat {
            get {
                return ResourceManager.GetString("str_repeat", resourceCulture);
            }
        }

        internal static string str_report {
            get {
                return ResourceManager.GetString("str_report", resourceCulture);
            }
        }

        internal static string str_ReportExists {
            get {
                return ResourceManager.GetString("str_ReportExists", resourceCulture);
            }
        }

        internal static string str_Reports {
            get {
                return ResourceManager.GetString("str_Reports", resourceCulture);
            }
        }

        internal static string str_RestictText {
            get {
                return ResourceManager.GetString("str_RestictText", resourceCulture);
            }
        }

        internal static string str_RestrictResults {
            get {
                return ResourceManager.GetString("str_RestrictResults", resourceCulture);
            }
        }

        internal static string str_result {
            get {
                return ResourceManager.GetString("str_result", resourceCulture);
            }
        }

        internal static string str_RetPol {
            get {
                return ResourceManager.GetString("str_RetPol", resourceCulture);
            }
        }

        internal static string str_roles {
            get {
                return ResourceManager.GetString("str_roles", resourceCulture);
            }
        }

        internal static string str_runreport {
            get {
                return ResourceManager.GetString("str_runreport", resourceCulture);
            }
        }

        internal static string str_savechanges {
            get {
                return ResourceManager.GetString("str_savechanges", resourceCulture);
            }
        }

        internal static string str_saveEncrypt {
            get {
                return ResourceManager.GetString("str_saveEncrypt", resourceCulture);
            }
        }

        internal static string str_savefile {
            get {
                return ResourceManager.GetString("str_savefile", resourceCulture);
            }
        }

        internal static string str_SavePDF {
            get {
                return ResourceManager.GetString("str_SavePDF", resourceCulture);
            }
        }

        internal static string str_scope {
            get {
                return ResourceManager.GetString("str_scope", resourceCulture);
            }
        }

        internal static string str_searchfor {
            get {
                return ResourceManager.GetString("str_searchfor", resourceCulture);
            }
        }

        internal static string str_security {
            get {
                return ResourceManager.GetString("str_security", resourceCulture);
            }
        }

        internal static string str_securityalert {
            get {
                return ResourceManager.GetString("str_securityalert", resourceCulture);
            }
        }

        internal static string str_Segment {
            get {
                return ResourceManager.GetString("str_Segment", resourceCulture);
            }
        }

        internal static string str_select {
            get {
                return ResourceManager.GetString("str_select", resourceCulture);
            }
        }

        internal static string str_selection1 {
            get {
                return ResourceManager.GetString("str_selection1", resourceCulture);
            }
        }

        internal static string str_selection2 {
            get {
                return ResourceManager.GetString("str_selection2", resourceCulture);
            }
        }

        internal static string str_selecttemplate {
            get {
                return ResourceManager.GetString("str_selecttemplate", resourceCulture);
            }
        }

        internal static string str_sendto {
            get {
                return ResourceManager.GetString("str_sendto", resourceCulture);
            }
        }

        internal static string str_showReport {
            get {
                return ResourceManager.GetString("str_showReport", resourceCulture);
            }
        }

        internal static string str_source {
            get {
                return ResourceManager.GetString("str_source", resourceCulture);
            }
        }

        internal static string str_status {
            get {
                return ResourceManager.GetString("str_status", resourceCulture);
            }
        }

        internal static string str_street {
            get {
                return ResourceManager.GetString("str_street", resourceCulture);
            }
        }

        internal static string str_success {
            get {
                return ResourceManager.GetString("str_success", resourceCulture);
            }
        }

        internal static string str_supervision {
            get {
                return ResourceManager.GetString("str_supervision", resourceCulture);
            }
        }

        internal static string str_Supervisionmove {
            get {
                return ResourceManager.GetString("str_Supervisionmove", resourceCulture);
            }
        }

        internal static string str_TeamsUpdate {
            get {
                return ResourceManager.GetString("str_TeamsUpdate", resourceCulture);
            }
        }

        internal static string str_telephone {
            get {
                return ResourceManager.GetString("str_telephone", resourceCulture);
            }
        }

        internal static string str_template {
            get {
                return ResourceManager.GetString("str_template", resourceCulture);
            }
        }

        internal static string str_templateused {
            get {
                return ResourceManager.GetString("str_templateused", resourceCulture);
            }
        }

        internal static string str_TmsAiPolicy {
            get {
                return ResourceManager.GetString("str_TmsAiPolicy", resourceCulture);
            }
        }

        internal static string str_TmsCompRecording {
            get {
                return ResourceManager.GetString("str_TmsCompRecording", resourceCulture);
            }
        }

        internal static string str_TmsWPPolicy {
            get {
                return ResourceManager.GetString("str_TmsWPPolicy", resourceCulture);
            }
        }

        internal static string str_transportrules {
            get {
                return ResourceManager.GetString("str_transportrules", resourceCulture);
            }
        }

        internal static string str_type {
            get {
                return ResourceManager.GetString("str_type", resourceCulture);
            }
        }

        internal static string str_UpdateRequired {
            get {
                return ResourceManager.GetString("str_UpdateRequired", resourceCulture);
            }
        }

        internal static string str_user {
            get {
                return ResourceManager.GetString("str_user", resourceCulture);
            }
        }

        internal static string str_user1 {
            get {
                return ResourceManager.GetString("str_user1", resourceCulture);
            }
        }

        internal static string str_userCanceled {
            get {
                return ResourceManager.GetString("str_userCanceled", resourceCulture);
            }
        }

        internal static string str_usercount {
            get {
                return ResourceManager.GetString("str_usercount", resourceCulture);
            }
        }

        internal static string str_valid {
            get {
                return ResourceManager.GetString("str_valid", resourceCulture);
            }
        }

        internal static string str_Value {
            get {
                return ResourceManager.GetString("str_Value", resourceCulture);
            }
        }

        internal static string str_WebinarPolicies {
            get {
                return ResourceManager.GetString("str_WebinarPolicies", resourceCulture);
            }
        }

        internal static string str_wrongUserPW {
            get {
                return ResourceManager.GetString("str_wrongUserPW", resourceCulture);
            }
        }

        internal static string str_zip {
            get {
                return ResourceManager.GetString("str_zip", resourceCulture);
            }
        }

        internal static string strAuditError {
            get {
                return ResourceManager.GetString("strAuditError", resourceCulture);
            }
        }
    }
}
