/*
 * Puts InstallerBase's ProjInstaller through Install, Commit, Uninstall and Rollback, then checks
 * the files, SQLite rows, started processes and saved state they leave behind. Each test writes
 * the layout it needs under Installer/ (config, cmdFiles, sql, customContent) and builds an
 * installer whose context holds name=value parameters. It then calls one step directly. In
 * interactive tests a drive action selects tree nodes and clicks buttons by control name, and any
 * assertion it throws is rethrown after Install returns. Output from started processes is polled
 * for, because those processes run on their own.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using InstallerBase;
using Xunit;

namespace Tests
{
    // Runs ProjInstaller as a setup's installation utility does: a context with parameters, then
    // Install, Commit and Uninstall, on an install folder written just before each test (the
    // installer lists only files accessed within the last minute). The dialog is driven from a
    // timer that its own message loop runs. Needs MONO_IOMAP=all, as the README's test command sets.
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The trailing slash lets helpers build paths by plain concatenation, as dir +
        /// relativePath, including the paths written into config values.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N")) + "/";

        public void Dispose()
        {
            // Recursive, so the whole layout, the database, the logs and the symlink all go with
            // it.
            Directory.Delete(dir, true);
        }

        private void write(string relativePath, string contents)
        {
            string path = dir + relativePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
        }

        private static string config(params string[] settings)
        {
            // settings alternates key and value: config("a", "1", "b", "2") gives two add
            // elements, a=1 and b=2.
            string adds = "";
            for (int i = 0; i < settings.Length; i += 2)
                adds += "<add key=\"" + settings[i] + "\" value=\"" + settings[i + 1] + "\" />";
            return "<?xml version=\"1.0\"?><configuration><appSettings>" + adds + "</appSettings></configuration>";
        }

        // The installer copies custom content from the lower-case Installer\customcontent.
        private void linkCustomContent()
        {
            // A relative symlink target resolves against the link's own folder, so customcontent
            // points at customContent beside it. WaitForExit makes sure the link exists before
            // Install runs.
            Process.Start(new ProcessStartInfo("ln", "-s customContent " + dir + "Installer/customcontent") { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// Each parameter is split at its first =, so a value may itself contain =. assemblypath is
        /// set after the parameters, so it always names App.exe in the folder.
        /// </summary>
        private ProjInstaller installer(params string[] parameters)
        {
            ProjInstaller projInstaller = new ProjInstaller();
            projInstaller.Context = new InstallContext();
            foreach (string parameter in parameters)
                projInstaller.Context.Parameters[parameter.Substring(0, parameter.IndexOf("="))] = parameter.Substring(parameter.IndexOf("=") + 1);
            projInstaller.Context.Parameters["assemblypath"] = dir + "App.exe";
            return projInstaller;
        }

        // Calls Install; drive, when given, works the dialog once it is shown and ends with Finish.
        private IDictionary install(ProjInstaller projInstaller, Action<Install> drive)
        {
            Exception driveFailure = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            // Until the dialog appears, OpenForms holds no Install form and each 200 ms tick does
            // nothing.
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // With drive null, as in silent installs, the timer keeps ticking without
                    // acting until it is disposed after Install.
                    if (form is Install && drive != null)
                    {
                        // Stopped before drive runs, so later ticks cannot start driving the same
                        // dialog a second time.
                        timer.Stop();
                        try
                        {
                            drive((Install)form);
                        }
                        catch (Exception ex)
                        {
                            // An assertion failing inside drive would otherwise be lost in the
                            // dialog's message loop. It is kept and the form closed so that
                            // Install can return, and it is rethrown afterwards.
                            driveFailure = ex;
                            form.Close();
                        }
                        return;
                    }
                }
            };
            timer.Start();

            IDictionary state = new Hashtable();
            try
            {
                projInstaller.Install(state);
            }
            finally
            {
                // Disposed whether Install returns or throws, so no timer outlives the test.
                timer.Dispose();
            }
            if (driveFailure != null)
                throw driveFailure;
            return state;
        }

        private static T control<T>(Install form, string name) where T : Control
        {
            // Passing true to Find searches nested containers such as tab pages. Indexing [0]
            // throws when no control has that name, which fails the test.
            return (T)form.Controls.Find(name, true)[0];
        }

        // Selects the first leaf of a tree on its tab, as a user clicks it.
        private static void select(Install form, string tabPage, string treeView)
        {
            control<TabControl>(form, "tcTabs").SelectedTab = control<TabPage>(form, tabPage);
            TreeView tree = control<TreeView>(form, treeView);
            // Follows first children down to a node with none, so the selection is a leaf. An
            // empty tree throws at this line.
            TreeNode node = tree.Nodes[0];
            while (node.Nodes.Count > 0)
                node = node.Nodes[0];
            tree.SelectedNode = node;
        }

        private static void click(Install form, string button)
        {
            control<Button>(form, button).PerformClick();
        }

        private long countRows(string database)
        {
            using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + database;
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    // Counts the rows in the table that items.sql creates, using the same SQLite
                    // provider that the installer's scripts run on.
                    command.CommandText = "SELECT COUNT(*) FROM items";
                    return (long)command.ExecuteScalar();
                }
            }
        }

        private static void waitFor(string path)
        {
            // Polls up to 50 times at 100 ms, about five seconds, then returns either way; the
            // caller's Assert reports a file that never appeared.
            for (int i = 0; i < 50 && !File.Exists(path); i++)
                Thread.Sleep(100);
        }

        // An app install: App.exe.config beside the assembly, configs, a cmd file, a SQL script and
        // custom content under Installer\.
        private void writeAppFolder(string serverConfig)
        {
            write("App.exe.config", "<configuration />");
            // The server config points the connection string at a SQLite file and the content
            // destination into the folder. Its chosen value holds the config's own name, which
            // tests look for in App.exe.config to see which config was applied.
            write("Installer/config/" + serverConfig, config("Installer.connectionString", "Data Source=" + dir + "app.db", "Installer.customContent.destinationPath", dir + "content", "chosen", serverConfig));
            write("Installer/config/default_app.config", config("chosen", "default_app.config"));
            // A shell script under a .cmd name, made executable below so it can be started as a
            // process. The file it writes shows that it ran.
            write("Installer/cmdFiles/setup.cmd", "#!/bin/sh\necho ran > " + dir + "cmd.out\n");
            Process.Start(new ProcessStartInfo("chmod", "+x " + dir + "Installer/cmdFiles/setup.cmd") { UseShellExecute = false }).WaitForExit();
            // Two GO-separated batches: one creates the table and one inserts two rows, which
            // gives the count of 2 checked later.
            write("Installer/sql/items.sql", "CREATE TABLE items (name TEXT);\nGO\nINSERT INTO items VALUES ('a');\nINSERT INTO items VALUES ('b');\nGO\n");
            write("Installer/customContent/site/readme.txt", "read me");
            linkCustomContent();
        }

        [Fact]
        public void AppInstall_AddedCmdAndSqlRun_ConfigAndContentAreCopied_StateIsSaved()
        {
            writeAppFolder("web01_app.config");
            // Checked byte for byte after the install, so the copy has to keep the raw file
            // content unchanged.
            byte[] logo = { 0x89, 0x50, 0x4E, 0x47, 0xFF, 0x00, 0xD8 };
            File.WriteAllBytes(dir + "Installer/customContent/site/logo.png", logo);
            // An older file already at the destination, so the test also shows that the copy
            // overwrites it.
            write("content/site/logo.png", "old logo");

            IDictionary state = install(installer("targetDir=" + dir, "ComputerName=web01"), form =>
            {
                // Adds the first cmd file, then the first SQL script, to the final configuration.
                // Only added items run, as the next test shows for SQL.
                select(form, "tpCmdFiles", "tvCmdFiles");
                click(form, "btnAdd");
                select(form, "tpSql", "tvSQL");
                click(form, "btnAdd");
                click(form, "btnFinish");
            });

            string appConfig = File.ReadAllText(dir + "App.exe.config");
            // The applied config's source path is recorded in a comment in App.exe.config, with
            // backslashes after the folder.
            Assert.Contains("<!-- " + dir + "Installer\\config\\web01_app.config -->", appConfig);
            Assert.Contains("value=\"web01_app.config\"", appConfig);
            Assert.Equal("read me", File.ReadAllText(dir + "content/site/readme.txt"));
            Assert.Equal(logo, File.ReadAllBytes(dir + "content/site/logo.png"));
            Assert.Equal(2, countRows(dir + "app.db"));
            waitFor(dir + "cmd.out");
            Assert.True(File.Exists(dir + "cmd.out"));
            // Install keeps connectionString, targetDir and ComputerName in the state dictionary
            // it was given.
            Assert.Equal("Data Source=" + dir + "app.db", state["connectionString"]);
            Assert.Equal(dir, state["targetDir"]);
            Assert.Equal("web01", state["ComputerName"]);
        }

        [Fact]
        public void RemoveMovesAnItemBackFromFinalConfiguration()
        {
            writeAppFolder("web01_app.config");
            string sqlNode = null;

            install(installer("targetDir=" + dir, "ComputerName=web01"), form =>
            {
                select(form, "tpSql", "tvSQL");
                click(form, "btnAdd");
                // Adding moved the only script out of tvSQL, leaving that tree empty.
                Assert.Empty(control<TreeView>(form, "tvSQL").Nodes);
                select(form, "tpFinal", "tvFinalConfig");
                TreeView final = control<TreeView>(form, "tvFinalConfig");
                // In the final tree, items sit under a node named after their kind; the sql node's
                // first child is the script just added.
                foreach (TreeNode node in final.Nodes)
                    if (node.Text == "sql")
                        final.SelectedNode = node.Nodes[0];
                // On the final tab, btnAdd moves the selected item back to its own tree, where it
                // shows up again under its file name.
                click(form, "btnAdd");
                sqlNode = control<TreeView>(form, "tvSQL").Nodes[0].Text;
                click(form, "btnFinish");
            });

            Assert.Equal("items.sql", sqlNode);
            // No script ran, so the database file was never created.
            Assert.False(File.Exists(dir + "app.db"));
        }

        /// <summary>
        /// For the computer name web01, each row writes two server configs next to
        /// default_app.config. The full name beats the prefix web, the prefixes web and we are each
        /// accepted, and names that are not prefixes fall back to default_app.config.
        /// </summary>
        [Theory]
        [InlineData("web01_app.config", "web_app.config", "web01_app.config")]
        [InlineData("web_app.config", "other_app.config", "web_app.config")]
        [InlineData("we_app.config", "other_app.config", "we_app.config")]
        [InlineData("other_app.config", "oth_app.config", "default_app.config")]
        public void ConfigIsChosenForTheServer(string first, string second, string chosen)
        {
            writeAppFolder(first);
            write("Installer/config/" + second, config("chosen", second));

            // SilentInstall=true applies the choice without any drive action.
            install(installer("targetDir=" + dir, "ComputerName=web01", "SilentInstall=true"), null);

            Assert.Contains("value=\"" + chosen + "\"", File.ReadAllText(dir + "App.exe.config"));
        }

        [Fact]
        public void ConfigNamingAServiceSwitchesToTheServiceConfig()
        {
            writeAppFolder("web01_app.config");
            // Rewrites the app config so it names a Windows service. The installer then applies
            // web01_service.config, whose chosen value proves it.
            write("Installer/config/web01_app.config", config("Installer.windowsServiceName", "AppService"));
            write("Installer/config/web01_service.config", config("Installer.windowsServiceName", "AppService", "chosen", "web01_service.config"));

            install(installer("targetDir=" + dir, "ComputerName=web01", "SilentInstall=true"), null);

            Assert.Contains("value=\"web01_service.config\"", File.ReadAllText(dir + "App.exe.config"));
        }

        // A web install: no config beside the assembly; files per environment.
        private void writeWebFolder()
        {
            // Each environment gets a config and a robots file whose names start with that
            // environment; default_logo.txt carries the default_ prefix instead.
            foreach (string environment in new string[] { "qa", "uat", "production" })
            {
                write("Installer/config/" + environment + "_web.config", config("Installer.customContent.destinationPath", dir + "wwwroot", "chosen", environment));
                write("Installer/customContent/site/" + environment + "_robots.txt", environment);
            }
            write("Installer/customContent/default_logo.txt", "logo");
            linkCustomContent();
        }

        [Fact]
        public void WebInstall_ChosenEnvironmentsFilesAreCopied_WithoutTheirPrefix()
        {
            writeWebFolder();

            install(installer("targetDir=" + dir, "ComputerName=web01"), form =>
            {
                // Choosing UAT applies uat_web.config and copies the uat robots file under the
                // plain name robots.txt.
                control<RadioButton>(form, "rbUAT").Checked = true;
                click(form, "btnFinish");
            });

            // The applied config lands in web.config in the folder, not in App.exe.config.
            Assert.Contains("<!-- " + dir + "Installer\\config\\uat_web.config -->", File.ReadAllText(dir + "web.config"));
            Assert.Equal("uat", File.ReadAllText(dir + "wwwroot/site/robots.txt"));
            Assert.Equal("logo", File.ReadAllText(dir + "wwwroot/logo.txt"));
        }

        [Fact]
        public void SilentInstallAppliesTheDefaultsAndClosesTheDialog()
        {
            writeWebFolder();

            install(installer("targetDir=" + dir, "ComputerName=web01", "SilentInstall=true"), null);

            // With no choice made, the qa environment is the one applied.
            Assert.Contains("value=\"qa\"", File.ReadAllText(dir + "web.config"));
            Assert.Equal("qa", File.ReadAllText(dir + "wwwroot/site/robots.txt"));
        }

        [Fact]
        public void FailingInstallBecomesInstallException()
        {
            writeWebFolder();
            ProjInstaller projInstaller = installer("targetDir=" + dir, "ComputerName=web01", "SilentInstall=true");

            // Passing null as the state makes Install fail here, and the caller sees the error as
            // InstallException.
            Assert.Throws<InstallException>(() => projInstaller.Install(null));
        }

        [Fact]
        public void CommitStartsTheExeNamedInTheParameters()
        {
            // A shell script named app.exe. exeName gives its path without the extension and with
            // backslashes, in Windows form.
            write("app.exe", "#!/bin/sh\necho started > " + dir + "app.out\n");
            Process.Start(new ProcessStartInfo("chmod", "+x " + dir + "app.exe") { UseShellExecute = false }).WaitForExit();
            ProjInstaller projInstaller = installer("exeName=" + (dir + "app").Replace('/', '\\'));

            // As the .NET base class does at the end of Commit, and Mono's does not.
            bool committed = false;
            projInstaller.Committed += delegate { committed = true; };
            projInstaller.Commit(new Hashtable());
            if (!committed)
                typeof(Installer).GetMethod("OnCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(projInstaller, new object[] { new Hashtable() });

            // The exe is started but not waited on, so its output file is polled for.
            waitFor(dir + "app.out");
            Assert.True(File.Exists(dir + "app.out"));
        }

        // Needs the InstallUtil stand-in linked into the runtime's directory (README).
        [Fact]
        public void UninstallRunsInstallUtilOnTheServiceExe()
        {
            Directory.CreateDirectory(dir);

            // Only targetDir and the service exe's name are given. AppService.exe.InstallLog in
            // the folder is what the InstallUtil run leaves behind.
            installer("targetDir=" + dir, "WindowsServiceExeName=AppService.exe").Uninstall(new Hashtable());

            waitFor(dir + "AppService.exe.InstallLog");
            Assert.True(File.Exists(dir + "AppService.exe.InstallLog"));
        }

        [Fact]
        public void RollbackWritesItsEventLogEntry()
        {
            // Makes Mono's event log write entries as files under this folder, one subfolder per
            // log. The variable is cleared afterwards, even on failure, so later tests get the
            // default log.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir + "eventlog");
            try
            {
                // Called with no parameters at all; Rollback writes its entry without any.
                installer().Rollback(new Hashtable());
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }

            // Reads the first entry file in the Application log and checks its source and its
            // text.
            string entry = File.ReadAllText(Directory.GetFiles(dir + "eventlog/Application", "*.log")[0]);
            Assert.Contains("Source: installer", entry);
            Assert.Contains("rollback", entry);
        }
    }
}
