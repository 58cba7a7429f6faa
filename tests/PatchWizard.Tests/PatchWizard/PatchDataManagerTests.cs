/*
 * Tests PatchDataManager without the form: loading environments from the share, installing a patch
 * with progress reports and backups, and reverting without a backup. The tests that load or
 * install call LoadData before InstallPatch and delete the manager's temporary directory in
 * finally. Recorder stores each progress report together with IsUpdateInProgress at that moment.
 * That lets the tests check both the order of the steps and that the flag stays set throughout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PatchWizard.Data;
using Xunit;

namespace PatchWizard.Tests.PatchWizard
{
    [Collection(MachineStateCollection.Name)]
    public class PatchDataManagerTests
    {
        /// <summary>
        /// Manager must be set before any report, since Report reads its IsUpdateInProgress. Each
        /// report is stored as Title|ShortDescription|Progress|flag.
        /// </summary>
        private class Recorder : IProgress<ProgressInfo>
        {
            public readonly List<string> Reports = new List<string>();
            public PatchDataManager Manager;

            public void Report(ProgressInfo value) =>
                Reports.Add($"{value.Title}|{value.ShortDescription}|{value.Progress}|{Manager.IsUpdateInProgress}");
        }

        [Fact]
        public void LoadData_ReadsEnvironmentsFromGuidFoldersAndGivesATenantOneDtap()
        {
            // With managerVersion null, the Environment Manager version loads as 0.0.0.0.
            using (var share = new Share(managerVersion: null))
            {
                var development = share.Environment("Contoso Development", "Development", "5.1.0.0", "Contoso");
                var production = share.Environment("Contoso Production", "Production", "5.0.0.0", "Contoso");
                var template = share.Environment("Base Template", "Template", "5.0.0.0");
                // A folder whose name is not a GUID but has an Environment.xml, and a GUID folder
                // without one, are both skipped, so only the three environments created above
                // load.
                share.Write("Scripts/config/Environment.xml", "<Environment />");
                Directory.CreateDirectory(Path.Combine(share.Root, Guid.NewGuid().ToString(), "config"));
                var manager = new PatchDataManager();
                try
                {
                    manager.LoadData();
                    Assert.Equal(new Version(0, 0, 0, 0), manager.EnvironmentManagerVersion);
                    Assert.Equal(new Version(0, 0, 0, 0), manager.WebPortalEnvironmentVersion);
                    var environments = manager.Environments.ToDictionary(e => e.Id);
                    Assert.Equal(new[] { development, production, template }.OrderBy(id => id), environments.Keys.OrderBy(id => id));
                    Assert.Equal(UpdateItemType.Production, environments[production].Type);
                    Assert.Equal(new Version(5, 0, 0, 0), environments[production].Version);
                    // Environments of one tenant share a single Dtap object named after the
                    // tenant; the template has none.
                    Assert.Same(environments[development].Dtap, environments[production].Dtap);
                    Assert.Equal("Contoso", environments[production].Dtap.ToString());
                    Assert.Null(environments[template].Dtap);
                }
                finally
                {
                    manager.DeleteTemporaryDirectory();
                }
            }
        }

        [Fact]
        public void InstallPatch_ReportsEachItemAndFileAndBacksUpOnlyWhatItOverwritesOrEdits()
        {
            using (var share = new Share())
            {
                var development = share.Environment("Contoso Development", "Development", "5.1.0.0");
                // The patch does not edit Notes.xml, so it must not be backed up. The stale file
                // in the old backup folder must be gone after the install.
                share.Write($"{development}/config/Notes.xml", "<Notes />");
                share.Write($"Backup/{development}/config/Stale.xml", "<Stale />");
                var manager = new PatchDataManager();
                var recorder = new Recorder { Manager = manager };
                try
                {
                    manager.LoadData();
                    // Two items split the progress in halves: the manager reports at 0, the
                    // environment at 50, and the run ends at 100. Within each item, every file is
                    // reported as backed up before any file update is reported.
                    manager.InstallPatch(new List<UpdateItem> { new UpdateItem { Type = UpdateItemType.EnvironmentManager }, new UpdateItem { Id = development, Type = UpdateItemType.Development } }, recorder, true);
                    var variables = Path.Combine("config", "plugins", Share.Plugin, "Variables.xml");
                    Assert.Equal(new[]
                    {
                        "Updating Environment Manager||0|True", "Backing up Environment Manager|config.xml|0|True",
                        "Updating Contoso Development||50|True", $"Backing up Contoso Development|{variables}|50|True",
                        $"Backing up Contoso Development|{Path.Combine("config", "plugins", Share.Plugin, "GlobalVariables.xml")}|50|True",
                        $"Backing up Contoso Development|{Path.Combine("config", "Environment.xml")}|50|True",
                        $"Updating Contoso Development|{variables}|50|True", "Update complete||100|True"
                    }, recorder.Reports);
                    // The flag was true in every report and is cleared once InstallPatch returns.
                    Assert.False(manager.IsUpdateInProgress);
                    Assert.Equal(new[] { "Environment.xml", "GlobalVariables.xml", "Variables.xml" },
                        Directory.GetFiles(Path.Combine(share.Root, "Backup", development.ToString()), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f));
                    // With false as the last argument, the earlier backup is left as it was and
                    // still holds 5.1.0.0.
                    manager.InstallPatch(new List<UpdateItem> { new UpdateItem { Type = UpdateItemType.EnvironmentManager } }, recorder, false);
                    Assert.Contains("<Version>5.1.0.0</Version>", share.Read("Backup/EnvironmentManager/config.xml"));
                }
                finally
                {
                    manager.DeleteTemporaryDirectory();
                }
            }
        }

        [Fact]
        public void RevertEnvironment_WithoutABackupSaysSoAndEndsTheUpdate()
        {
            using (new Share())
            {
                var manager = new PatchDataManager();
                // The message names the key that has no backup, and IsUpdateInProgress is cleared
                // even though the call threw.
                var error = Assert.ThrowsAny<Exception>(() => manager.RevertEnvironment("Web", new Recorder { Manager = manager }));
                Assert.Contains("no backup of Web", error.Message);
                Assert.False(manager.IsUpdateInProgress);
            }
        }
    }
}
