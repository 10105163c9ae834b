namespace InstallerHost
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Does a setup's part in running an installer assembly, as an installation utility does:
    /// InstallerHost [/u] /name=value ... assemblyPath
    /// Each public Installer marked [RunInstaller(true)] gets a context holding the parameters and
    /// assemblypath, then Install and Commit (Rollback when Install fails), or Uninstall with /u.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            bool uninstall = false;
            string assemblyPath = null;
            Hashtable parameters = new Hashtable();

            foreach (string arg in args)
            {
                if (arg.ToLower() == "/u")
                    uninstall = true;
                else if (arg.StartsWith("/") && arg.Contains("="))
                    parameters[arg.Substring(1, arg.IndexOf("=") - 1)] = arg.Substring(arg.IndexOf("=") + 1);
                else
                    assemblyPath = Path.GetFullPath(arg);
            }

            if (assemblyPath == null)
            {
                Console.WriteLine("Usage: InstallerHost [/u] /name=value ... assemblyPath");
                return 2;
            }

            IDictionary state = new Hashtable();
            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetExportedTypes())
            {
                RunInstallerAttribute runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (!typeof(Installer).IsAssignableFrom(type) || type.IsAbstract || runInstaller == null || !runInstaller.RunInstaller)
                    continue;

                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext();
                foreach (DictionaryEntry parameter in parameters)
                    installer.Context.Parameters[(string)parameter.Key] = (string)parameter.Value;
                installer.Context.Parameters["assemblypath"] = assemblyPath;

                if (uninstall)
                {
                    installer.Uninstall(state);
                    Console.WriteLine(type.FullName + ": uninstalled");
                    continue;
                }

                try
                {
                    installer.Install(state);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(type.FullName + ": install failed, rolling back: " + ex.Message);
                    installer.Rollback(state);
                    return 1;
                }

                // The .NET base class raises Committed at the end of Commit; Mono's does not, so
                // it is raised here when Commit has not.
                bool committed = false;
                installer.Committed += delegate { committed = true; };
                installer.Commit(state);
                if (!committed)
                    typeof(Installer).GetMethod("OnCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
                Console.WriteLine(type.FullName + ": installed and committed");
            }

            foreach (DictionaryEntry entry in state)
                Console.WriteLine(entry.Key + " = " + entry.Value);
            return 0;
        }
    }
}
