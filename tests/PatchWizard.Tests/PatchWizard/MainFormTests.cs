/*
 * Drives the patch wizard's main form end to end against a prepared share: it clicks pages, grid
 * rows and check boxes, then checks labels, titles and the files left on the share. Each test
 * builds a Share, runs a script in Wizard.Run and checks the share after the form closes. Strings
 * passed after the script come back as w.Expected, and extra arguments (key, version, name) start
 * the wizard for a rollback. Message box answers are queued beforehand with w.Answer, and the
 * texts shown are gathered in w.Boxes. Loading and installing run in the background, so scripts
 * wait with w.Until before asserting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AutomationMachine.Data;
using Telerik.WinControls.UI;
using Xunit;
using R = PatchWizard.Properties.Resources;

namespace PatchWizard.Tests.PatchWizard
{
    [Collection(MachineStateCollection.Name)]
    public class MainFormTests
    {
        private const string Title = "Automation Machine Update 5.2.0.0";

        /// <summary>
        /// Leaves the welcome page and waits for the form's _isDataLoaded field, since the grid is
        /// only complete after loading finishes.
        /// </summary>
        private static void Load(Wizard w)
        {
            w.Press("Next");
            w.Until(() => w.Get<bool>("_isDataLoaded"));
        }

        /// <summary>
        /// Reads one column of every grid row as strings; Convert.ToString turns null cells into
        /// empty strings.
        /// </summary>
        private static string[] Column(RadGridView grid, string column) =>
            grid.Rows.Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();

        [Fact]
        public void Start_WelcomePageAndTitleNameThePatchVersion()
        {
            Wizard.Run(w =>
            {
                // Before any Next press the form shows the welcome page, and both the title and
                // the welcome text carry the patch version.
                Assert.Equal("wizardWelcomePage1", w.Page);
                Assert.Equal(Title, w.Form.Text);
                Assert.Equal(string.Format(R.WelcomeMessage, "5.2.0.0"), w.Text("labelWelcome"));
            });
        }

        [Fact]
        public void Selection_ListsTheItemsWithVersionsTenantsAndPreselection()
        {
            using (var share = new Share("5.2.0.0"))
            {
                // Two environments of one tenant and a tenant-less template let one grid show
                // ordering, versions, tenant sharing and which rows start checked.
                share.Environment("Contoso Production", "Production", "5.1.0.0", "Contoso");
                share.Environment("Contoso Development", "Development", "5.2.0.0", "Contoso");
                share.Environment("Base Template", "Template", "5.0.0.0");
                Wizard.Run(w =>
                {
                    Load(w);
                    Assert.Equal("Patch version: 5.2.0.0", w.Text("labelPatchVersion"));
                    Assert.Equal(new[] { "Environment Manager", "Web Portal", "Base Template", "Contoso Development", "Contoso Production" }, Column(w.Grid, "Item"));
                    Assert.Equal(new[] { "5.2.0.0", "0.0.0.0", "5.0.0.0", "5.2.0.0", "5.1.0.0" }, Column(w.Grid, "Version"));
                    Assert.Equal(new[] { "", "", "", "Contoso", "Contoso" }, Column(w.Grid, "Tenant"));
                    // Both Contoso rows hold the same tenant object, not merely equal strings.
                    Assert.Same(w.Grid.Rows[3].Cells["Tenant"].Value, w.Grid.Rows[4].Cells["Tenant"].Value);
                    // The Environment Manager is current; the Web Portal and the template are older than the patch.
                    Assert.Equal(new[] { false, true, true, false, false }, w.Checked);
                    // The template row is checked but hidden, and this preselection alone already
                    // enables Next.
                    Assert.Equal(new[] { true, true, false, true, true }, w.Grid.Rows.Select(r => r.IsVisible));
                    Assert.True(w.CanPress("Next"));
                });
            }
        }

        [Theory]
        [InlineData("registry"), InlineData("share"), InlineData("extraction"), InlineData("newer"), InlineData("windows")]
        public void Selection_ShowsTheFailurePageWhenTheShareCannotBeRead(string error)
        {
            var temp = AmTemp.GetTempPath();
            // A unique sibling name, so an existing temporary folder can be moved out of the way
            // and put back afterwards.
            var aside = temp + "." + Guid.NewGuid();
            using (new Share(error == "newer" ? "9.0.0.0" : "5.1.0.0", error == "registry" ? null : error == "share" ? "/no/such/share" : "",
                error == "windows" ? "<Win32_OperatingSystem Version=\"6.1.7601\"/>" : "<Win32_OperatingSystem Version=\"10.0.17763\"/>"))
            {
                // A file where the temporary folder belongs makes the extraction fail.
                if (error == "extraction")
                {
                    if (Directory.Exists(temp))
                        Directory.Move(temp, aside);
                    File.WriteAllText(temp, "");
                }
                // The message chosen for the case is wrapped in UpdateFailedBody, so labelError
                // must match the fully formatted body.
                var message = error == "registry" ? R.RegistryKeyNotFoundException : error == "share" ? R.ShareNotFoundException
                    : error == "extraction" ? R.PatchExtractionFailedException : error == "windows" ? R.UnsupportedWindowsVersionException
                    : string.Format(R.NewerVersionAlreadyInstalledException, "9.0.0.0", "5.2.0.0");
                try
                {
                    Wizard.Run(w =>
                    {
                        w.Press("Next");
                        // The failure comes while loading after Next, so the script waits for the
                        // completion page rather than for the data flag.
                        w.Until(() => w.Page == "wizardCompletionPage1");
                        Assert.Equal(w.Expected[0], w.Text("labelError"));
                        Assert.Equal(R.UpdateFailedTitle, w.Get<WizardPage>("wizardCompletionPage1").Title);
                        // Back is disabled, so the user cannot return from a failed load.
                        Assert.False(w.CanPress("Back"));
                    }, new[] { string.Format(R.UpdateFailedBody, message) });
                }
                finally
                {
                    // The blocking file is deleted before the original folder is moved back, since
                    // both use the same path.
                    if (error == "extraction")
                    {
                        File.Delete(temp);
                        if (Directory.Exists(aside))
                            Directory.Move(aside, temp);
                    }
                }
            }
        }

        [Fact]
        public void Selection_WarnsOfStagesCheckedBeforeEarlierOnesAndEnablesNextOnlyWithARowChecked()
        {
            using (var share = new Share("5.2.0.0"))
            {
                share.CurrentWebPortal();
                share.Environment("Contoso Development", "Development", "5.0.0.0", "Contoso");
                share.Environment("Fabrikam Development", "Development", "5.1.0.0", "Fabrikam");
                share.Environment("Contoso Test", "Test", "5.0.0.0", "Contoso");
                share.Environment("Fabrikam Test", "Test", "5.1.0.0", "Fabrikam");
                Wizard.Run(w =>
                {
                    Load(w);
                    // No row starts checked here, so Next stays disabled until one is.
                    Assert.False(w.CanPress("Next"));
                    // Checking row 4 gives a warning that names Contoso, Contoso Test and Contoso
                    // Development, the earlier stage left unchecked. Any checked row enables Next.
                    w.ClickRow(4);
                    Assert.Equal(string.Format(R.EnvironmentTypeWarning, "Contoso", "\"Contoso Test\"", "\"Contoso Development\""), w.Text("labelWarning"));
                    Assert.True(w.CanPress("Next"));
                    w.ClickRow(5);
                    // With row 5 also checked, the text changes to the general message about
                    // lower-ranked environments not being updated.
                    Assert.Equal(R.WarningLowerRankedEnvironmentsNotUpdated, w.Text("labelWarning"));
                    // Unchecking both rows clears the warning and disables Next again.
                    w.ClickRow(4);
                    w.ClickRow(5);
                    Assert.Equal("", w.Text("labelWarning"));
                    Assert.False(w.CanPress("Next"));
                });
            }
        }

        [Fact]
        public void HeaderCheckBox_ChecksAndClearsEveryStagedEnvironmentAndNoOtherRow()
        {
            using (var share = new Share("5.2.0.0"))
            {
                share.CurrentWebPortal();
                share.Environment("Base Template", "Template", "5.2.0.0");
                share.Environment("Contoso Development", "Development", "5.1.0.0", "Contoso");
                share.Environment("Contoso Production", "Production", "5.1.0.0", "Contoso");
                Wizard.Run(w =>
                {
                    Load(w);
                    Assert.False(w.CanPress("Next"));
                    // A click at (15, 10) in the grid hits the header check box. Only the
                    // Development and Production rows change; the Environment Manager, Web Portal
                    // and template rows stay unchecked.
                    Wizard.Click(w.Grid, 15, 10);
                    Assert.Equal(new[] { false, false, false, true, true }, w.Checked);
                    Assert.True(w.CanPress("Next"));
                    // A second click clears the same rows and disables Next again.
                    Wizard.Click(w.Grid, 15, 10);
                    Assert.Equal(new[] { false, false, false, false, false }, w.Checked);
                    Assert.False(w.CanPress("Next"));
                });
            }
        }

        [Fact]
        public void Backups_FirstToggleWarnsAndTheTitleFollowsTheResultingState()
        {
            using (new Share())
                Wizard.Run(w =>
                {
                    Load(w);
                    var backups = w.Get<Telerik.WinControls.UI.RadCheckBox>("enableBackupsCheckBox");
                    // Backups start enabled. The first click shows DisableBackupsWarning, and
                    // answering No keeps them on and leaves the title unchanged.
                    Assert.True(backups.Visible && backups.Checked);
                    w.Answer(DialogResult.No);
                    Wizard.Click(backups, 5, 5);
                    Assert.Equal(new[] { R.DisableBackupsWarning }, w.Boxes);
                    Assert.True(backups.Checked);
                    Assert.Equal(Title, w.Form.Text);
                    // Later clicks toggle without asking. The title carries the backups-disabled
                    // notice only while the box is unchecked.
                    Wizard.Click(backups, 5, 5);
                    Assert.False(backups.Checked);
                    Assert.Equal(Title + " - " + R.NotificationBackupsDisabled, w.Form.Text);
                    Wizard.Click(backups, 5, 5);
                    Assert.True(backups.Checked);
                    Assert.Equal(Title, w.Form.Text);
                    // Only the first toggle showed a message box.
                    Assert.Single(w.Boxes);
                });
        }

        [Fact]
        public void Install_LaysThePatchOverTheChosenItemsWithBackupsAndSummarizes()
        {
            using (var share = new Share())
            {
                // An existing portal file lets the test check that its backup keeps the content
                // from before the patch.
                share.Write("Web/AM.Web.exe", "old portal");
                share.Environment("Base Template", "Template", "5.0.0.0");
                var development = share.Environment("Contoso Development", "Development", "5.1.0.0", "Contoso");
                var production = share.Environment("Contoso Production", "Production", "5.1.0.0", "Contoso");
                Wizard.Run(w =>
                {
                    Load(w);
                    // After row 2 is clicked, the completion body lists the Environment Manager,
                    // the Web Portal and Contoso Development. Contoso Production is not updated.
                    w.ClickRow(2);
                    w.Press("Next");
                    // Next becomes available again only when the install has finished, and by then
                    // the progress bar stands at 100.
                    w.Until(() => w.CanPress("Next"));
                    Assert.Equal(100, w.Get<RadProgressBar>("radProgressBar1").Value1);
                    w.Press("Next");
                    Assert.Equal("wizardPage3", w.Page);
                    var removed = w.Get<RadGridView>("gridViewRemovedVariables");
                    // The removed OldDomain variable is listed once for each environment that held
                    // it, here the template and Contoso Development.
                    Assert.Equal(new[] { "OldDomain", "OldDomain" }, Column(removed, "Name"));
                    Assert.Equal(new[] { "Active Directory", "Active Directory" }, Column(removed, "PluginName"));
                    Assert.Equal(new[] { "Base Template", "Contoso Development" }, Column(removed, "Environment"));
                    w.Press("Next");
                    Assert.Equal("wizardCompletionPage2", w.Page);
                    Assert.Equal(w.Expected[0], w.Text("labelSucceeded"));
                }, new[] { string.Format(R.CompletionPageBody, string.Format(R.CompletionPageBodyItem, "Environment Manager", "5.1.0.0", "5.2.0.0") +
                    string.Format(R.CompletionPageBodyItem, "Web Portal", "0.0.0.0", "5.2.0.0") + string.Format(R.CompletionPageBodyItem, "Contoso Development", "5.1.0.0", "5.2.0.0")) });

                Assert.Contains("<Version>5.2.0.0</Version>", share.Read("config.xml"));
                Assert.Contains("<Version>5.1.0.0</Version>", share.Read("Backup/EnvironmentManager/config.xml"));
                Assert.Equal(new Version(5, 2, 0, 0), global::PatchWizard.Data.WebPortalVersionResolver.FromShare(share.Root));
                Assert.Equal("old portal", share.Read("Backup/Web/AM.Web.exe"));
                Assert.Contains("<Version>5.2.0.0</Version>", share.Read($"{development}/config/Environment.xml"));
                Assert.Contains("<Version>5.1.0.0</Version>", share.Read($"Backup/{development}/config/Environment.xml"));
                var variables = share.Read($"{development}/config/plugins/{Share.Plugin}/GlobalVariables.xml");
                // OldDomain is gone, other variables such as the CONTOSO\svc user name remain, and
                // the backup copy still has OldDomain.
                Assert.DoesNotContain("OldDomain", variables);
                Assert.Contains(@"<UserName>CONTOSO\svc</UserName>", variables);
                Assert.Contains("OldDomain", share.Read($"Backup/{development}/config/plugins/{Share.Plugin}/GlobalVariables.xml"));
                Assert.Contains("<Version>5.1.0.0</Version>", share.Read($"{production}/config/Environment.xml"));
                // Contoso Production, which was not selected, keeps its version and gets no backup
                // folder.
                Assert.False(Directory.Exists(Path.Combine(share.Root, "Backup", production.ToString())));
            }
        }

        [Fact]
        public void Install_FilesOpenOnTheShareAskToRetryAndCancelStopsOnTheFailurePage()
        {
            // PC01 has two identical records and PC02 one, all for executables under bin, while
            // PC03 has a text file open. The expected message lists PC01 once and PC02 once, and
            // PC03 does not appear.
            const string open = "<MSFT_SmbOpenFile ClientComputerName='PC01' ClientUserName='CONTOSO\\ann' Path='C:\\AM\\bin\\Automation Machine.exe'/>";
            using (var share = new Share(wmi: "<Win32_OperatingSystem Version='10.0.17763'/>" + open + open +
                "<MSFT_SmbOpenFile ClientComputerName='PC02' ClientUserName='CONTOSO\\bob' Path='C:\\AM\\bin\\EnvironmentManager.exe'/>" +
                "<MSFT_SmbOpenFile ClientComputerName='PC03' ClientUserName='CONTOSO\\eve' Path='C:\\AM\\readme.txt'/>"))
            {
                var clients = string.Format(R.RunningSmbInstancesFoundMessage_ClientRecord, "PC01", @"CONTOSO\ann") + System.Environment.NewLine +
                    string.Format(R.RunningSmbInstancesFoundMessage_ClientRecord, "PC02", @"CONTOSO\bob") + System.Environment.NewLine;
                Wizard.Run(w =>
                {
                    Load(w);
                    // Retry checks again and shows the same message; Cancel then ends on the
                    // failure page with the running-instances message.
                    w.Answer(DialogResult.Retry, DialogResult.Cancel);
                    w.Press("Next");
                    w.Until(() => w.Page == "wizardCompletionPage1");
                    Assert.Equal(new[] { w.Expected[0], w.Expected[0] }, w.Boxes);
                    Assert.Equal(w.Expected[1], w.Text("labelError"));
                }, new[] { string.Format(R.RunningSmbInstancesFoundMessage, clients), string.Format(R.UpdateFailedBody, R.RunningInstancesCannotContinueMessage) });

                Assert.Contains("<Version>5.1.0.0</Version>", share.Read("config.xml"));
                Assert.False(Directory.Exists(Path.Combine(share.Root, "Backup")));
            }
        }

        [Fact]
        public void Install_ErrorShowsTheFailurePage()
        {
            using (var share = new Share())
            {
                var development = share.Environment("Contoso Development", "Development", "5.1.0.0");
                // The unclosed root element makes GlobalVariables.xml unparsable, so installing
                // Contoso Development fails.
                share.Write($"{development}/config/plugins/{Share.Plugin}/GlobalVariables.xml", "<Variables>");
                Wizard.Run(w =>
                {
                    Load(w);
                    w.ClickRow(2);
                    w.Press("Next");
                    w.Until(() => w.Page == "wizardCompletionPage1");
                    Assert.Equal(string.Format(R.UpdateFailedHeader, "5.2.0.0"), w.Get<WizardPage>("wizardCompletionPage1").Header);
                    // Formatting the body with an empty detail gives the text before the detail
                    // placeholder, so only that prefix is compared.
                    Assert.StartsWith(string.Format(R.UpdateFailedBody, ""), w.Text("labelError"));
                });
            }
        }

        /// <summary>
        /// Each case gives a backup key, the item name shown and a file on the share. The backup is
        /// Backup/&lt;key&gt;/ plus the file path after its first folder: Web/AM.Web.exe becomes
        /// Backup/Web/AM.Web.exe. config.xml has no slash, so IndexOf returns -1, the whole name is
        /// kept, and its backup is Backup/EnvironmentManager/config.xml.
        /// </summary>
        [Theory]
        [InlineData("Web", "Web Portal", "Web/AM.Web.exe")]
        [InlineData("EnvironmentManager", "Environment Manager", "config.xml")]
        [InlineData("10000000-0000-0000-0000-000000000001", "Contoso Test", "10000000-0000-0000-0000-000000000001/config/Environment.xml")]
        public void Rollback_LaysTheBackupBackAndShowsTheSuccessPage(string key, string name, string file)
        {
            using (var share = new Share())
            {
                share.Write(file, "new");
                share.Write($"Backup/{key}/{file.Substring(file.IndexOf('/') + 1)}", "old");
                // Only the Web Portal rollback adds the note about rolling back databases by hand,
                // after a blank line.
                var body = string.Format(R.RollbackSuccessBody, name, "5.1.0.0") + (key == "Web"
                    ? System.Environment.NewLine + System.Environment.NewLine + R.RollbackDatabasesManuallyMessage : "");
                Wizard.Run(w =>
                {
                    w.Press("Next");
                    // A rollback has no selection page: the first Next starts the restore, and
                    // Next becomes available again when it is done.
                    w.Until(() => w.CanPress("Next"));
                    Assert.Equal(100, w.Get<RadProgressBar>("radProgressBar1").Value1);
                    w.Press("Next");
                    Assert.Equal("wizardCompletionPage2", w.Page);
                    Assert.Equal(w.Expected[0], w.Text("labelSucceeded"));
                }, new[] { body }, key, "5.1.0.0", name);
                // After the form closes, the file holds the backup's content again.
                Assert.Equal("old", share.Read(file));
            }
        }

        [Fact]
        public void Rollback_WithoutABackupShowsTheFailurePage()
        {
            using (new Share())
                Wizard.Run(w =>
                {
                    // The rollback title names the item and the target version before anything
                    // runs.
                    Assert.Equal(string.Format(R.MainFormTitleRollback, "Web Portal", "5.1.0.0"), w.Form.Text);
                    w.Press("Next");
                    w.Until(() => w.Page == "wizardCompletionPage1");
                    Assert.Equal(R.RollbackFailedTitle, w.Get<WizardPage>("wizardCompletionPage1").Title);
                    Assert.StartsWith(string.Format(R.RollbackFailedBody, "Web Portal", ""), w.Text("labelError"));
                    // The error text must say that there is no backup.
                    Assert.Contains("no backup", w.Text("labelError"));
                }, null, "Web", "5.1.0.0", "Web Portal");
        }

        [Fact]
        public void Close_AsksFirstAndRemovesTheTemporaryFolder()
        {
            // Subfolders of the temporary path are counted before the start and passed in as
            // Expected[0]. Loading must add exactly one, and closing must remove it again.
            var before = Directory.Exists(AmTemp.GetTempPath()) ? Directory.GetDirectories(AmTemp.GetTempPath()).Length : 0;
            using (new Share())
                Wizard.Run(w =>
                {
                    Load(w);
                    Assert.Equal(int.Parse(w.Expected[0]) + 1, Directory.GetDirectories(AmTemp.GetTempPath()).Length);
                    // Answering No to the exit confirmation keeps the form open; answering Yes
                    // closes and disposes it.
                    w.Answer(DialogResult.No);
                    w.Press("Cancel");
                    Assert.Equal(new[] { R.ExitConfirmationMessage }, w.Boxes);
                    Assert.True(w.Form.Visible);
                    w.Answer(DialogResult.Yes);
                    w.Press("Cancel");
                    Assert.True(w.Form.IsDisposed);
                }, new[] { before.ToString() });
            Assert.Equal(before, Directory.GetDirectories(AmTemp.GetTempPath()).Length);
        }

        [Fact]
        public void Close_IsRefusedWhileAnUpdateRuns()
        {
            using (var share = new Share())
            {
                // Restoring from a pipe waits until the test writes to it.
                var pipe = Path.Combine(Directory.CreateDirectory(Path.Combine(share.Root, "Backup", "Web")).FullName, "AM.Web.exe");
                // mkfifo makes the backup's AM.Web.exe a named pipe, so reading it blocks until a
                // writer opens it. This holds the rollback partway through, with
                // labelAdditionalProgess showing that file.
                Process.Start("mkfifo", $"\"{pipe}\"").WaitForExit();
                Wizard.Run(w =>
                {
                    w.Press("Next");
                    w.Until(() => w.Text("labelAdditionalProgess") == "AM.Web.exe");
                    // While the restore runs, Cancel only shows UpdateInProgressMessage, which is
                    // answered with OK, and the form stays open.
                    w.Answer(DialogResult.OK);
                    w.Press("Cancel");
                    Assert.Equal(new[] { R.UpdateInProgressMessage }, w.Boxes);
                    Assert.True(w.Form.Visible);
                    // Another process writes, so Mono's own file sharing checks do not come between.
                    Process.Start("sh", $"-c \": > '{w.Expected[0]}'\"");
                    // Once the pipe gets a writer, the read ends, the rollback completes and Next
                    // is enabled.
                    w.Until(() => w.CanPress("Next"));
                }, new[] { pipe }, "Web", "5.1.0.0", "Web Portal");
            }
        }
    }
}
