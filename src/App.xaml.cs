/*
 * Holds the application's process-wide state as public static fields and routes unhandled
 * UI-thread exceptions into a single handler. Application_Startup subscribes to the dispatcher's
 * unhandled-exception event. The handler marks every such exception as handled and silently drops
 * those whose message mentions PointOfService. For any other exception it appends details to a
 * fixed log file, then asks the user whether to continue or quit. The remaining statics are set
 * and read by code elsewhere, so their values depend on the order in which that code runs.
 */
using System;
using System.IO;
using System.Security;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Office365Checker.model;
using Microsoft.Data.Sqlite;

namespace Office365Checker
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A plain Dictionary shared by the whole process, so concurrent writers from several
        /// threads must synchronise themselves.
        /// </summary>
        public static Dictionary<string, string> Settings = new Dictionary<string, string>(); // settings-DB

        public static SqliteConnection DBconn { get; set; } // connection to settings-DB
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only exceptions raised on the dispatcher thread after this subscription reach the
            // handler; background-thread exceptions are not routed here.
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ShowUnhandledException(e);
        }

        private void ShowUnhandledException(DispatcherUnhandledExceptionEventArgs e)
        {
            // Setting Handled before any filtering keeps WPF from ending the process, even for
            // exceptions that are then ignored.
            e.Handled = true;
            // Matching exceptions get no log entry and no dialog.
            if (!e.Exception.Message.Contains("PointOfService"))
            {
                string errorMessage = string.Format("UUPS! Diese Anzeige sollten Sie nie zu sehen bekommen.\nDer Checker hat ein Problem." +
                                                     "\nNämlich:" +
                                                     "\n\nFehler:{0}" +
                                                     "\n\nMit 'Ja' können Sie einfach fortfahren, und hoffen, das es gut geht." +
                                                     "\n Mit 'Nein' beenden Sie den Microsoft 365 Checker." +
                                                     "\nSchicken Sie bitte auf jeden Fall die Datei C:\\Data\\office365checker\\log.txt an support@vendor.example, damit wir uns um den Fehler kümmern können. Danke!",
                                                     e.Exception.Message + (e.Exception.InnerException != null ? "\n" + e.Exception.InnerException.Message : " -Keine zusätzlichen Infos"));
                // The log text repeats the dialog's detail: the outer message, plus the inner
                // exception's message on a new line when one exists.
                string exceptionString = e.Exception.Message + (e.Exception.InnerException != null ? "\n" + e.Exception.InnerException.Message : " -Keine zusätzlichen Infos-");
                // The true argument opens the log in append mode, so each entry is added after
                // earlier ones and nothing is overwritten.
                using (StreamWriter sw = new StreamWriter("C:\\Data\\office365checker\\log.txt", true))
                {

                    sw.WriteLine("-------------------------------------------------------");
                    sw.WriteLine(DateTime.Now.ToString() + ": (unhandled) " + exceptionString + Environment.NewLine);
                    sw.WriteLine(e.Exception.Source + Environment.NewLine);
                    sw.WriteLine(e.Exception.StackTrace + Environment.NewLine);
                    sw.WriteLine("-------------------------------------------------------");
                    sw.Close();
                }
                // No shuts the application down; Yes returns, and execution resumes as though the
                // exception had not occurred.
                if (MessageBox.Show(errorMessage, "Anwendungsfehler", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.No)
                {
                    App.Current.Shutdown();
                }
            }
        }
        public static Microsoft.Office.Interop.Word.Application WordApp = null;
        public static string userName = string.Empty;
        /// <summary>
        /// Shared across the app, so any code that disposes or clears it affects every later
        /// reader.
        /// </summary>
        public static SecureString password = new SecureString();
        public static bool disableNew = false;
        public static bool licensed = false;
        public static License license = new License();
        public static RunningReport runningInfo = new RunningReport();
        public static bool isRestricted = false;
        public static string restrictionField = string.Empty;
        public static string restrictionValue = string.Empty;
        public static bool adminCountOnly = false;
        #region variables, new in vers. 8
        public static string debugKey = "0";
        // ergänzungen für Vers 8
        public static string graphAPIEndpoint = "https://graph.microsoft.com/v1.0/me";
        public static string bearerToken = ""; // contains the token for Graph API beryer Authorization
        public static string certPassword = ""; // Password for certificate, only if certificate is encrypted
        public static bool useCertificate = false; // is set to true on startup when all config settings are ok
        public static string certPath = ""; // path to certifiacte, compiled from CertPath and ThumbPrint, which are user setting
        public static string certDomain = ""; // domain for multiproessel services access, ie tenant of partner
        #endregion
    }
}
