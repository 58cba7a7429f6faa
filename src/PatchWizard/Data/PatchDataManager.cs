/*
 * Applies the patch embedded in this program to the central share and rolls items back from their
 * backups. LoadData must run first: it finds the share, extracts the patch zip to a temporary
 * folder, reads the installed versions and environments, and refuses a share whose Environment
 * Manager is newer than the patch. InstallPatch then copies, for each item, the patch folder over
 * the item's folder on the share. It can first save under Backup the files it will overwrite or
 * edit. Afterwards it prunes plugin variables and stamps versions. RevertEnvironment reads the
 * share path itself and copies a backup back. IsUpdateInProgress is true while either of those
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AutomationMachine.Data;
using PatchWizard.Data.ServiceAccount;

namespace PatchWizard.Data
{
    /// <summary>
    /// Reads what the central share holds, lays the patch this program carries over it and rolls
    /// an item back from its backup.
    /// </summary>
    class PatchDataManager
    {
        /// <summary>
        /// The name of the manifest resource that holds the patch zip.
        /// </summary>
        private const string PatchResourceName = "PatchWizard.Patch.zip";
        /// <summary>
        /// A key names both the item's folder on the share and its backup folder. Environments use
        /// their Guid as the key.
        /// </summary>
        private const string EnvironmentManagerKey = "EnvironmentManager";
        private const string WebKey = "Web";
        private const string BackupFolderName = "Backup";

        /// <summary>
        /// Set by LoadData and by RevertEnvironment; every share path is built from it.
        /// </summary>
        private string _centralPath;
        /// <summary>
        /// The folder the patch is extracted to; it holds EnvironmentManager, Web and Environment.
        /// </summary>
        private string _temporaryDirectory;

        /// <summary>
        /// The patch's version is the version of this program.
        /// </summary>
        public Version PatchEnvironmentVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;

        public Version EnvironmentManagerVersion { get; private set; } = new Version(0, 0, 0, 0);

        public Version WebPortalEnvironmentVersion { get; private set; } = new Version(0, 0, 0, 0);

        /// <summary>
        /// Replaced by LoadData. InstallPatch looks environment names up here, so an environment
        /// item needs LoadData to have run first.
        /// </summary>
        public List<Environment> Environments { get; private set; } = new List<Environment>();

        /// <summary>
        /// The variables the update removed because their plugins no longer list them.
        /// </summary>
        public List<Variable> RemovedVariables { get; } = new List<Variable>();

        /// <summary>
        /// Reset in a finally block, so it is false again even when an install or rollback throws.
        /// </summary>
        public bool IsUpdateInProgress { get; private set; }

        /// <summary>
        /// The share path is needed before the versions and environments can be read. The patch is
        /// extracted before the version check, so the temporary folder already exists when
        /// NewerVersionAlreadyInstalledException is thrown.
        /// </summary>
        public void LoadData()
        {
            _centralPath = GetCentralPath();
            ExtractPatch();

            EnvironmentManagerVersion = GetEnvironmentManagerVersion();
            WebPortalEnvironmentVersion = WebPortalVersionResolver.FromShare(_centralPath);
            Environments = GetEnvironments();

            if (EnvironmentManagerVersion > PatchEnvironmentVersion)
                throw new NewerVersionAlreadyInstalledException();
        }

        /// <summary>
        /// Lays the patch over each item in turn, backing up first the files it overwrites or edits
        /// when backups are enabled.
        /// </summary>
        public void InstallPatch(List<UpdateItem> items, IProgress<ProgressInfo> progress, bool backupsEnabled)
        {
            IsUpdateInProgress = true;
            try
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    // For example, a Web item gives "Web", and an environment gives its Guid
                    // string, which is also its folder name on the share.
                    var key = item.Type == UpdateItemType.EnvironmentManager ? EnvironmentManagerKey : item.Type == UpdateItemType.Web ? WebKey : item.Id.ToString();
                    // First throws when the item's id is not among the loaded environments.
                    var name = item.Type == UpdateItemType.EnvironmentManager ? "Environment Manager" : item.Type == UpdateItemType.Web ? "Web Portal" : Environments.First(e => e.Id == item.Id).Name;
                    // Environments and templates all take their files from the one "Environment"
                    // patch folder.
                    var patch = Path.Combine(_temporaryDirectory, item.Type == UpdateItemType.EnvironmentManager || item.Type == UpdateItemType.Web ? key : "Environment");
                    var target = GetTargetPath(key);
                    // Integer division: with three items, the reported percents are 0, 33 and 66.
                    var percent = i * 100 / items.Count;
                    progress.Report(new ProgressInfo { Title = $"Updating {name}", ShortDescription = "", Progress = percent });

                    var files = GetRelativeFiles(patch);
                    // The files the update edits beside those it overwrites.
                    var pluginIds = files.Where(f => Path.GetFileName(f) == "Variables.xml").Select(f => Path.GetFileName(Path.GetDirectoryName(f))).ToList();
                    // These are the files written after the copy: SetVersion writes config.xml or
                    // Environment.xml, and RemoveVariables writes each plugin's
                    // GlobalVariables.xml. They are added to the backup so a rollback can restore
                    // them.
                    var editedFiles = item.Type == UpdateItemType.EnvironmentManager ? new List<string> { "config.xml" }
                        : item.Type == UpdateItemType.Web ? new List<string>()
                        : pluginIds.Select(id => Path.Combine("config", "plugins", id, "GlobalVariables.xml")).Concat(new[] { Path.Combine("config", "Environment.xml") }).ToList();

                    if (backupsEnabled)
                    {
                        // The item's previous backup is deleted first, so a backup holds only the
                        // state before the latest install.
                        var backup = Path.Combine(_centralPath, BackupFolderName, key);
                        if (Directory.Exists(backup))
                            Directory.Delete(backup, true);
                        // Only files already present in the target are saved. Files the patch adds
                        // have no backup and stay after a rollback. Passing the same percent twice
                        // keeps the progress value still while the backup runs.
                        CopyFiles(target, backup, files.Concat(editedFiles).Where(f => File.Exists(Path.Combine(target, f))).ToList(), $"Backing up {name}", percent, percent, progress);
                    }

                    CopyFiles(patch, target, files, $"Updating {name}", percent, percent, progress);

                    if (item.Type == UpdateItemType.EnvironmentManager)
                    {
                        // DataFilePath.CONFIG_XML is formatted with the share path. If config.xml
                        // is missing, it is created with a Config root.
                        SetVersion(string.Format(DataFilePath.CONFIG_XML, _centralPath), "Config");
                    }
                    else if (item.Type != UpdateItemType.Web)
                    {
                        // This runs after the copy, so Variables.xml is already the patched one
                        // that RemoveVariables reads.
                        foreach (var pluginId in pluginIds)
                            RemoveVariables(target, pluginId, name);
                        ServiceAccountMover.Move(item.Id);
                        // A Web item gets no version stamp here.
                        SetVersion(Path.Combine(target, "config", "Environment.xml"), "Environment");
                    }
                }

                // Reports 100 percent once, after the last item.
                progress.Report(new ProgressInfo { Title = "Update complete", ShortDescription = "", Progress = 100 });
            }
            finally
            {
                IsUpdateInProgress = false;
            }
        }

        /// <summary>
        /// Lays the backup of the item named by key (EnvironmentManager, Web or an environment's
        /// id) back over it.
        /// </summary>
        public void RevertEnvironment(string key, IProgress<ProgressInfo> progress)
        {
            // Reads the share path itself, so a rollback works without LoadData.
            IsUpdateInProgress = true;
            try
            {
                _centralPath = GetCentralPath();
                var backup = Path.Combine(_centralPath, BackupFolderName, key);
                if (!Directory.Exists(backup))
                    throw new DirectoryNotFoundException($"There is no backup of {key} in {backup}.");

                // Only files present in the backup are copied back, with progress spread from 0 to
                // 100 over them.
                CopyFiles(backup, GetTargetPath(key), GetRelativeFiles(backup), $"Restoring {key}", 0, 100, progress);

                progress.Report(new ProgressInfo { Title = "Rollback complete", ShortDescription = "", Progress = 100 });
            }
            finally
            {
                IsUpdateInProgress = false;
            }
        }

        /// <summary>
        /// Does nothing when no patch was extracted, that is, when LoadData never reached
        /// ExtractPatch.
        /// </summary>
        public void DeleteTemporaryDirectory()
        {
            if (_temporaryDirectory != null)
                AmTemp.DeleteDirectory(_temporaryDirectory);
        }

        /// <summary>
        /// Separates a missing registry value from a path whose folder does not exist, with a
        /// different exception for each.
        /// </summary>
        private static string GetCentralPath()
        {
            var centralPath = AutomationMachine.Data.Registry.GetCentralPath();
            if (string.IsNullOrEmpty(centralPath))
                throw new RegistryKeyNotFoundException("The registry holds no path to the central share (AMCentralPath).");
            if (!Directory.Exists(centralPath))
                throw new ShareNotFoundException($"The central share {centralPath} was not found.");
            return centralPath;
        }

        private string GetTargetPath(string key)
        {
            // The Environment Manager lives at the root of the share; every other key is a
            // subfolder of it.
            return key == EnvironmentManagerKey ? _centralPath : Path.Combine(_centralPath, key);
        }

        private void ExtractPatch()
        {
            // GetManifestResourceStream returns null for an unknown resource name, which the next
            // check turns into PatchResourceNotFoundException.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(PatchResourceName))
            {
                if (stream == null)
                    throw new PatchResourceNotFoundException($"The patch ({PatchResourceName}) is missing from this program.");

                try
                {
                    // A new Guid gives each run its own extraction folder.
                    _temporaryDirectory = AmTemp.GetTempPath(Guid.NewGuid().ToString());
                    using (var archive = new ZipArchive(stream))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var destination = Path.Combine(_temporaryDirectory, entry.FullName);
                            // Each entry's parent folders are created before the entry is
                            // extracted.
                            DirectoryUtilities.EnsureDirectoryCreated(Path.GetDirectoryName(destination));
                            entry.Extract(destination, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any extraction failure is rethrown as PatchExtractionFailedException with
                    // the original as its inner exception.
                    throw new PatchExtractionFailedException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Without a config.xml or a Version in it, no Environment Manager is installed: 0.0.0.0.
        /// </summary>
        private Version GetEnvironmentManagerVersion()
        {
            var path = string.Format(DataFilePath.CONFIG_XML, _centralPath);
            var versionElement = File.Exists(path) ? XDocument.Load(path).Root?.Element("Version") : null;
            // new Version throws on a Version value it cannot parse.
            return versionElement == null ? new Version(0, 0, 0, 0) : new Version(versionElement.Value);
        }

        /// <summary>
        /// Every Guid-named folder of the share holding config\Environment.xml is an environment or a
        /// template. Environments of one tenant share one Dtap.
        /// </summary>
        private List<Environment> GetEnvironments()
        {
            // Maps a tenant id to one shared Dtap object, so environments of one tenant refer to
            // the same instance. The name comes from the first environment read.
            var tenants = new Dictionary<Guid, Dtap>();
            var environments = new List<Environment>();

            foreach (var directory in Directory.GetDirectories(_centralPath))
            {
                Guid id;
                var path = Path.Combine(directory, "config", "Environment.xml");
                // Skips folders whose name is not a Guid and folders without
                // config\Environment.xml.
                if (!Guid.TryParse(Path.GetFileName(directory), out id) || !File.Exists(path))
                    continue;

                var root = XDocument.Load(path).Root;
                var dtapElement = root.Element("Dtap");
                Dtap dtap = null;
                if (dtapElement != null)
                {
                    var dtapId = new Guid(dtapElement.Element("Id").Value);
                    if (!tenants.TryGetValue(dtapId, out dtap))
                        tenants[dtapId] = dtap = new Dtap { Id = dtapId, Name = (string)dtapElement.Element("Name") };
                }

                environments.Add(new Environment
                {
                    Id = id,
                    Name = (string)root.Element("Name"),
                    Type = (UpdateItemType)Enum.Parse(typeof(UpdateItemType), (string)root.Element("Type")),
                    Version = EnvironmentUtilities.GetEnvironmentVersion(id),
                    Dtap = dtap
                });
            }

            return environments;
        }

        /// <summary>
        /// The files under a folder, relative to it; none when the folder is missing.
        /// </summary>
        private static List<string> GetRelativeFiles(string folder)
        {
            // Cutting Length + 1 characters removes the folder and one separator, so the folder
            // must have no trailing separator; for example, "C:\T\Web" and "C:\T\Web\bin\a.dll"
            // give "bin\a.dll".
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => f.Substring(folder.Length + 1)).ToList()
                : new List<string>();
        }

        /// <summary>
        /// Copies the files, reporting each with a percent that goes from fromPercent to toPercent.
        /// </summary>
        private static void CopyFiles(string source, string target, List<string> files, string title, int fromPercent, int toPercent, IProgress<ProgressInfo> progress)
        {
            for (var i = 0; i < files.Count; i++)
            {
                var file = files[i];
                // Multiplies before dividing: from 0 to 100 over four files gives 0, 25, 50 and
                // 75. An empty list makes no report and no division.
                progress.Report(new ProgressInfo { Title = title, ShortDescription = file, Progress = fromPercent + (toPercent - fromPercent) * i / files.Count });
                var targetFolder = Path.GetDirectoryName(Path.Combine(target, file));
                DirectoryUtilities.EnsureDirectoryCreated(targetFolder);
                // CopyFile is given the target folder, not a target file path.
                FileUtilities.CopyFile(Path.Combine(source, file), targetFolder);
            }
        }

        /// <summary>
        /// Removes from the plugin's GlobalVariables.xml every variable its Variables.xml no longer
        /// lists.
        /// </summary>
        private void RemoveVariables(string environmentFolder, string pluginId, string environmentName)
        {
            var pluginFolder = Path.Combine(environmentFolder, "config", "plugins", pluginId);
            var globalVariablesPath = Path.Combine(pluginFolder, "GlobalVariables.xml");
            // A plugin without GlobalVariables.xml has nothing to prune.
            if (!File.Exists(globalVariablesPath))
                return;

            var keptIds = XDocument.Load(Path.Combine(pluginFolder, "Variables.xml")).Root.Elements("Variable").Select(v => new Guid(v.Element("Id").Value)).ToList();
            var pluginPath = Path.Combine(pluginFolder, "Plugin.xml");
            // Falls back to the plugin id when Plugin.xml is missing.
            var pluginName = File.Exists(pluginPath) ? (string)XDocument.Load(pluginPath).Root.Element("Name") : pluginId;

            var globalVariables = XDocument.Load(globalVariablesPath);
            // The query is turned into a list before the loop, so removing elements does not
            // disturb the enumeration over them.
            var removed = globalVariables.Root.Elements("Variable").Where(v => !keptIds.Contains(new Guid(v.Element("Id").Value))).ToList();
            foreach (var variable in removed)
            {
                // The variable is recorded for RemovedVariables before it is taken out of the
                // document.
                RemovedVariables.Add(new Variable { Id = new Guid(variable.Element("Id").Value), Name = (string)variable.Element("Name"), PluginName = pluginName, EnvironmentName = environmentName });
                variable.Remove();
            }
            // The file is saved even when no variable was removed.
            globalVariables.Save(globalVariablesPath);
        }

        /// <summary>
        /// Sets the Version of an XML file to the patch's, making the file when it is missing.
        /// </summary>
        private void SetVersion(string path, string rootName)
        {
            // A missing file becomes a new document whose root is named rootName.
            var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement(rootName));
            document.Root.SetElementValue("Version", PatchEnvironmentVersion.ToString());
            document.Save(path);
        }
    }
}
