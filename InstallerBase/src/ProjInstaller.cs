/*
 * Custom installer picked up by the setup host through RunInstaller(true). Install shows the
 * Install dialog, stores its connection string, install directory and server name in the saved
 * state, and then runs the base install. Any exception in that step is logged and rethrown as
 * InstallException, which fails the install. After the install commits, the Committed handler
 * builds a Commit from the same context, which launches the configured program. Uninstall
 * constructs Uninstall with the context, logs any error without rethrowing it, and then continues;
 * Rollback logs and then delegates.
 */
namespace InstallerBase
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Windows.Forms;
    using System.Diagnostics;

    [RunInstaller(true)]
    public class ProjInstaller : Installer
    {
        public ProjInstaller()
        {
            // Hooking Committed means the launch happens only after the whole install has
            // committed, not during Install.
            Committed += new InstallEventHandler(ProjInstaller_Committed);
        }

        public override void Install(IDictionary stateSaver)
        {
            try
            {
                using (Install dlg = new Install(this.Context))
                {
                    dlg.Load += new EventHandler(installFiles_Load);
                    
                    // ShowDialog blocks until the user closes the dialog, and its values are saved
                    // whatever the result is, including Cancel.
                    DialogResult result = dlg.ShowDialog();
                    // IDictionary.Add throws if a key is already present, and the catch below
                    // turns that into an InstallException.
                    stateSaver.Add("connectionString", dlg.ConnectionString);
                    stateSaver.Add("targetDir", dlg.InstallDirectory);
                    stateSaver.Add("ComputerName", dlg.ServerName);

                    switch (result)
                    {
                        case DialogResult.Cancel:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", ex.Message);
                throw new InstallException(ex.ToString());
            }
            // Reached only when the dialog step did not throw.
            base.Install(stateSaver);
        }

        private void ProjInstaller_Committed(object sender, InstallEventArgs e)
        {
            try
            {
                new Commit(this.Context);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("ProjInstaller_Committed", ex.Message);
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            EventLog.WriteEntry("installer", "rollback");
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // Errors thrown while constructing this object are logged, not rethrown.
                new Uninstall(this.Context);
            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("Project Uninstaller", ex.Message);
                }
                catch (Exception)
                {                    
                }
            }
            // This still runs when Uninstall or its logging fails, because the inner try discards
            // a failing event log write.
            base.Uninstall(savedState);
        }

        private void installFiles_Load(object sender, EventArgs e)
        {
            Install dlg = (Install)sender;
            // The Load handler keeps the dialog above other windows and gives it focus, so it is
            // not left hidden behind them.
            dlg.TopMost = true;
            dlg.Focus();
        }
    }
}
