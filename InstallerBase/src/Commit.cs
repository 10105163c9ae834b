/*
 * Runs at install commit time: it reads the exeName parameter from the installer context, launches
 * that program, then writes every context parameter to the event log. The constructor does all the
 * work by calling init, which calls getCustomActionVariables, which calls startApp. Each step
 * catches its own exceptions and logs their message to the event log.
 */
namespace InstallerBase
{
    using System;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    public class Commit
    {
        /// <summary>
        /// Program name from the exeName parameter; startApp may append .exe to it before
        /// launching.
        /// </summary>
        private string exeName = "";
        /// <summary>
        /// Directory prefix for exeName, left empty when exeName already contains a backslash, so a
        /// path that is already given is used as it stands.
        /// </summary>
        private string exePath = "";

        public Commit(InstallContext installContext)
        {
            try
            {
                EventLog.WriteEntry("commit", "");
                init(installContext);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - Committed", ex.Message);
            }
        }

        public void init(InstallContext installContext)
        {
            try
            {
                getCustomActionVariables(installContext);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - Committed.init", ex.Message);
            }
        }

        private void getCustomActionVariables(InstallContext installContext)
        {
            try
            {
                exeName = installContext.Parameters["exeName"];

                // The launch runs before the parameter dump, so the program starts even if writing
                // the parameters to the log fails.
                startApp();

                foreach (string key in installContext.Parameters.Keys)
                {
                    EventLog.WriteEntry("params - Commit", key + " = " + installContext.Parameters[key].ToString());
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - Committed.getCustomActionVariables", ex.Message);
            }
        }

        private void startApp()
        {
            try
            {
                if (exeName != null && exeName.Length > 0)
                {
                    // The test ignores case, so "MyApp" becomes "MyApp.exe" while "myapp.EXE" is
                    // left unchanged.
                    if (!exeName.ToLower().Contains(".exe"))
                        exeName += ".exe";

                    // A bare name such as "MyApp.exe" is resolved against the directory of the
                    // running installer assembly, with a trailing backslash added between them.
                    if (!exeName.Contains("\\"))
                        exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

                    Process.Start(exePath + exeName);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - Committed.startApp", ex.Message);
            }
        }
    }
}
