/*
 * Uninstalls a Windows service during package removal. The constructor reads custom action
 * parameters from the install context and, when a service executable name is given, runs the
 * framework's InstallUtil with /u on that executable and waits for it. Exceptions never leave the
 * constructor.
 */
using System;
using System.Diagnostics;
using System.Configuration.Install;
using System.IO;
using System.Runtime.InteropServices;

namespace InstallerBase
{
    public class Uninstall
    {
        private string windowsServiceExeName = "";
        private string connectionString = "";
        private string installDirectory = "";
        private string originalConfigFilePath = "";
        private string serverName = "";

        public Uninstall(InstallContext installContext)
        {
            try
            {
                getCustomActionVariables(installContext);
                // A missing WindowsServiceExeName parameter leaves the field null, so Trim throws
                // and the empty catch below skips removal silently.
                if (windowsServiceExeName.Trim().Length > 0)
                {
                    uninstallService();
                }
            }
            catch (Exception)
            {
            }

        }

        private void getCustomActionVariables(InstallContext installContext)
        {
            installDirectory = installContext.Parameters["targetDir"];
            serverName = installContext.Parameters["ComputerName"];
            // For example, an assemblypath of C:\App\Setup.dll gives C:\App\Setup.dll.config.
            originalConfigFilePath = installContext.Parameters["assemblypath"] + ".config";
            connectionString = installContext.Parameters["connectionString"];
            windowsServiceExeName = installContext.Parameters["WindowsServiceExeName"];
        }

        private void uninstallService()
        {
            try
            {
                using (Process myProcess = new Process())
                {
                    // The installation utility of the framework this installer runs on.
                    myProcess.StartInfo.FileName = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "InstallUtil");
                    // The quotes keep spaces intact: targetDir C:\Program Files\App and Svc.exe
                    // give /u "C:\Program Files\App\Svc.exe".
                    myProcess.StartInfo.Arguments = "/u \"" + installDirectory + "\\" + windowsServiceExeName + "\"";
                    myProcess.Start();
                    // Removal goes on only once the utility has finished with the service.
                    myProcess.WaitForExit();
                    // This entry is written whatever exit code InstallUtil returned.
                    EventLog.WriteEntry("Uninstalled Service", installDirectory + "\\" + windowsServiceExeName);
                }
            }
            catch (Exception ex)
            {
                // The inner try keeps a failure to write the event log from escaping as well.
                try
                {
                    EventLog.WriteEntry("uninstallService", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
