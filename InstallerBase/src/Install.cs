using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace InstallerBase
{
    public partial class Install : Form
    {
        #region variables & constants
        /// <summary>
        /// Released by the Dispose override only when non-null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Machine name from the ComputerName parameter; config lookups try it as is, with its
        /// digits removed, and as something a config file prefix must start.
        /// </summary>
        private string serverName = "";
        /// <summary>
        /// Target directory from targetDir; the Installer paths are built by appending to it
        /// directly, so it is expected to end with a separator.
        /// </summary>
        private string installDirectory = "";
        /// <summary>
        /// Root folder for custom content copies, read from
        /// Installer.customContent.destinationPath; applyFinalSettings falls back to
        /// installDirectory when it is empty.
        /// </summary>
        private string customContentDestinationPath = "";

        /// <summary>
        /// Destination of the chosen config file: the assembly path plus .config, or web.config in
        /// the install directory for web installs.
        /// </summary>
        private string originalConfigFilePath = "";
        /// <summary>
        /// Full path of the config file picked by setConfigFileInfo or
        /// setFinalConfigForEnvironment; empty when none was found, which makes
        /// setInstallerConfigInfo fail to load and keep its previous values.
        /// </summary>
        private string configFileToUse = "";
        private string configToUseFileName = "";
        /// <summary>
        /// Used by executeSQL for every script; reset to empty when the loaded config has no
        /// Installer.connectionString key.
        /// </summary>
        private string connectionString = "";
        private string customContentConnectionString = "";

        /// <summary>
        /// WindowsServiceName reads this before switching modes, and changes it through the
        /// ConfigType property so the file choice is redone.
        /// </summary>
        private ConfigTypes configType;
        /// <summary>
        /// Parsed from SilentInstall; when true, OnLoad applies the final tree built by init and
        /// closes without user input.
        /// </summary>
        private bool silentInstall = false;

        /// <summary>
        /// Starting environment for web mode, matching the QA radio button that InitializeComponent
        /// checks; used as a file name prefix by filterContentForCurrentEnvironment.
        /// </summary>
        private string selectedEnvironment = "qa";

        /// <summary>
        /// File lists for the four Installer subfolders, holding FileInfo items; getContentFiles
        /// replaces a list whenever its folder exists and otherwise leaves it as it was, possibly
        /// null.
        /// </summary>
        private ArrayList sqlFiles;
        private ArrayList cmdFiles;
        private ArrayList configFiles;
        private ArrayList customContentFiles;
        /// <summary>
        /// Scratch list shared by removeContentFromTreeView and getChildNodes; callers receive this
        /// same object, it is also stored as a node Tag, and the next removal clears it. Several
        /// methods declare a local of the same name that hides it.
        /// </summary>
        private ArrayList nodePaths;

        private string customContentDestination = "";
        private string windowsServiceName = "";
        private InstallerModes installerMode;
        string assemblyPath = "";

        /// <summary>
        /// Signature of installCompleted: the sender plus whether the install succeeded.
        /// </summary>
        public delegate bool installEventHandler(object sender, bool installResult);
        public event installEventHandler installCompleted;

        public enum InstallerModes
        {
            Install,
            Uninstall,
            Rollback
        }

        /// <summary>
        /// The lower-case member names become part of config file names, e.g. server web01 with web
        /// gives web01_web.config.
        /// </summary>
        public enum ConfigTypes
        {
            app,
            web,
            service
        }

        #endregion

        #region properties
        /// <summary>
        /// Value read from Installer.connectionString in the last config file loaded.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// Write-only list setters; getContentFiles overwrites a list whenever its folder exists,
        /// so a value set here survives only when that folder is missing.
        /// </summary>
        public ArrayList ConfigFiles
        {
            set { configFiles = value; }
        }

        public ArrayList CustomContentFiles
        {
            set { customContentFiles = value; }
        }

        public ArrayList CmdFiles
        {
            set { cmdFiles = value; }
        }

        public ArrayList SqlFiles
        {
            set { sqlFiles = value; }
        }

        /// <summary>
        /// The setter's steps run in order: the field is stored first so WindowsServiceName sees
        /// the new type, then the config file is chosen from the current configFiles, its installer
        /// settings are read, and finally the folders are rescanned.
        /// </summary>
        public ConfigTypes ConfigType
        {
            get
            {
                return configType;
            }
            set
            {
                configType = value;
                setConfigFileInfo(configType);
                setInstallerConfigInfo(configFileToUse);
                getContentFiles();
            }
        }

        public string InstallDirectory
        {
            get { return installDirectory; }
        }

        public bool SilentInstall
        {
            get { return silentInstall; }
        }

        public string WindowsServiceName
        {
            get { return windowsServiceName; }
            set
            {
                if (value.Length > 0)
                {
                    windowsServiceName = value;
                    // A non-empty name switches ConfigType to service once, and that setter picks
                    // the *_service.config file and reads its settings again. An empty value
                    // changes nothing.
                    if (configType != ConfigTypes.service)
                        ConfigType = ConfigTypes.service;
                }
            }
        }

        public string OriginalConfigFilePath
        {
            get { return originalConfigFilePath; }
            set { originalConfigFilePath = value; }
        }

        public string CustomContentDestinationPath
        {
            get { return customContentDestinationPath; }
            set { customContentDestinationPath = value; }
        }

        public string ServerName
        {
            get { return serverName; }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Errors from building the controls or from init are logged and swallowed, so the form can
        /// still be shown partly initialised.
        /// </summary>
        public Install(InstallContext installContext)
        {
            try
            {
                InitializeComponent();
                init(installContext);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "Install " + ex.Message);
            }
        }

        /// <summary>
        /// Parameters come first, then the file scan that setConfigFileInfo needs inside
        /// determineAssemblyType, then the chosen file's settings (read again after the ConfigType
        /// setter already read them), then the trees. Any exception stops the remaining steps and
        /// is only logged.
        /// </summary>
        public void init(InstallContext installContext)
        {
            try
            {
                nodePaths = new ArrayList();
                getCustomActionVariables(installContext);
                getContentFiles();
                determineAssemblyType();
                setInstallerConfigInfo(configFileToUse);
                populateTreeViews();

                // App and service installs have no environment choice, so that tab is dropped and
                // defaults are moved to the final tree; web installs hide the button, open the
                // Environment tab and build the final tree for selectedEnvironment.
                if (configType == ConfigTypes.app || configType == ConfigTypes.service)
                {
                    tcTabs.TabPages.Remove(tpEnvironment);
                    setDefaultFinalConfigSettings();
                }
                else
                {
                    btnAdd.Visible = false;
                    tcTabs.SelectedTab = tpEnvironment;
                    setFinalConfigForEnvironment(selectedEnvironment);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "init " + ex.Message);
            }
        }

        /// <summary>
        /// In silent mode the final tree is applied and the form closes during its own load, before
        /// base.OnLoad raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (silentInstall)
            {
                applyFinalSettings(tvFinalConfig, ConfigType);
                Close();
            }

            base.OnLoad(e);
        }
        /// <summary>
        /// Parameter lookups return null for absent keys; a null targetDir or ComputerName
        /// concatenates as empty text in later paths.
        /// </summary>
        private void getCustomActionVariables(InstallContext installContext)
        {
            installDirectory = installContext.Parameters["targetDir"];
            serverName = installContext.Parameters["ComputerName"];
            // The config destination is the assembly path with .config appended, e.g.
            // C:\App\Svc.exe becomes C:\App\Svc.exe.config; with no assemblypath it is just
            // .config.
            originalConfigFilePath = installContext.Parameters["assemblypath"] + ".config";
            // A missing or unparsable value leaves silentInstall false.
            Boolean.TryParse(installContext.Parameters["SilentInstall"], out silentInstall);

            string pInstallMode = installContext.Parameters["installerMode"];
            if (pInstallMode != null && pInstallMode.Length > 0)
            {
                // Matched case-insensitively against InstallerModes; an unknown name throws, which
                // init logs before skipping its remaining steps.
                installerMode = (InstallerModes)Enum.Parse(typeof(InstallerModes), pInstallMode, true);
            }
            else
                installerMode = InstallerModes.Install;
        }

        /// <summary>
        /// Treats the install as web when the assembly's .config file is absent or the path names
        /// installerhelper.exe, redirecting the destination to web.config; otherwise app. Either
        /// assignment runs the full ConfigType setter.
        /// </summary>
        private void determineAssemblyType()
        {
            try
            {
                if (!File.Exists(OriginalConfigFilePath) || originalConfigFilePath.ToLower().Contains("installerhelper.exe"))
                {
                    OriginalConfigFilePath = InstallDirectory + "web.config";
                    ConfigType = ConfigTypes.web;
                }
                else
                    ConfigType = ConfigTypes.app;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - determineAssemblyType", ex.Message);
            }
        }

        public void setConfigFileInfo(ConfigTypes configType)
        {
            setConfigFileInfo(installDirectory, configType);
        }

        /// <summary>
        /// Picks configFileToUse through fallbacks, each tried only while the previous name is
        /// neither in configFiles nor on disk: &lt;server&gt;_&lt;type&gt;.config, the same with
        /// digits stripped, the first config file whose text before its first underscore starts the
        /// server name (type ignored), then default_&lt;type&gt;.config. Example: server WEBSRV02,
        /// type web, only web_web.config present: WEBSRV02_web.config and WEBSRV_web.config fail,
        /// and the scan accepts web_web.config because websrv02 starts with web.
        /// </summary>
        private void setConfigFileInfo(string installDirectory, ConfigTypes configType)
        {
            string configPath = "";
            string configFileName = "";

            try
            {
                configPath = installDirectory + "Installer\\config\\" + getConfigFileName("", serverName, configType);

                if (!(isValidConfig(getConfigFileName("", serverName,configType))
                    || File.Exists(configPath)))
                {
                    configPath = installDirectory + "Installer\\config\\" + getConfigFileName("", Regex.Replace(serverName, "[0-9]", ""), configType);
                }

                if (!(isValidConfig(getConfigFileName("", Regex.Replace(serverName, "[0-9]", ""), configType))
                    || File.Exists(configPath)))
                {
                    foreach (FileInfo file in configFiles)
                    {
                        // A config file name with no underscore makes IndexOf return -1 and
                        // Substring throw; the catch below then leaves configFileToUse empty.
                        configFileName = file.Name.Substring(0, file.Name.IndexOf("_"));
                        configPath = installDirectory + "Installer\\config\\" + file.Name;

                        if (serverName.ToLower().StartsWith(configFileName.ToLower()) && File.Exists(configPath))
                        {
                            break;
                        }
                        // Cleared after each miss, so a scan with no match leaves an empty path
                        // that fails the existence test below.
                        configPath = "";
                    }
                }

                if (!(isValidConfig(getConfigFileName("", serverName, configType)) 
                    || File.Exists(configPath)))
                {
                    configPath = installDirectory + "Installer\\config\\" + getConfigFileName("", "default", configType);
                }

                // If default_<type>.config is missing too, the path is emptied and the miss
                // logged; the catch does the same for any exception, including a null configFiles.
                if(!(isValidConfig(getConfigFileName("", "default", configType))
                    || File.Exists(configPath)))
                {
                    EventLog.WriteEntry("setting configFile to nothing", "Couldn't find " + configPath);
                    configPath = "";
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer - setConfigFileInfo", ex.Message);
                configPath = "";
            }
            configFileToUse = configPath;
        }

        /// <summary>
        /// Case-insensitive match of a bare file name against configFiles; throws when configFiles
        /// is null, which every caller here catches.
        /// </summary>
        private bool isValidConfig(string configName)
        {
            foreach (FileInfo fileInfo in configFiles)
            {
                if (fileInfo.Name.ToLower() == configName.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds each list from its Installer subfolder, keeping only files last accessed within
        /// the past minute and dropping names containing _uninstall; custom content includes files
        /// in all subfolders. A missing folder leaves that list as it was, and an exception stops
        /// the lists after it from being rebuilt.
        /// </summary>
        private void getContentFiles()
        {
            try
            {
                DirectoryInfo configDirectory = new DirectoryInfo(installDirectory + "Installer\\config");

                if (configDirectory.Exists)
                {
                    // The list is replaced rather than appended to, so files outside the
                    // one-minute window on this scan drop out even if an earlier scan kept them.
                    configFiles = new ArrayList();
                    foreach(FileInfo fileInfo in configDirectory.GetFiles())
                    {
                        if (fileInfo.LastAccessTime > DateTime.Now.AddMinutes(-1))
                            configFiles.Add(fileInfo);
                    }
                    configFiles = removeUninstallFiles(configFiles);
                }

                DirectoryInfo cmdDirectory = new DirectoryInfo(installDirectory + "\\Installer\\cmdFiles");

                if (cmdDirectory.Exists)
                {
                    cmdFiles = new ArrayList();
                    foreach(FileInfo fileInfo in cmdDirectory.GetFiles())
                    {
                        if (fileInfo.LastAccessTime > DateTime.Now.AddMinutes(-1))
                            cmdFiles.Add(fileInfo);
                    }
                    cmdFiles = removeUninstallFiles(cmdFiles);
                }
                
                DirectoryInfo sqlDirectory = new DirectoryInfo(installDirectory + "\\Installer\\sql");
                
                if (sqlDirectory.Exists)
                {
                    sqlFiles = new ArrayList();
                    foreach(FileInfo fileInfo in sqlDirectory.GetFiles())
                    {
                        if (fileInfo.LastAccessTime > DateTime.Now.AddMinutes(-1))
                            sqlFiles.Add(fileInfo);
                    }
                    sqlFiles = removeUninstallFiles(sqlFiles);
                }

                DirectoryInfo customContentDirectory = new DirectoryInfo(installDirectory + "\\Installer\\customContent");

                if (customContentDirectory.Exists)
                {
                    customContentFiles = new ArrayList();
                    foreach (FileInfo fileInfo in getFiles(customContentDirectory, true))
                    {
                        if (fileInfo.LastAccessTime > DateTime.Now.AddMinutes(-1))
                            customContentFiles.Add(fileInfo);
                    }
                    customContentFiles = removeUninstallFiles(customContentFiles);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("getContentFiles", ex.Message);
            }
        }

        /// <summary>
        /// The folder's own files come first, then each subfolder's files, recursively, when
        /// getChildren is true.
        /// </summary>
        private ArrayList getFiles(DirectoryInfo parentDirectory, Boolean getChildren)
        {
            ArrayList files = new ArrayList(parentDirectory.GetFiles());

            if(getChildren)
            {
                foreach(DirectoryInfo childDirectory in parentDirectory.GetDirectories())
                {
                    files.AddRange(getFiles(childDirectory, true));
                }
            }
            return files;
        }

        /// <summary>
        /// Keeps entries whose string form does not contain _uninstall in any case; order is
        /// preserved and the input list is left unchanged.
        /// </summary>
        private ArrayList removeUninstallFiles(ArrayList contentFiles)
        {
            ArrayList newContentFiles = new ArrayList();
            for (int i = 0; i < contentFiles.Count; i++)
            {
                if (!contentFiles[i].ToString().ToLower().Contains("_uninstall"))
                    newContentFiles.Add(contentFiles[i]);
            }
            return newContentFiles;
        }

        /// <summary>
        /// Adds one node chain per file, using its path below the named folder, and removes the tab
        /// of any folder whose list is null or empty. Every call ends at the path overload with an
        /// empty tag.
        /// </summary>
        private void populateTreeViews()
        {
            if (configFiles != null && configFiles.Count > 0)
            {
                foreach (FileInfo fileInfo in configFiles)
                {
                    ArrayList nodePaths = new ArrayList();
                    // For C:\App\Installer\config\web01_web.config this yields web01_web.config,
                    // so tvConfig holds bare file names.
                    nodePaths.Add(getDirectoryPath("config", fileInfo.FullName));
                    addContentToTreeView(tvConfig, nodePaths);
                }
            }
            else
                tcTabs.TabPages.Remove(tpConfigs);

            // The else pairs with the if, not the foreach, so the tab is removed only when the
            // list is null or empty.
            if (cmdFiles != null && cmdFiles.Count > 0)
                foreach (FileInfo fileInfo in cmdFiles)
                    addContentToTreeView(tvCmdFiles, getDirectoryPath("cmdfiles", fileInfo.FullName), new ArrayList());
            else
                tcTabs.TabPages.Remove(tpCmdFiles);

            if (sqlFiles != null && sqlFiles.Count > 0)
                foreach (FileInfo fileInfo in sqlFiles)
                    addContentToTreeView(tvSQL, getDirectoryPath("sql", fileInfo.FullName), new ArrayList());
            else
                tcTabs.TabPages.Remove(tpSql);

            if (customContentFiles != null && customContentFiles.Count > 0)
                foreach (FileInfo fileInfo in customContentFiles)
                    addContentToTreeView(tvCustomContent, getDirectoryPath("customcontent", fileInfo.FullName), new ArrayList());
            else
                tcTabs.TabPages.Remove(tpCustomContent);
        }

        /// <summary>
        /// Moves the selected branch between a source tree and tvFinalConfig, choosing the
        /// direction from the caption that tcTabs_TabSelectedIndexChanged sets. Only TreeView
        /// controls on the current tab act; labels are skipped. Any exception is logged and
        /// rethrown as InstallException.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                ArrayList nodePaths = new ArrayList();
                Button button = (Button)sender;
                foreach (Control control in tcTabs.SelectedTab.Controls)
                {
                    if (button.Text == "Add")
                    {
                        if (control is TreeView)
                        {
                            TreeView tvToAddTo = (TreeView)control;

                            TreeNode selectedNode = tvToAddTo.SelectedNode;
                            if (selectedNode != null)
                            {
                                //It has to work that way since the system won't let you move a node you're currently in. 
                                nodePaths = removeContentFromTreeView(selectedNode);

                                addContentToTreeView(tvFinalConfig, nodePaths);
                            }
                            else
                                MessageBox.Show("You must select something to add");
                        }
                    }
                    else if (button.Text == "Remove")
                    {
                        if (control is TreeView)
                        {
                            TreeView tvToRemoveFrom = (TreeView)control;
                            TreeNode selectedNodeToRemove = tvToRemoveFrom.SelectedNode;

                            if (selectedNodeToRemove != null)
                            {
                                TreeNode tnTopLevel = getTopLevelNode(selectedNodeToRemove);
                                nodePaths = removeContentFromTreeView(selectedNodeToRemove);

                                // The first recorded path starts with the tree name, e.g.
                                // FinalConfig\config\web01_web.config; its second segment names
                                // the source tree, and tv plus that segment is searched by name
                                // across all child controls.
                                string topLevelNodePath = nodePaths[0].ToString().Split('\\')[1];

                                Control[] ctrls = this.Controls.Find("tv" + topLevelNodePath, true);

                                addContentToTreeView((TreeView)ctrls[0], nodePaths);
                            }
                            else
                                MessageBox.Show("You must select something to remove");
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "btnAdd_Click " + ex.Message);
                throw new InstallException(ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds a backslash path as a chain of nodes and merges it into tvToAddTo. The path is
        /// lower-cased and stripped of finalconfig\ and of this tree's own name without tv, so
        /// FinalConfig\config\a.config sent to tvConfig becomes a.config, while config\a.config
        /// sent to tvFinalConfig stays as is. The finished chain is added back at the root level,
        /// then the tree is expanded.
        /// </summary>
        private void addContentToTreeView(TreeView tvToAddTo, string path, ArrayList tag)
        {
            try
            {
                path = path.ToLower().Replace("finalconfig\\", "");
                path = path.Replace(tvToAddTo.Name.Substring(2).ToLower() + "\\", "");

                string[] splitPath = path.Split('\\');
                TreeNode foundNode = new TreeNode();
                TreeNode rootNode = new TreeNode();
                TreeNode parentNode = new TreeNode();
                TreeNode childNode;

                for (int i = 0; i < splitPath.Length; i++)
                {
                    foundNode = findTreeNodeByText(tvToAddTo, splitPath[i], true);

                    if (foundNode == null)
                    {
                        // The root being rebuilt is detached from the tree, so the whole-tree
                        // search cannot see its children; this looks under the previous segment's
                        // node instead. On the first segment parentNode is a fresh empty node and
                        // finds nothing.
                        TreeNode foundChild = findChildNode(parentNode, splitPath[i]);
                        if (foundChild != null)
                            foundNode = foundChild;
                    }

                    if (foundNode != null)
                    {
                        // A second config file merges into the existing config branch here; the
                        // warning is shown, but the file is still added.
                        if (foundNode.Text.ToLower() == "config")
                        {
                            MessageBox.Show("You can only have one config file.  You will have to remove one of your config files for a valid install");
                        }
                        childNode = foundNode;
                        // A node must be detached before it can be added under another parent, so
                        // the first same-named node found anywhere in the tree is removed and
                        // moves with its whole subtree.
                        foundNode.Remove();
                    }
                    else
                    {
                        childNode = new TreeNode(splitPath[i]);
                    }

                    // Every node on the path gets the same tag object; every caller passes a new
                    // empty list, which makes removeContentFromTreeView rebuild the paths from
                    // scratch.
                    childNode.Tag = tag;
                    if (i == 0)
                    {
                        rootNode = childNode;
                    }
                    else
                    {
                        parentNode.Nodes.Add(childNode);
                    }

                    parentNode = childNode;
                }

                rootNode.Tag = tag;
                tvToAddTo.Sort();
                tvToAddTo.Nodes.Add(rootNode);

                tvToAddTo.ExpandAll();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("addContentToTreeView", ex.Message);
            }
        }

        /// <summary>
        /// Adds the recorded paths in list order; a parent path comes before its descendants, so
        /// the parent chain exists when each child is merged under it.
        /// </summary>
        private void addContentToTreeView(TreeView tvToAddTo, ArrayList nodePaths)
        {
            foreach (string nodePath in nodePaths)
            {
                addContentToTreeView(tvToAddTo, nodePath, new ArrayList());
            }
        }

        /// <summary>
        /// Detaches the selected node along with any chain of ancestors that have it as their only
        /// child, and returns paths for the selected node and all its descendants, each prefixed
        /// with its tree name without tv. Example: selecting web01_web.config, the only child of
        /// config in tvFinalConfig, removes config too and returns
        /// FinalConfig\config\web01_web.config. If the top node already has a non-empty tag, the
        /// list is returned as the previous removal left it.
        /// </summary>
        private ArrayList removeContentFromTreeView(TreeNode tnToRemove)
        {
            TreeNode tnTopLevel = getTopLevelNode(tnToRemove, 1);

            if (tnTopLevel.Text == "tvFinalConfig")
                tnTopLevel = tnTopLevel.FirstNode;

            if(tnTopLevel.Tag == null || ((ArrayList)tnTopLevel.Tag).Count == 0)
            {
                nodePaths.Clear();
                nodePaths.Add(tnToRemove.TreeView.Name.Substring(2) + "\\" + tnToRemove.FullPath);
                getChildNodes(tnToRemove);
                tnTopLevel.Tag = nodePaths;
            }

            tnTopLevel.Remove();

            return nodePaths;
        }

        /// <summary>
        /// Pre-order walk that appends each descendant's path to the shared nodePaths list and tags
        /// the node with a one-item list of its own path. An error is logged and ends the walk of
        /// the current level only.
        /// </summary>
        private TreeNodeCollection getChildNodes(TreeNode parentNode)
        {
            TreeNodeCollection childNodes = parentNode.Nodes;
            try
            {
                foreach (TreeNode tn in childNodes)
                {
                    nodePaths.Add(parentNode.TreeView.Name.Substring(2) + "\\" + tn.FullPath);

                    ArrayList arrTag = new ArrayList();
                    arrTag.Add(parentNode.TreeView.Name.Substring(2) + "\\" + tn.FullPath);
                    tn.Tag = arrTag;

                    if (tn.Nodes != null && tn.Nodes.Count > 0)
                        getChildNodes(tn);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("getChildNodes", ex.Message);
            }
            return childNodes;
        }

        /// <summary>
        /// With children 0 this climbs to the root; otherwise it climbs only while the parent has
        /// exactly that many children. Example with 1: a file under sub under customcontent, where
        /// sub holds one file and customcontent two folders, stops at sub.
        /// </summary>
        private TreeNode getTopLevelNode(TreeNode startingNode, int children)
        {
            TreeNode parent = startingNode;
            while (parent.Parent != null)
            {
                if (children == 0)
                    parent = parent.Parent;
                else if (parent.Parent.Nodes.Count == children)
                   parent = parent.Parent;
                else
                    break;
            }
            return parent;
        }

        /// <summary>
        /// Follows Parent links to the root; a root node returns itself.
        /// </summary>
        private TreeNode getTopLevelNode(TreeNode startingNode)
        {
            TreeNode parent = startingNode;
            if (parent.Parent != null)
            {
                while (parent.Parent != null)
                   parent = parent.Parent;
            }
            return parent;
        }
        private string getDirectoryPath(string directory, string path)
        {
            // Everything up to and including "\<directory>\" is stripped, and the directory must
            // be given in lower case. Example: "installer" on "C:\App\Installer\config\a.config"
            // is found at index 6, and 6 + 9 + 2 = 17 leaves "config\a.config". A path without the
            // folder, or with it at index 0, comes back unchanged. "/" separators count as "\".
            path = path.Replace(Path.DirectorySeparatorChar, '\\');
            int remove = path.ToLower().IndexOf("\\" + directory + "\\");

            if (remove > 0)
            {
                remove = remove + directory.Length + 2;
                if (remove < path.Length)
                    path = path.Substring(remove);
                else
                    path = "";
            }
            return path;
        }

        /// <summary>
        /// Applies the final tree, then disposes and closes the form; a copy failure raises
        /// InstallException out of this handler before the form is disposed.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            applyFinalSettings(tvFinalConfig, ConfigType);
            Dispose();
            Close();    
        }

        /// <summary>
        /// Each top-level node names a source folder, and each child under it is handled in order.
        /// Folder names are matched by substring in a fixed order, so config is tested before cmd,
        /// sql and customcontent. Config children are each copied onto originalConfigFilePath, so
        /// when there are several the last one wins.
        /// </summary>
        private void applyFinalSettings(TreeView tvFinalConfig, ConfigTypes configType)
        {
            foreach (TreeNode tn in tvFinalConfig.Nodes)
            {
                foreach (TreeNode childNode in tn.Nodes)
                {
                    if (tn.Text.ToLower().Contains("config"))
                        copyFile(installDirectory + "Installer\\config\\" + childNode.Text, originalConfigFilePath);
                    else if (tn.Text.ToLower().Contains("cmd"))
                        executeCmd(installDirectory + "Installer\\cmdFiles\\" + childNode.Text);
                    else if (tn.Text.ToLower().Contains("sql"))
                        executeSQL(installDirectory + "Installer\\sql" + "\\" + childNode.Text);
                    else if (tn.Text.ToLower().Contains("customcontent"))
                    {
                        // The fallback is stored in the field, so later entries and later calls
                        // use it too.
                        if (customContentDestinationPath.Length == 0)
                            customContentDestinationPath = installDirectory;

                        foreach (TreeNode treeNode in getDeepestChildNode(childNode))
                        {
                            // FullPath starts with the customcontent top node, which is removed so
                            // the destination mirrors the folder layout below it. Example: C:\Site
                            // with customcontent\css\site.css gives C:\Site\css\site.css.
                            string destinationFile = customContentDestinationPath + "\\" + treeNode.FullPath.ToLower().Replace("customcontent\\", "");

                            // Web installs drop the file name's prefix up to its first underscore,
                            // so qa_robots.txt is written as robots.txt; the source path keeps the
                            // prefixed name.
                            if (configType == ConfigTypes.web && treeNode.Text.Contains("_"))
                            {
                                 destinationFile = destinationFile.Replace(treeNode.Text, "");
                                 destinationFile += treeNode.Text.Substring(treeNode.Text.IndexOf("_") + 1);
                            }

                            copyFile(installDirectory + "Installer\\" + treeNode.FullPath, destinationFile);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Collects leaf nodes below startingNode depth-first; a node with no children is returned
        /// as its own only leaf, so a file placed directly under customcontent is still copied.
        /// </summary>
        private ArrayList getDeepestChildNode(TreeNode startingNode)
        {
            ArrayList nodes = new ArrayList();
            TreeNodeCollection childNodes = startingNode.Nodes;
            if (childNodes.Count > 0)
            {
                foreach (TreeNode tn in childNodes)
                {
                    if (tn.Nodes != null && tn.Nodes.Count > 0)
                        nodes.AddRange(getDeepestChildNode(tn));
                    else
                        nodes.Add(tn);
                }
            }
            else
                nodes.Add(startingNode);
            return nodes;
        }

        /// <summary>
        /// Depth-first, case-insensitive search: each root is tested, then its subtree, before the
        /// next root. With includeChildNodes false, only roots are compared. Returns null when
        /// nothing matches.
        /// </summary>
        private TreeNode findTreeNodeByText(TreeView treeView, string treeNodeText, bool includeChildNodes)
        {
            TreeNode returnValue = null;
            foreach (TreeNode tn in treeView.Nodes)
            {
                if (tn.Text.ToLower() == treeNodeText.ToLower())
                    return tn;

                if (includeChildNodes && tn.Nodes.Count > 0)
                    returnValue = findTreeNodeByText(tn, treeNodeText, includeChildNodes);

                if (returnValue != null)
                    return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Checks all direct children before descending into any of them, so a match one level down
        /// wins over a deeper one in an earlier branch; startNode itself is never compared.
        /// </summary>
        private TreeNode findTreeNodeByText(TreeNode startNode, string treeNodeText, bool includeChildNodes)
        {
            foreach (TreeNode tn in startNode.Nodes)
            {
                if (tn.Text.ToLower() == treeNodeText.ToLower())
                    return tn;
            }
            if (startNode.Nodes != null && includeChildNodes)
            {
                foreach (TreeNode tn in startNode.Nodes)
                {
                    TreeNode foundNode = findTreeNodeByText(tn, treeNodeText, includeChildNodes);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks at direct children only, case-insensitively, and returns the first match or null.
        /// </summary>
        private TreeNode findChildNode(TreeNode parentNode, string NodeToFind)
        {
            TreeNode foundNode = null;

            foreach (TreeNode tn in parentNode.Nodes)
            {
                if (tn.Text.ToLower() == NodeToFind.ToLower())
                {
                    foundNode = tn;
                    break;
                }
            }
            return foundNode;
        }

        /// <summary>
        /// Compares tab captions with their spaces removed, case-insensitively, so customcontent
        /// matches Custom Content; returns null when no tab matches.
        /// </summary>
        private TabPage getTabPageByText(string tabText)
        {
            foreach (TabPage tp in tcTabs.TabPages)
            {
                if (tp.Text.Replace(" ", "").ToLower() == tabText.ToLower())
                    return tp;
            }
            return null;
        }

        /// <summary>
        /// Builds the default final tree for app and service installs: the chosen config file and
        /// the custom content files are moved from their source trees, then the last tab is
        /// selected. With no config file chosen, the empty name finds no node, and the exception
        /// that follows is logged and skips the later steps.
        /// </summary>
        private void setDefaultFinalConfigSettings()
        {
            try
            {
                // Takes the text after the last backslash, e.g. web01_app.config from its full
                // path; tvConfig holds bare names, so the node can be found by that name.
                configToUseFileName = configFileToUse.Substring(configFileToUse.LastIndexOf("\\") + 1);

                ArrayList nodePaths = removeContentFromTreeView(findTreeNodeByText(tvConfig, configToUseFileName, true));
                addContentToTreeView(tvFinalConfig, nodePaths);

                if (customContentFiles != null)
                {
                    for (int i = 0; i < customContentFiles.Count; i++)
                    {
                        // Each file is looked up by name anywhere in tvCustomContent; once moved,
                        // its lookup returns null and it is skipped, so repeating the inner pass
                        // once per file only moves files not yet moved.
                        foreach (FileInfo fileInfo in customContentFiles)
                        {
                            TreeNode tnContent = findTreeNodeByText(tvCustomContent, fileInfo.Name, true);
                            if (tnContent != null)
                            {
                                nodePaths = removeContentFromTreeView(tnContent);
                                addContentToTreeView(tvFinalConfig, nodePaths);
                            }
                        }
                    }
                }

                // Removing the Environment tab leaves Final Configuration as the last tab; the
                // handler is called directly so the button shows Remove even if no selection
                // change is raised.
                tcTabs.SelectTab(tcTabs.TabPages.Count - 1);
                tcTabs_TabSelectedIndexChanged(tcTabs, null);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("setDefaultFinalConfigSettings", ex.Message);
            }
        }

        /// <summary>
        /// Loads the file as XML and copies four appSettings values, resetting each missing key to
        /// empty. Assigning WindowsServiceName can switch ConfigType to service, which re-enters
        /// this method for the service config before returning here. A load failure, such as an
        /// empty path, is logged, and values not yet read keep their earlier contents.
        /// </summary>
        private void setInstallerConfigInfo(string configFileFullPath)
        {
            try
            {
                EventLog.WriteEntry("setInstallerConfigInfo - configFileFullPath", configFileFullPath);

                XmlDocument configFile = new XmlDocument();
                configFile.Load(configFileFullPath);

                // Matches an add element under configuration/appSettings with exactly this key; if
                // it has no value attribute, the lookup throws and the remaining keys are not
                // read.
                XmlNode configNode = configFile.SelectSingleNode("configuration/appSettings/add[@key=\"Installer.customContent.destinationPath\"]");
                if (configNode != null)
                    customContentDestinationPath = configNode.Attributes["value"].Value;
                else
                    customContentDestinationPath = "";

                configNode = configFile.SelectSingleNode("configuration/appSettings/add[@key=\"Installer.customContent.connectionString\"]");
                if (configNode != null)
                    customContentConnectionString = configNode.Attributes["value"].Value;
                else
                    customContentConnectionString = "";

                //rest of config vars
                configNode = configFile.SelectSingleNode("configuration/appSettings/add[@key=\"Installer.connectionString\"]");
                if (configNode != null)
                    connectionString = configNode.Attributes["value"].Value;
                else
                    connectionString = "";

                configNode = configFile.SelectSingleNode("configuration/appSettings/add[@key=\"Installer.windowsServiceName\"]");
                if (configNode != null)
                    WindowsServiceName = configNode.Attributes["value"].Value;
                else
                    WindowsServiceName = "";


            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "setInstallerConfigInfo " + ex.Message);
            }
        }

        /// <summary>
        /// Rewrites the text of each child of a root node named CustomContent (any case), replacing
        /// oldPath with the current destination, or prefixing the destination when oldPath is
        /// empty.
        /// </summary>
        private void updateCustomContentInfo(string oldPath)
        {
            TreeNode tnFinalConfig = findTreeNodeByText(tvFinalConfig, "CustomContent", false);

            if (tnFinalConfig != null)
                foreach (TreeNode tn in tnFinalConfig.Nodes)
                {
                    if (oldPath.Length > 0)
                        tn.Text = tn.Text.Replace(oldPath, customContentDestinationPath);
                    else
                        tn.Text = customContentDestinationPath + tn.Text;
                }
        }

        /// <summary>
        /// A customConfig that already contains .config is used as is, a non-empty one gets
        /// _&lt;type&gt;.config, and an empty one uses server instead, e.g. default with app gives
        /// default_app.config.
        /// </summary>
        static string getConfigFileName(string customConfig, string server, ConfigTypes configType)
        {
            string configFileName = "";
            if (customConfig.Length > 0)
            {
                if (customConfig.Contains(".config"))
                    configFileName = customConfig;
                else
                    configFileName = customConfig + "_" + configType.ToString() + ".config";
            }
            else
                configFileName = server + "_" + configType.ToString() + ".config";

            return configFileName;
        }

        /// <summary>
        /// Config sources are written as text with a comment naming the source inserted after each
        /// ?&gt;, so an XML declaration is followed by the source path; the destination is created
        /// or overwritten. Other files are copied with overwrite, after clearing attributes such as
        /// read-only on an existing target or creating the target's folder. Any failure is logged
        /// and rethrown as InstallException, which stops applyFinalSettings.
        /// </summary>
        private void copyFile(string sourceFile, string destFile)
        {
            try
            {
                string fileContents = getFileContents(sourceFile);
                if (fileContents != null)
                {
                    if (sourceFile.ToLower().Contains(".config"))
                    {
                        fileContents = fileContents.Replace("?>", "?>" + Environment.NewLine + "<!-- " + sourceFile + " -->");
                        File.WriteAllText(destFile, fileContents);
                    }
                    else
                    {
                        if (File.Exists(destFile))
                        {
                            File.SetAttributes(destFile, FileAttributes.Normal);
                            File.Copy(sourceFile, destFile, true);
                        }
                        else
                        {
                            Directory.CreateDirectory(destFile.Substring(0, destFile.LastIndexOf("\\")));
                            File.Copy(sourceFile, destFile, true);
                        }
                    }
                }
                else
                    EventLog.WriteEntry("Project Installer", "Couldn't find file " + sourceFile);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "copyFile " + Environment.NewLine + ex.Message);
                throw new InstallException(ex.ToString());
            }
        }

        /// <summary>
        /// Reads the whole file as text; a missing file throws from the StreamReader constructor.
        /// </summary>
        private string getFileContents(string configFile)
        {
            using (StreamReader fileReader = new StreamReader(configFile))
                return fileReader.ReadToEnd();
        }

        /// <summary>
        /// Starts the file with a hidden window and returns without waiting for it to exit, so
        /// later entries may run while it is still running; the returned string stays empty. Start
        /// errors are logged and swallowed.
        /// </summary>
        private string executeCmd(string cmdName)
        {
            string returnValue = "";

            try
            {
                Process runCMD = new Process();
                runCMD.StartInfo.FileName = cmdName;
                runCMD.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                runCMD.Start();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Runs the whole script through an SMO ServerConnection built on connectionString and
        /// returns the affected-row count as text; any error is logged and an empty string
        /// returned, so later scripts still run.
        /// </summary>
        private string executeSQL(string scriptName)
        {
            string returnValue = "";

            try
            {
                string scriptContents = getFileContents(scriptName);

                SqlConnection sqlConn = new SqlConnection(connectionString);
                Server svr = new Server(new ServerConnection(sqlConn));
                returnValue = Convert.ToString(svr.ConnectionContext.ExecuteNonQuery(scriptContents));
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", ex.Message);
            }

            return returnValue;
        }

        /// <summary>
        /// Keeps btnAdd's caption in step with the tab because btnAdd_Click branches on it: Remove
        /// on the final tab, hidden on Environment, Add elsewhere.
        /// </summary>
        private void tcTabs_TabSelectedIndexChanged(object sender, EventArgs e)
        {
            if (tcTabs.SelectedTab == tpFinal)
            {
                btnAdd.Text = "Remove";
                btnAdd.Visible = true;
            }
            else if (tcTabs.SelectedTab == tpEnvironment)
                btnAdd.Visible = false;
            else
            {
                btnAdd.Text = "Add";
                btnAdd.Visible = true;
            }
        }

        /// <summary>
        /// Reports a failed result to installCompleted subscribers.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            installCompleted.Invoke(null, false);
        }

        /// <summary>
        /// Keeps strings containing the server name, that name with digits removed, or default,
        /// case-sensitively. Each item must be a string, or the loop stops and whatever was
        /// gathered so far is returned.
        /// </summary>
        private ArrayList filterContentForCurrentServer(ArrayList contentArray)
        {
            ArrayList filteredContentArray = new ArrayList();
            try
            {
                foreach (string content in contentArray)
                {
                    if (content.Contains(serverName))
                        filteredContentArray.Add(content);
                    else if (content.Contains(Regex.Replace(serverName, "[0-9]", "")))
                        filteredContentArray.Add(content);
                    else if (content.Contains("default"))
                        filteredContentArray.Add(content);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Project Installer", "filterContentForCurrentServer " + ex.Message);
            }
            return filteredContentArray;
        }

        /// <summary>
        /// Keeps files whose name contains &lt;environment&gt;_ or default_, ignoring case, e.g. QA
        /// keeps qa_web.config and default_web.config but not uat_web.config. A null list is logged
        /// and gives an empty result.
        /// </summary>
        private ArrayList filterContentForCurrentEnvironment(ArrayList contentArray, string environment)
        {
            ArrayList filteredContentArray = new ArrayList();
            try
            {
                foreach (FileInfo file in contentArray)
                {

                    if (file.Name.ToLower().Contains(environment.ToLower() + "_") || file.Name.ToLower().Contains("default_"))
                        filteredContentArray.Add(file);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("filterContentForCurrentEnvironment", "Environment " + environment + Environment.NewLine + ex.Message);
            }
            return filteredContentArray;
        }

        /// <summary>
        /// CheckedChanged fires for the button being cleared as well as the one being set, so only
        /// the checked one acts; its name without rb gives QA, UAT or Production.
        /// </summary>
        private void rbEnvironments_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
                setFinalConfigForEnvironment(rb.Name.Replace("rb", ""));
        }

        /// <summary>
        /// Rebuilds the final tree for one environment from the files already scanned. Each
        /// matching config file is added and becomes configFileToUse with its settings read again,
        /// so when several match, the last in list order supplies the settings and the second one
        /// also triggers the one-config warning. Matching custom content files are added after
        /// them.
        /// </summary>
        private void setFinalConfigForEnvironment(string environment)
        {
            try
            {
                tvFinalConfig.Nodes.Clear();

                ArrayList filteredConfigFiles = filterContentForCurrentEnvironment(configFiles, environment);

                foreach (FileInfo fileInfo in filteredConfigFiles)
                {
                    // Paths below the Installer folder, e.g. config\qa_web.config, give the final
                    // tree the config and customcontent top nodes that applyFinalSettings
                    // dispatches on.
                    addContentToTreeView(tvFinalConfig, getDirectoryPath("installer", fileInfo.FullName), new ArrayList());
                    configFileToUse = fileInfo.FullName;
                   // A non-empty service name in this file switches ConfigType to service here,
                   // which picks a service config and rescans the folders; the loop keeps using
                   // the list it already filtered.
                   setInstallerConfigInfo(configFileToUse);
                   
                }

                ArrayList filteredContentFiles = filterContentForCurrentEnvironment(customContentFiles, environment);

                foreach (FileInfo fileInfo in filteredContentFiles)
                {
                    addContentToTreeView(tvFinalConfig, getDirectoryPath("installer", fileInfo.FullName), new ArrayList());
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("setFinalConfigForEnvironment", ex.Message);
            }
        }
        #endregion
    }
}
