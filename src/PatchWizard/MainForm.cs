/*
 * Runs a Telerik wizard in one of two modes, chosen by the constructor used. In update mode, the
 * welcome page leads to a selection page whose grid is filled from PatchDataManager on the first
 * visit. Next comes a progress page that runs InstallPatch on a worker thread, then an optional
 * removed-variables page and a success or failure completion page. In rollback mode, the selection
 * and removed-variables pages are dropped and the progress page runs RevertEnvironment instead.
 * The SelectedPageChanged handlers drive the flow: they set button visibility and remove pages
 * that must no longer be reachable, and failures jump to wizardCompletionPage1. Grid handlers keep
 * row checkboxes, the header checkbox and the tenant ordering warning in step, using two flags to
 * stop their own writes from re-triggering events.
 */
using AutomationMachine.Data;
using PatchWizard.Data;
using PatchWizard.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;
using PatchWizard.Utilities;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI;
using Environment = PatchWizard.Data.Environment;
using System.Reflection;

// ReSharper disable LocalizableElement

namespace PatchWizard
{
    public class MainForm : RadForm
    {
        /// <summary>
        /// Base window title; kept separately so the backups-disabled suffix can be appended and
        /// later removed without rebuilding the title.
        /// </summary>
        private readonly string _mainFormText;
        /// <summary>
        /// Shared by both modes. It loads versions and environments, runs the install or revert,
        /// and exposes RemovedVariables and IsUpdateInProgress for the page flow and the closing
        /// check.
        /// </summary>
        private readonly PatchDataManager _dataManager;
        /// <summary>
        /// Set only at the very end of LoadData. If loading throws, it stays false, and the next
        /// visit to the selection page loads again.
        /// </summary>
        private bool _isDataLoaded;
        /// <summary>
        /// Version of the executable
        /// </summary>
        private readonly Version _assemblyVersion;
        private bool _loadingMode;
        /// <summary>
        /// Makes the backups warning appear only on the first toggle, whether the user accepted it
        /// or not; later toggles pass without a prompt.
        /// </summary>
        private bool _messageDisplayedOnce;

        /// <summary>
        /// Turning loading on shows the overlay label and disables Next and Back. Turning it off
        /// re-enables Back only when the current page is not the failure page, so clearing loading
        /// after ShowErrorPage keeps Back disabled.
        /// </summary>
        private bool LoadingMode
        {
            get { return _loadingMode; }
            set
            {
                _loadingMode = value;
                labelLoading.Visible = _loadingMode;
                updateWizard.BackButton.Enabled = updateWizard.SelectedPage != wizardCompletionPage1 && !_loadingMode;
                updateWizard.NextButton.Enabled = !_loadingMode;
            }
        }

        /// <summary>
        /// Read when the install starts and passed to InstallPatch; the checkbox starts checked.
        /// </summary>
        public bool BackupsEnabled
        {
            get
            {
                return enableBackupsCheckBox.Checked;
            }
        }
        /// <summary>
        /// Set by the header-checkbox handler around each of its own cell writes, so
        /// gridViewEnvironments_ValueChanging lets those writes through instead of cancelling them.
        /// </summary>
        private bool _preventFiringValueChanging;
        /// <summary>
        /// Set while gridViewEnvironments_ValueChanged syncs the header checkbox, so that change
        /// does not run the header handler and overwrite every row.
        /// </summary>
        private bool _preventFiringHeaderCellToggleStateChanged;
        /// <summary>
        /// The three rollback fields stay empty in update mode and are filled from the constructor
        /// argument in rollback mode.
        /// </summary>
        private readonly string _rollbackEnvironment = "";
        private readonly string _rollbackEnvironmentName = "";
        private readonly string _rollbackEnvironmentVersion = "";



        /// <summary>
        /// Initialization of AM Update App
        /// </summary>
        public MainForm()
        {
            // Update-mode constructor. Shared initialization must run first because it creates the
            // controls the following lines configure.
            CommonInitialization();

            // The entry assembly's version serves as the patch version shown in the title, welcome
            // text, failure header and completion text.
            _assemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
            _mainFormText = string.Format(PatchWizard.Properties.Resources.MainFormTitle, _assemblyVersion);
            Text = _mainFormText;
            labelWelcome.Text = string.Format(PatchWizard.Properties.Resources.WelcomeMessage, _assemblyVersion);

            _dataManager = new PatchDataManager();
            labelMainProgress.Text = "Preparing to apply updates";

            //Events
            updateWizard.SelectedPageChanged += updateWizard_SelectedPageChanged;
            // Only update mode hooks the backups warning; in rollback mode the checkbox stays
            // hidden and unhooked.
            enableBackupsCheckBox.ToggleStateChanging += EnableBackupsCheckBoxOnToggleStateChanging;
        }

        /// <summary>
        /// Styles only the header cell of column 0, the checkbox column. It indexes the header
        /// cell's third child element directly and right-aligns it with a 4-pixel left margin, so
        /// it relies on that child layout being present.
        /// </summary>
        private void gridViewEnvironments_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {
            if (!(e.CellElement is GridHeaderCellElement))
            {
                return;
            }
            if (e.Column.Index != 0)
            {
                return;
            }

            e.CellElement.Alignment = ContentAlignment.MiddleCenter;
            e.CellElement.TextAlignment = ContentAlignment.MiddleCenter;
            e.CellElement.Children[2].Alignment = ContentAlignment.MiddleRight;
            e.CellElement.Children[2].Margin = new Padding(4, 0, 0, 0);
        }

        private void EnableBackupsCheckBoxOnToggleStateChanging(object sender, StateChangingEventArgs e)
        {
            // Worked through: with the box checked, answering Yes leaves Cancel false, so true !=
            // false and the suffix is added. Answering No sets Cancel true, so true == true and
            // the plain title stays. Re-checking an unchecked box gives false == false, so the
            // plain title returns.
            if (!_messageDisplayedOnce)
            {
                var result = RadMessageBox.Show(this, Resources.DisableBackupsWarning, Text, MessageBoxButtons.YesNo, RadMessageIcon.Exclamation, MessageBoxDefaultButton.Button2);
                if (result != DialogResult.Yes)
                    e.Cancel = true;
                _messageDisplayedOnce = true;
            }

            // This handler runs while the state is still changing, so Checked still holds the old
            // value. A checked box here means backups are being turned off, unless the change was
            // cancelled: then the old state stays, and the title follows the state that results.
            if (enableBackupsCheckBox.Checked != e.Cancel)
                Text = $"{_mainFormText} - {Resources.NotificationBackupsDisabled}";
            else
                Text = _mainFormText;

        }

        /// <summary>
        /// Runs first in both constructors. It builds the controls, loads the theme package from an
        /// embedded resource and makes it the application theme, then clears placeholder label
        /// texts.
        /// </summary>
        private void CommonInitialization()
        {


            InitializeComponent();
            ThemeResolutionService.LoadPackageResource("PatchWizard.AMThemes.AMTheme.tssp");
            ThemeResolutionService.ApplicationThemeName = "AMTheme";
            // labelLoading and panelEnvironments both fill panel2, so the label is brought to the
            // front to cover the grid whenever LoadingMode shows it.
            labelLoading.BringToFront();

            updateWizard.PageHeaderTextVisibility = ElementVisibility.Visible;

            labelAdditionalProgess.Text = "";
            labelError.Text = "";
            labelWarning.Text = "";
            // A maximum height of 0 means no height limit in WinForms, so the auto-sized warning
            // label wraps within the form width instead of widening the panel.
            panelWarning.MaximumSize = new Size(this.Width, 0);
            labelWarning.MaximumSize = new Size(this.Width, 0);
            enableBackupsCheckBox.Visible = false;

        }

        /// <summary>
        /// Rollback constructor. rollBackObject must hold at least three entries: [0] the
        /// identifier passed to RevertEnvironment, [1] the version and [2] the display name.
        /// Removing wizardPage1 and wizardPage3 makes Next on the welcome page go straight to the
        /// progress page.
        /// </summary>
        public MainForm(string[] rollBackObject)
        {
            CommonInitialization();

            _dataManager = new PatchDataManager();
            Text = string.Format(PatchWizard.Properties.Resources.MainFormTitleRollback, rollBackObject[2], rollBackObject[1]);
            _rollbackEnvironment = rollBackObject[0];
            _rollbackEnvironmentVersion = rollBackObject[1];
            _rollbackEnvironmentName = rollBackObject[2];

            labelWelcome.Text = string.Format(PatchWizard.Properties.Resources.WelcomeMessageForRollback, _rollbackEnvironmentName, _rollbackEnvironmentVersion);
            updateWizard.Pages.Remove(wizardPage1);
            updateWizard.Pages.Remove(wizardPage3);
            labelMainProgress.Text = Properties.Resources.RollbackInitialMessage;
            updateWizard.SelectedPageChanged += updateWizard_SelectedPageChangedForRollBack;
        }

        /// <summary>
        /// Rollback page flow. Next and Back are hidden during the revert, and Next reappears only
        /// on success, leading to wizardCompletionPage2. On failure, switching to
        /// wizardCompletionPage1 raises this handler's last branch, which hides Next and removes
        /// the success page. The failure title and text are then set here.
        /// </summary>
        private async void updateWizard_SelectedPageChangedForRollBack(object sender, SelectedPageChangedEventArgs e)
        {
            if (e.SelectedPage == wizardPage2)
            {
                updateWizard.NextButton.Visibility = ElementVisibility.Collapsed;

                try
                {
                    wizardPage2.Title = Properties.Resources.RollbackProgressTitle;
                    wizardPage2.Header = Properties.Resources.RollbackProgressHeader;
                    updateWizard.BackButton.Visibility = ElementVisibility.Collapsed;

                    var progress = new Progress<ProgressInfo>(ReportProgress);
                    await Task.Run(() => _dataManager.RevertEnvironment(_rollbackEnvironment, progress));

                    updateWizard.NextButton.Visibility = ElementVisibility.Visible;
                }
                catch (Exception ex)
                {
                    updateWizard.BackButton.Enabled = false;
                    updateWizard.SelectedPage = wizardCompletionPage1;
                    updateWizard.PageHeaderElement.ForeColor = Color.Red;
                    wizardCompletionPage1.Title = Properties.Resources.RollbackFailedTitle;
                    wizardCompletionPage1.Header = Properties.Resources.RollbackFailedHeader;
                    labelError.Text = string.Format(Resources.RollbackFailedBody,
                        _rollbackEnvironmentName, ex.Message);
                    labelError.ForeColor = Color.Red;
                }
            }
            else if (e.SelectedPage == wizardCompletionPage2)
            {
                updateWizard.NextButton.Visibility = ElementVisibility.Collapsed;
                updateWizard.CancelButton.Visibility = ElementVisibility.Collapsed;
                updateWizard.BackButton.Visibility = ElementVisibility.Collapsed;

                updateWizard.PageHeaderElement.ForeColor = Color.Green;
                wizardCompletionPage2.Title = Properties.Resources.RollbackSuccessTitle;
                wizardCompletionPage2.Header = string.Format(Properties.Resources.RollbackSuccessHeader,
                    _rollbackEnvironmentName, _rollbackEnvironmentVersion);
                labelSucceeded.Text = string.Format(Resources.RollbackSuccessBody,
                    _rollbackEnvironmentName, _rollbackEnvironmentVersion);

                // Only a rollback whose display name matches "Web Portal", ignoring case, appends
                // the extra manual database instruction.
                if (_rollbackEnvironmentName.Equals("Web Portal", StringComparison.InvariantCultureIgnoreCase))
                    labelSucceeded.Text += System.Environment.NewLine + System.Environment.NewLine +
                                           PatchWizard.Properties.Resources.RollbackDatabasesManuallyMessage;
            }
            else if (Equals(e.SelectedPage, wizardCompletionPage1))
            {
                updateWizard.NextButton.Visibility = ElementVisibility.Collapsed;
                // Removing the success page leaves the failure page as the only remaining
                // completion page.
                updateWizard.Pages.Remove(wizardCompletionPage2);
            }
        }

        /// <summary>
        /// Update page flow. The backups checkbox is hidden on every page change and shown again
        /// only on the selection page. Each known load exception maps to its own resource text. Any
        /// other exception, such as the unsupported-Windows one thrown by CheckWindowsVersion,
        /// shows its own message.
        /// </summary>
        private async void updateWizard_SelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            enableBackupsCheckBox.Visible = false;
            if (e.SelectedPage == wizardPage1)
            {
                enableBackupsCheckBox.Visible = true;
                if (!_isDataLoaded)
                {
                    LoadingMode = true;
                    try
                    {
                        await LoadData();
                    }
                    catch (RegistryKeyNotFoundException)
                    {
                        ShowErrorPage(Resources.RegistryKeyNotFoundException);
                    }
                    catch (ShareNotFoundException)
                    {
                        ShowErrorPage(Resources.ShareNotFoundException);
                    }
                    catch (PatchExtractionFailedException)
                    {
                        ShowErrorPage(Resources.PatchExtractionFailedException);
                    }
                    catch (NewerVersionAlreadyInstalledException)
                    {
                        ShowErrorPage(string.Format(Resources.NewerVersionAlreadyInstalledException,
                            _dataManager.EnvironmentManagerVersion, _dataManager.PatchEnvironmentVersion));
                    }
                    catch (RegistryWriteException)
                    {
                        ShowErrorPage(Resources.RegistryWriteException);
                    }
                    catch (Exception ex)
                    {
                        ShowErrorPage(ex.Message);
                    }
                    LoadingMode = false;
                    // After a failed load the grid may have no rows, in which case Any is false
                    // and Next stays disabled.
                    updateWizard.NextButton.Enabled = gridViewEnvironments.Rows.Any(row => (bool)row.Cells["IsChecked"].Value);
                }
            }
            else if (e.SelectedPage == wizardPage2)
            {
                // Install branch. Both running-instance checks run before InstallPatch and throw
                // when the user declines, so the catch below shows the error page without anything
                // being installed.
                try
                {
                    wizardPage2.Title = Resources.UpdatingPageTitle;
                    wizardPage2.Header = Resources.UpdatingPageHeader;
                    updateWizard.BackButton.Visibility = ElementVisibility.Collapsed;
                    LoadingMode = true;

                    //Check for running instances of Automation Machine.
                    CheckRunningInstances();
                    CheckRunningSmbInstances();

                    var progress = new Progress<ProgressInfo>(ReportProgress);
                    // Only checked rows are sent, each reduced to its Id and Type. The Environment
                    // Manager and Web Portal rows never get an Id, so theirs is the default Guid.
                    await Task.Run(() => _dataManager.InstallPatch(
                                                ((List<PatchDataGridRow>)gridViewEnvironments.DataSource)
                                                    .Where(item => item.IsChecked)
                                                    .Select(item => new UpdateItem() {Id = item.Id, Type = item.Type}).ToList(), progress, BackupsEnabled));

                    // Page order is welcome, selection, progress, removed variables, success,
                    // failure. Removing wizardPage3 when nothing was removed makes Next from the
                    // progress page land on the success page.
                    if (_dataManager.RemovedVariables.Count == 0)
                    {
                        updateWizard.Pages.Remove(wizardPage3);
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorPage(ex.Message);
                }

                // Re-enables Next after the install. After an error, Back stays disabled because
                // the failure page is now selected.
                LoadingMode = false;
            }
            else if (e.SelectedPage == wizardPage3)
            {
                labelRemovedVariables.Text = Resources.RemovedVariablesLabel;
                wizardPage3.Title = Resources.RemovedVariablesPageTitle;
                wizardPage3.Header = Resources.RemovedVariablesPageHeader;

                // Projects removed variables into an anonymous row type, sorted by environment and
                // then by name, and sizes the columns to fit.
                gridViewRemovedVariables.DataSource = _dataManager.RemovedVariables.Select(v => new { v.Name, v.PluginName, Environment = v.EnvironmentName }).OrderBy(v => v.Environment).ThenBy(v => v.Name).ToList();
                gridViewRemovedVariables.BestFitColumns();

                // Removing the failure page leaves the success page as the last page after this
                // one.
                updateWizard.Pages.Remove(wizardCompletionPage1);
            }
            else if (e.SelectedPage == wizardCompletionPage1)
            {
                // Failure page: dropping the success page and hiding Cancel and Back leaves Finish
                // as the only way out.
                updateWizard.Pages.Remove(wizardCompletionPage2);
                updateWizard.CancelButton.Visibility = ElementVisibility.Collapsed;
                updateWizard.BackButton.Visibility = ElementVisibility.Collapsed;
            }
            else if (e.SelectedPage == wizardCompletionPage2)
            {
                updateWizard.CancelButton.Visibility = ElementVisibility.Collapsed;
                updateWizard.BackButton.Visibility = ElementVisibility.Collapsed;
                updateWizard.PageHeaderElement.ForeColor = Color.Green;

                wizardCompletionPage2.Title = Resources.CompletionPageTitle;
                wizardCompletionPage2.Header = string.Format(Resources.CompletionPageHeader, _assemblyVersion);

                // Lists each checked row except templates, which are hidden in the grid. Each
                // entry is formatted with the row's old version and _assemblyVersion as the new
                // version, concatenated in grid order.
                var updatedItems = ((List<PatchDataGridRow>)gridViewEnvironments.DataSource).Where(item => item.IsChecked && item.Type != UpdateItemType.Template)
                    .Aggregate(string.Empty, (current, item) => current + string.Format(Resources.CompletionPageBodyItem, item.Item, item.Version, _assemblyVersion));
                labelSucceeded.Text = string.Format(Resources.CompletionPageBody, updatedItems);
            }
        }
        /// <summary>
        /// Show error page
        /// </summary>
        /// <param name="message">"This is an error describing the problem that occurred"</param>
        private void ShowErrorPage(string message)
        {
            // Back is disabled before the jump. Selecting wizardCompletionPage1 raises the page
            // handler, which removes the success page and hides Cancel and Back.
            updateWizard.BackButton.Enabled = false;
            updateWizard.SelectedPage = wizardCompletionPage1;
            updateWizard.PageHeaderElement.ForeColor = Color.Red;

            labelError.Text = string.Format(PatchWizard.Properties.Resources.UpdateFailedBody, message);
            labelError.ForeColor = Color.Red;

            wizardCompletionPage1.Title = PatchWizard.Properties.Resources.UpdateFailedTitle;
            wizardCompletionPage1.Header = string.Format(PatchWizard.Properties.Resources.UpdateFailedHeader, _assemblyVersion);
        }
        /// <summary>
        /// Load Environments data to display
        /// </summary>
        private async Task LoadData()
        {
            // The data load runs on a worker thread, while the Windows check and grid setup run
            // back on the UI thread. Any exception propagates to the page handler.
            await Task.Run(() => _dataManager.LoadData());
            CheckWindowsVersion();
            labelPatchVersion.Text = string.Format(Resources.PatchVersionLabel, _dataManager.PatchEnvironmentVersion);

            var dataGridRows = new List<PatchDataGridRow>
                                    {
                                        new PatchDataGridRow
                                        {
                                            // Environment Manager and Web Portal are pre-checked
                                            // only when the patch is newer. For example, patch 5.2
                                            // against installed 5.1 compares above 0 and is
                                            // checked, while an equal version is not.
                                            IsChecked = _dataManager.PatchEnvironmentVersion.CompareTo(_dataManager.EnvironmentManagerVersion) > 0,
                                            Item = "Environment Manager",
                                            Version = _dataManager.EnvironmentManagerVersion,
                                            Type = UpdateItemType.EnvironmentManager
                                        },
                                        new PatchDataGridRow
                                        {
                                            IsChecked = _dataManager.PatchEnvironmentVersion.CompareTo(_dataManager.WebPortalEnvironmentVersion) > 0,
                                            Item = "Web Portal",
                                            Version = _dataManager.WebPortalEnvironmentVersion,
                                            Type = UpdateItemType.Web
                                        }
                                    };
            // Of the loaded environments, only templates older than the patch start checked. They
            // are sorted by UpdateItemType order and then by version, after the two fixed rows, so
            // the Environment Manager row stays at index 0.
            dataGridRows.AddRange(
            _dataManager.Environments
                .Select(env => new PatchDataGridRow
                {
                    IsChecked = env.Type == UpdateItemType.Template && _dataManager.PatchEnvironmentVersion.CompareTo(env.Version) > 0,
                    Item = env.Name,
                    Type = env.Type,
                    Version = env.Version,
                    Id = env.Id,
                    Tenant = env.Dtap,
                })
                .OrderBy(env => env.Type).ThenBy(env => env.Version));

            gridViewEnvironments.DataSource = dataGridRows;

            // Make Environment Manager row not editable
            gridViewEnvironments.Rows[0].Cells[0].ReadOnly = true;

            // Every column except the checkbox column is read-only, so only selection can change.
            foreach (var column in gridViewEnvironments.Columns.Where(column => column.Index != 0))
            {
                column.ReadOnly = true;
            }

            gridViewEnvironments.ShowRowHeaderColumn = false;
            // The checkbox column has no header text, and the Id column is bound but hidden.
            gridViewEnvironments.Columns["IsChecked"].HeaderText = "";
            gridViewEnvironments.Columns["Id"].IsVisible = false;
            gridViewEnvironments.BestFitColumns();
            _isDataLoaded = true;
        }

        /// <summary>
        /// Reads the operating system version through WMI. If several objects are returned, the
        /// last one's version is used.
        /// </summary>
        private static void CheckWindowsVersion()
        {
            using var managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM win32_operatingsystem");
            using var managementObjects = managementObjectSearcher.Get();
            string version = "";

            foreach (var managementBaseObject in managementObjects)
            {
                version = managementBaseObject["Version"].ToString();
            }

            // The comparison is between Version objects, component by component. So "10.0.19045"
            // is higher than "6.3.9600" because 10 > 6, where a string comparison would sort "10"
            // first.
            if (new Version(version) < new Version("6.3.9600"))
                throw new UnsupportedWindowsVersionException(Resources.UnsupportedWindowsVersionException);
        }

        /// <summary>
        /// Only checkbox edits run the warning logic. EndEdit commits the click first, so the
        /// IsChecked cells read below already hold the new state.
        /// </summary>
        private void gridViewEnvironments_ValueChanged(object sender, EventArgs e)
        {
            if (gridViewEnvironments.ActiveEditor is RadCheckBoxEditor)
            {
                gridViewEnvironments.EndEdit();

                // Collects each tenant once by its Id, skipping rows without a tenant, such as
                // Environment Manager and Web Portal.
                var dtapsBeingUpdated = new List<DtapBeingUpdated>();

                // Check each row to see if it belongs to any type of tenants
                foreach (var row in gridViewEnvironments.Rows)
                {
                    var dtap = row.Cells["Tenant"].Value as Dtap;

                    if (dtap != null)
                    {
                        // Make sure that the tenant is only added once

                        if (dtapsBeingUpdated.All(d => d.Dtap.Id != dtap.Id))
                        {
                            dtapsBeingUpdated.Add(new DtapBeingUpdated
                            {
                                Dtap = dtap
                            });
                        }
                    }

                }

                foreach (var dtap in dtapsBeingUpdated)
                {

                    // Store the result, so we could introduce the rule only here
                    var environmentsOfDtap = gridViewEnvironments.Rows.Where(row => row.Cells["Tenant"].Value as Dtap == dtap.Dtap).ToList();
                    // An "updated" flag is true when every row of that type is already at the
                    // patch version, and also true when the tenant has no row of that type. These
                    // flags follow installed versions, not what is checked.
                    dtap.IsDevelopmentUpdated = environmentsOfDtap.Where(row => (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Development).All(row => (Version)row.Cells["Version"].Value == _dataManager.PatchEnvironmentVersion);
                    dtap.IsTestingUpdated = environmentsOfDtap.Where(row => (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Test).All(row => (Version)row.Cells["Version"].Value == _dataManager.PatchEnvironmentVersion);
                    dtap.IsAcceptanceUpdated = environmentsOfDtap.Where(row => (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Acceptance).All(row => (Version)row.Cells["Version"].Value == _dataManager.PatchEnvironmentVersion);
                    dtap.IsTestingChecked = environmentsOfDtap.Any(row => (bool)row.Cells["IsChecked"].Value && (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Test);
                    dtap.IsAcceptanceChecked = environmentsOfDtap.Any(row => (bool)row.Cells["IsChecked"].Value && (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Acceptance);
                    dtap.IsProductionChecked = environmentsOfDtap.Any(row => (bool)row.Cells["IsChecked"].Value && (UpdateItemType)row.Cells["Type"].Value == UpdateItemType.Production);

                    // Example: with patch 5.2 and Development at 5.1, checking a Test row gives
                    // IsDevelopmentUpdated false and IsTestingChecked true, so a warning is
                    // raised. Checking the Development row as well does not clear it, since the
                    // rule reads installed versions.
                    dtap.Warning = !dtap.IsDevelopmentUpdated && (dtap.IsTestingChecked || dtap.IsAcceptanceChecked || dtap.IsProductionChecked) ||   // Dev is lower that test, acceptance, prod
                                !dtap.IsTestingUpdated && (dtap.IsAcceptanceChecked || dtap.IsProductionChecked) ||                                 // Test is lower that acceptance, prod
                                !dtap.IsAcceptanceUpdated && dtap.IsProductionChecked; // Acceptance is lower that production

                    if (dtap.Warning)
                    {

                        // Lowest is the smallest type among all rows of the tenant. Highest is the
                        // largest type among checked Test, Acceptance or Production style rows. A
                        // warning requires such a row to be checked, so First finds one.
                        UpdateItemType lowestRankingEnvironmentType = (UpdateItemType)environmentsOfDtap.OrderBy(row => (UpdateItemType)row.Cells["Type"].Value).First().Cells["Type"].Value;

                        UpdateItemType highestRankingEnvironmentType = (UpdateItemType)environmentsOfDtap.Where(row => ((PatchDataGridRow)row.DataBoundItem).Type != UpdateItemType.EnvironmentManager && ((PatchDataGridRow)row.DataBoundItem).Type != UpdateItemType.Template && ((PatchDataGridRow)row.DataBoundItem).Type != UpdateItemType.Web && (bool)row.Cells["IsChecked"].Value).OrderByDescending(row => (UpdateItemType)row.Cells["Type"].Value).First().Cells["Type"].Value;

                        // rows that are between the lowest and highest ranking type and the tenant has outdated versions of it.
                        List<GridViewRowInfo> checkedLowerRankedIcomingUpdateTypesRows = environmentsOfDtap.Where(row => ((UpdateItemType)row.Cells["Type"].Value >= lowestRankingEnvironmentType) && ((UpdateItemType)row.Cells["Type"].Value < highestRankingEnvironmentType) && ((Version)row.Cells["Version"].Value < _dataManager.PatchEnvironmentVersion)).ToList();

                        List<GridViewRowInfo> environmentsBeingUpdated = environmentsOfDtap.Where(row => (bool)row.Cells["IsChecked"].Value && (UpdateItemType)row.Cells["Type"].Value == highestRankingEnvironmentType).ToList();

                        // lowerRankedEnvironments becomes a string of environments ranked between lowest and highest ranking updates that are checked and not updated.
                        // e.g. environment is development and we are attempting to only update testing without having updated acceptance. Shows the acceptance environments in the text.
                        var lowerRankedEnvironments =
                        checkedLowerRankedIcomingUpdateTypesRows.Aggregate("", (current, environmentRow) =>
                            current + string.Format("\"{0}\", ", environmentRow.Cells["Item"].Value)).TrimEnd(", ".ToCharArray());

                        // higerRankedEnvironments becomes a string of environments ranked as the highest ranked environment type on the tent.
                        // e.g. environment is development and we are attempting to only update testing without having updated acceptance. Shows the testing environments in the text.
                        var higherRankedEnvironments = environmentsBeingUpdated.Aggregate("", (current, environmentRow) =>
                            current + string.Format("\"{0}\", ", environmentRow.Cells["Item"].Value)).TrimEnd(", ".ToCharArray());

                        dtap.WarningText =
                            string.Format(Resources.EnvironmentTypeWarning, dtap.Dtap, higherRankedEnvironments,
                                lowerRankedEnvironments);
                    }
                    else
                    {
                        dtap.WarningText = string.Empty;
                    }
                }
                labelWarning.Text = string.Empty;

                // Exactly one tenant with a warning shows that tenant's own text. Several show a
                // generic message, and none leaves the label empty.
                if (dtapsBeingUpdated.Count(d => d.Warning) == 1)
                {
                    labelWarning.Text =
                        dtapsBeingUpdated.First(d => d.Warning).WarningText;
                }
                else
                {
                    if (dtapsBeingUpdated.Count(d => d.Warning) > 1)
                    {
                        labelWarning.Text = Properties.Resources.WarningLowerRankedEnvironmentsNotUpdated;
                    }
                }
                updateWizard.NextButton.Enabled = gridViewEnvironments.Rows.Any(row => (bool)row.Cells["IsChecked"].Value);

            }
            // Runs on every value change, not only checkbox edits. The header shows On when every
            // row other than Environment Manager, Template and Web is checked, which includes the
            // case where no such rows exist.
            GridViewCheckBoxColumn isCheckedColumn = gridViewEnvironments.Columns["IsChecked"] as GridViewCheckBoxColumn;
            _preventFiringHeaderCellToggleStateChanged = true;
            isCheckedColumn.Checked = ((gridViewEnvironments.Rows.Where(r => ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.EnvironmentManager && ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.Template && ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.Web).All(r => (bool)r.Cells["IsChecked"].Value)) ? ToggleState.On : ToggleState.Off);
            _preventFiringHeaderCellToggleStateChanged = false;
        }

        /// <summary>
        /// Cancels any change raised with a GridViewCellInfo sender unless the header handler has
        /// set _preventFiringValueChanging for its own write.
        /// </summary>
        private void gridViewEnvironments_ValueChanging(object sender, ValueChangingEventArgs e)
        {
            if (_preventFiringValueChanging)
                return;
            if (sender is GridViewCellInfo)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only the checkbox header in column 0 acts. It writes the header state into every row
        /// except Environment Manager, Template and Web rows, and each write is wrapped in the flag
        /// so ValueChanging does not cancel it.
        /// </summary>
        private void gridViewEnvironments_HeaderCellToggleStateChanged(object sender, GridViewHeaderCellEventArgs e)
        {
            if (_preventFiringHeaderCellToggleStateChanged)
                return;
            if (e.Column is GridViewCheckBoxColumn && e.ColumnIndex == 0)
            {
                var environmentRows = gridViewEnvironments.Rows.Where(r => ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.EnvironmentManager && ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.Template && ((PatchDataGridRow)r.DataBoundItem).Type != UpdateItemType.Web);
                foreach (var row in environmentRows)
                {
                    _preventFiringValueChanging = true;
                    row.Cells["IsChecked"].Value = (e.State == ToggleState.On);
                    _preventFiringValueChanging = false;
                }
                // Next stays enabled while any row, including the fixed ones, is checked.
                updateWizard.NextButton.Enabled = gridViewEnvironments.Rows.Any(row => (bool)row.Cells["IsChecked"].Value);
            }
        }

        /// <summary>
        /// Cell elements are reused as the grid scrolls, so local ForeColor and Enabled values are
        /// cleared first; otherwise another row's styling would remain.
        /// </summary>
        private void gridViewEnvironments_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            e.CellElement.ResetValue(VisualElement.ForeColorProperty, ValueResetFlags.Local);
            e.CellElement.ResetValue(RadElement.EnabledProperty, ValueResetFlags.Local);

            // Example: patch 5.2 against row 5.1 gives a positive result, shown in red as
            // outdated. An equal version gives 0 and green. A newer installed version keeps the
            // default colour.
            int isHigher = this._dataManager.PatchEnvironmentVersion.CompareTo((Version)e.Row.Cells["Version"].Value);

            if (e.CellElement.ColumnInfo.Name == "Version")
            {
                if (isHigher > 0)
                    e.CellElement.ForeColor = Color.Red;
                else
                    if (isHigher == 0)
                        e.CellElement.ForeColor = Color.Green;
            }
            else
            {
                if (e.CellElement.ColumnInfo.Name == "IsChecked")
                {
                    // Environment Manager, Web and Template checkboxes are disabled, so their
                    // pre-computed selection cannot be changed. Template rows are also hidden.
                    switch (((PatchDataGridRow)(e.Row.DataBoundItem)).Type)
                    {
                        case UpdateItemType.EnvironmentManager:
                            e.CellElement.Enabled = false;
                            break;
                        case UpdateItemType.Web:
                            e.CellElement.Enabled = false;
                            break;
                        case UpdateItemType.Template:
                            e.CellElement.Enabled = false;
                            e.Row.IsVisible = false;
                            break;
                        default:
                            break;
                    }
                    e.CellElement.Alignment = ContentAlignment.MiddleCenter;
                }
                else if (isHigher == 0)
                    e.CellElement.Enabled = false;
            }
        }

        /// <summary>
        /// Progress bar callback
        /// </summary>
        /// <param name="value">progress value</param>
        private void ReportProgress(ProgressInfo value)
        {
            labelMainProgress.Text = value.Title;
            labelAdditionalProgess.Text = value.ShortDescription;
            int progress = value.Progress > 100 ? 100 : value.Progress;
            radProgressBar1.Value1 = progress;
            radProgressBar1.Text = string.Format("{0}%", progress);
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_dataManager != null)
            {
                // The temporary directory is deleted after the form has closed, in both modes.
                _dataManager.DeleteTemporaryDirectory();
            }
        }

        /// <summary>
        /// Finish and Cancel both call Close, so both go through the confirmation in
        /// MainForm_FormClosing.
        /// </summary>
        private void updateWizard_Finish(object sender, EventArgs e)
        {
            Close();
        }

        private void updateWizard_Help(object sender, EventArgs e)
        {
            Process.Start(Resources.HelpUrl);
        }

        private void updateWizard_Cancel(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Closing is refused while an update runs. On either completion page it closes without
        /// asking; otherwise a Yes/No prompt defaults to No.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_dataManager != null && _dataManager.IsUpdateInProgress)
            {
                RadMessageBox.Show(this, Resources.UpdateInProgressMessage, Text, MessageBoxButtons.OK, RadMessageIcon.Exclamation);
                e.Cancel = true;
            }
            else
            {
                if (updateWizard.SelectedPage != wizardCompletionPage1 && updateWizard.SelectedPage != wizardCompletionPage2)
                {
                    var dialogResult = RadMessageBox.Show(this, Resources.ExitConfirmationMessage, Text, MessageBoxButtons.YesNo, RadMessageIcon.Question, MessageBoxDefaultButton.Button2);
                    if (dialogResult != DialogResult.Yes)
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Yes kills the found processes, and any failure while killing is replaced by a generic
        /// exception carrying a resource message. No throws at once, and the caller shows the error
        /// page either way.
        /// </summary>
        private void CheckRunningInstances()
        {
            var processes = AMUtils.GetAutomationMachineProcesses();
            if (processes.Any())
            {
                switch (RadMessageBox.Show(this, Resources.RunningInstancesFoundMessage, Text, MessageBoxButtons.YesNo, RadMessageIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    case DialogResult.Yes:
                        try
                        {
                            Windows.KillProcesses(processes);
                        }
                        catch (Exception)
                        {
                            throw new Exception(Resources.RunningInstancesFailedToClose);
                        }
                        break;
                    case DialogResult.No:
                        throw new Exception(Resources.RunningInstancesCannotContinueMessage);
                }
            }
        }

        /// <summary>
        /// Lists each open client computer and user, one per line. Retry calls this method again to
        /// re-query, repeating until no sessions remain or the user cancels.
        /// </summary>
        private void CheckRunningSmbInstances()
        {
            var smbInstances = SmbUtilities.GetAmSmbOpenedInstances();
            if (smbInstances.Any())
            {
                var smbUsersInfo = smbInstances.Aggregate(string.Empty, (current, instance) => current + string.Format(
                    Resources.RunningSmbInstancesFoundMessage_ClientRecord,
                    instance.ClientComputerName, instance.ClientUserName) + System.Environment.NewLine);

                string message = string.Format(Resources.RunningSmbInstancesFoundMessage, smbUsersInfo);

                var result = RadMessageBox.Show(this, message, Text, MessageBoxButtons.RetryCancel,
                    RadMessageIcon.Question, MessageBoxDefaultButton.Button1);

                switch (result)
                {
                    case DialogResult.Cancel:
                        {
                            throw new Exception(Resources.RunningInstancesCannotContinueMessage);
                        }
                    case DialogResult.Retry:
                        {
                            CheckRunningSmbInstances();
                            break;
                        }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            GridViewCheckBoxColumn gridViewCheckBoxColumn1 = new GridViewCheckBoxColumn();
            GridViewTextBoxColumn gridViewTextBoxColumn1 = new GridViewTextBoxColumn();
            GridViewTextBoxColumn gridViewTextBoxColumn2 = new GridViewTextBoxColumn();
            GridViewTextBoxColumn gridViewTextBoxColumn3 = new GridViewTextBoxColumn();
            GridViewTextBoxColumn gridViewTextBoxColumn4 = new GridViewTextBoxColumn();
            GridViewTextBoxColumn gridViewTextBoxColumn5 = new GridViewTextBoxColumn();
            TableViewDefinition tableViewDefinition1 = new TableViewDefinition();
            TableViewDefinition tableViewDefinition2 = new TableViewDefinition();
            this.updateWizard = new RadWizard();
            this.wizardCompletionPage1 = new WizardCompletionPage();
            this.panel3 = new Panel();
            this.labelError = new Label();
            this.enableBackupsCheckBox = new RadCheckBox();
            this.panel1 = new Panel();
            this.labelWelcome = new RadLabel();
            this.panel2 = new Panel();
            this.panelEnvironments = new RadPanel();
            this.panelWarning = new Panel();
            this.labelWarning = new Label();
            this.gridViewEnvironments = new RadGridView();
            this.labelPatchVersion = new RadLabel();
            this.labelLoading = new RadLabel();
            this.panel4 = new Panel();
            this.labelAdditionalProgess = new RadLabel();
            this.labelMainProgress = new RadLabel();
            this.radProgressBar1 = new RadProgressBar();
            this.panel5 = new Panel();
            this.gridViewRemovedVariables = new RadGridView();
            this.labelRemovedVariables = new RadLabel();
            this.panel6 = new Panel();
            this.labelSucceeded = new RadLabel();
            this.wizardWelcomePage1 = new WizardWelcomePage();
            this.wizardPage1 = new WizardPage();
            this.wizardPage2 = new WizardPage();
            this.wizardPage3 = new WizardPage();
            this.wizardCompletionPage2 = new WizardCompletionPage();
            ((ISupportInitialize)(this.updateWizard)).BeginInit();
            this.updateWizard.SuspendLayout();
            this.panel3.SuspendLayout();
            ((ISupportInitialize)(this.enableBackupsCheckBox)).BeginInit();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.labelWelcome)).BeginInit();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)(this.panelEnvironments)).BeginInit();
            this.panelEnvironments.SuspendLayout();
            this.panelWarning.SuspendLayout();
            ((ISupportInitialize)(this.gridViewEnvironments)).BeginInit();
            ((ISupportInitialize)(this.gridViewEnvironments.MasterTemplate)).BeginInit();
            ((ISupportInitialize)(this.labelPatchVersion)).BeginInit();
            ((ISupportInitialize)(this.labelLoading)).BeginInit();
            this.panel4.SuspendLayout();
            ((ISupportInitialize)(this.labelAdditionalProgess)).BeginInit();
            ((ISupportInitialize)(this.labelMainProgress)).BeginInit();
            ((ISupportInitialize)(this.radProgressBar1)).BeginInit();
            this.panel5.SuspendLayout();
            ((ISupportInitialize)(this.gridViewRemovedVariables)).BeginInit();
            ((ISupportInitialize)(this.gridViewRemovedVariables.MasterTemplate)).BeginInit();
            ((ISupportInitialize)(this.labelRemovedVariables)).BeginInit();
            this.panel6.SuspendLayout();
            ((ISupportInitialize)(this.labelSucceeded)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // updateWizard
            // 
            this.updateWizard.CompletionPage = this.wizardCompletionPage1;
            this.updateWizard.Controls.Add(this.enableBackupsCheckBox);
            this.updateWizard.Controls.Add(this.panel1);
            this.updateWizard.Controls.Add(this.panel2);
            this.updateWizard.Controls.Add(this.panel3);
            this.updateWizard.Controls.Add(this.panel4);
            this.updateWizard.Controls.Add(this.panel5);
            this.updateWizard.Controls.Add(this.panel6);
            this.updateWizard.Dock = DockStyle.Fill;
            this.updateWizard.Location = new Point(0, 0);
            this.updateWizard.Name = "updateWizard";
            this.updateWizard.PageHeaderIcon = ((Image)(resources.GetObject("updateWizard.PageHeaderIcon")));
            this.updateWizard.Pages.Add(this.wizardWelcomePage1);
            this.updateWizard.Pages.Add(this.wizardPage1);
            this.updateWizard.Pages.Add(this.wizardPage2);
            this.updateWizard.Pages.Add(this.wizardPage3);
            this.updateWizard.Pages.Add(this.wizardCompletionPage2);
            this.updateWizard.Pages.Add(this.wizardCompletionPage1);
            this.updateWizard.Size = new Size(592, 370);
            this.updateWizard.TabIndex = 0;
            this.updateWizard.Text = "updateWizard";
            this.updateWizard.WelcomePage = this.wizardWelcomePage1;
            this.updateWizard.Finish += new EventHandler(this.updateWizard_Finish);
            this.updateWizard.Cancel += new EventHandler(this.updateWizard_Cancel);
            this.updateWizard.Help += new EventHandler(this.updateWizard_Help);
            // 
            // wizardCompletionPage1
            // 
            this.wizardCompletionPage1.ContentArea = this.panel3;
            this.wizardCompletionPage1.Header = "Page header";
            this.wizardCompletionPage1.Name = "wizardCompletionPage1";
            this.wizardCompletionPage1.Title = "Page title";
            // 
            // panel3
            // 
            this.panel3.BackColor = Color.White;
            this.panel3.Controls.Add(this.labelError);
            this.panel3.Location = new Point(150, 56);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new Padding(10);
            this.panel3.Size = new Size(442, 266);
            this.panel3.TabIndex = 2;
            // 
            // labelError
            // 
            this.labelError.Dock = DockStyle.Fill;
            this.labelError.Location = new Point(10, 10);
            this.labelError.Name = "labelError";
            this.labelError.Size = new Size(422, 246);
            this.labelError.TabIndex = 0;
            this.labelError.Text = "labelError";
            // 
            // enableBackupsCheckBox
            // 
            this.enableBackupsCheckBox.CheckState = CheckState.Checked;
            this.enableBackupsCheckBox.Location = new Point(106, 341);
            this.enableBackupsCheckBox.Name = "enableBackupsCheckBox";
            this.enableBackupsCheckBox.Size = new Size(98, 18);
            this.enableBackupsCheckBox.TabIndex = 0;
            this.enableBackupsCheckBox.Text = "Enable backups";
            this.enableBackupsCheckBox.ToggleState = ToggleState.On;
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.labelWelcome);
            this.panel1.Location = new Point(150, 56);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(10);
            this.panel1.Size = new Size(442, 266);
            this.panel1.TabIndex = 0;
            // 
            // labelWelcome
            // 
            this.labelWelcome.AutoSize = false;
            this.labelWelcome.Dock = DockStyle.Fill;
            this.labelWelcome.Location = new Point(10, 10);
            this.labelWelcome.Name = "labelWelcome";
            this.labelWelcome.Size = new Size(422, 246);
            this.labelWelcome.TabIndex = 0;
            this.labelWelcome.Text = "Welcome";
            // 
            // panel2
            // 
            this.panel2.BackColor = Color.White;
            this.panel2.Controls.Add(this.panelEnvironments);
            this.panel2.Controls.Add(this.labelLoading);
            this.panel2.Location = new Point(0, 81);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(592, 241);
            this.panel2.TabIndex = 1;
            // 
            // panelEnvironments
            // 
            this.panelEnvironments.Controls.Add(this.panelWarning);
            this.panelEnvironments.Controls.Add(this.gridViewEnvironments);
            this.panelEnvironments.Controls.Add(this.labelPatchVersion);
            this.panelEnvironments.Dock = DockStyle.Fill;
            this.panelEnvironments.Location = new Point(0, 0);
            this.panelEnvironments.Name = "panelEnvironments";
            this.panelEnvironments.Size = new Size(592, 241);
            this.panelEnvironments.TabIndex = 2;
            ((Telerik.WinControls.Primitives.BorderPrimitive)(this.panelEnvironments.GetChildAt(0).GetChildAt(1))).Visibility = ElementVisibility.Collapsed;
            // 
            // panelWarning
            // 
            this.panelWarning.AutoSize = true;
            this.panelWarning.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelWarning.Controls.Add(this.labelWarning);
            this.panelWarning.Dock = DockStyle.Bottom;
            this.panelWarning.Location = new Point(0, 222);
            this.panelWarning.Margin = new Padding(0);
            this.panelWarning.Name = "panelWarning";
            this.panelWarning.Size = new Size(592, 19);
            this.panelWarning.TabIndex = 3;
            // 
            // labelWarning
            // 
            this.labelWarning.AutoSize = true;
            this.labelWarning.Dock = DockStyle.Bottom;
            this.labelWarning.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold);
            this.labelWarning.ForeColor = Color.Red;
            this.labelWarning.Location = new Point(0, 0);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Padding = new Padding(3);
            this.labelWarning.Size = new Size(58, 19);
            this.labelWarning.TabIndex = 4;
            this.labelWarning.Text = "Warning";
            // 
            // gridViewEnvironments
            // 
            this.gridViewEnvironments.Location = new Point(0, 18);
            this.gridViewEnvironments.MasterTemplate.AllowAddNewRow = false;
            this.gridViewEnvironments.MasterTemplate.AllowCellContextMenu = false;
            this.gridViewEnvironments.MasterTemplate.AllowColumnHeaderContextMenu = false;
            this.gridViewEnvironments.MasterTemplate.AllowDeleteRow = false;
            this.gridViewEnvironments.MasterTemplate.AutoGenerateColumns = false;
            this.gridViewEnvironments.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            gridViewCheckBoxColumn1.AllowResize = false;
            gridViewCheckBoxColumn1.ShouldCheckDataRows = false;
            gridViewCheckBoxColumn1.EnableHeaderCheckBox = true;
            gridViewCheckBoxColumn1.FieldName = "IsChecked";
            gridViewCheckBoxColumn1.HeaderText = "";
            gridViewCheckBoxColumn1.Name = "IsChecked";
            gridViewCheckBoxColumn1.TextAlignment = ContentAlignment.MiddleCenter;
            gridViewCheckBoxColumn1.Width = 30;
            gridViewTextBoxColumn1.FieldName = "Item";
            gridViewTextBoxColumn1.HeaderText = "Item";
            gridViewTextBoxColumn1.Name = "Item";
            gridViewTextBoxColumn1.Width = 97;
            gridViewTextBoxColumn2.DataType = typeof(Version);
            gridViewTextBoxColumn2.FieldName = "Version";
            gridViewTextBoxColumn2.HeaderText = "Version";
            gridViewTextBoxColumn2.Name = "Version";
            gridViewTextBoxColumn2.Width = 97;
            gridViewTextBoxColumn3.DataType = typeof(UpdateItemType);
            gridViewTextBoxColumn3.FieldName = "Type";
            gridViewTextBoxColumn3.HeaderText = "Type";
            gridViewTextBoxColumn3.Name = "Type";
            gridViewTextBoxColumn3.Width = 97;
            gridViewTextBoxColumn4.DataType = typeof(Dtap);
            gridViewTextBoxColumn4.FieldName = "Tenant";
            gridViewTextBoxColumn4.HeaderText = "Tenant";
            gridViewTextBoxColumn4.Name = "Tenant";
            gridViewTextBoxColumn4.Width = 97;
            gridViewTextBoxColumn5.DataType = typeof(Guid);
            gridViewTextBoxColumn5.FieldName = "Id";
            gridViewTextBoxColumn5.HeaderText = "Id";
            gridViewTextBoxColumn5.Name = "Id";
            gridViewTextBoxColumn5.Width = 92;
            this.gridViewEnvironments.MasterTemplate.Columns.AddRange(new GridViewDataColumn[] {
            gridViewCheckBoxColumn1,
            gridViewTextBoxColumn1,
            gridViewTextBoxColumn2,
            gridViewTextBoxColumn3,
            gridViewTextBoxColumn4,
            gridViewTextBoxColumn5});
            this.gridViewEnvironments.MasterTemplate.EnableGrouping = false;
            this.gridViewEnvironments.MasterTemplate.ShowFilteringRow = false;
            this.gridViewEnvironments.MasterTemplate.ViewDefinition = tableViewDefinition1;
            this.gridViewEnvironments.Name = "gridViewEnvironments";
            this.gridViewEnvironments.ShowGroupPanel = false;
            this.gridViewEnvironments.Size = new Size(592, 196);
            this.gridViewEnvironments.TabIndex = 2;
            this.gridViewEnvironments.Text = "radGridView1";
            this.gridViewEnvironments.CellFormatting += new CellFormattingEventHandler(this.gridViewEnvironments_CellFormatting);
            this.gridViewEnvironments.ViewCellFormatting += new CellFormattingEventHandler(this.gridViewEnvironments_ViewCellFormatting);
            this.gridViewEnvironments.ValueChanged += new EventHandler(this.gridViewEnvironments_ValueChanged);
            this.gridViewEnvironments.ValueChanging += new ValueChangingEventHandler(this.gridViewEnvironments_ValueChanging);
            this.gridViewEnvironments.HeaderCellToggleStateChanged += new HeaderCellToggleStateChangedEventHandler(this.gridViewEnvironments_HeaderCellToggleStateChanged);
            // 
            // labelPatchVersion
            // 
            this.labelPatchVersion.Dock = DockStyle.Top;
            this.labelPatchVersion.Location = new Point(0, 0);
            this.labelPatchVersion.Name = "labelPatchVersion";
            this.labelPatchVersion.Size = new Size(592, 18);
            this.labelPatchVersion.TabIndex = 0;
            this.labelPatchVersion.Text = "Patch version: ";
            // 
            // labelLoading
            // 
            this.labelLoading.AutoSize = false;
            this.labelLoading.Dock = DockStyle.Fill;
            this.labelLoading.Location = new Point(0, 0);
            this.labelLoading.Name = "labelLoading";
            this.labelLoading.Padding = new Padding(5);
            this.labelLoading.Size = new Size(592, 241);
            this.labelLoading.TabIndex = 1;
            this.labelLoading.Text = "Loading...";
            // 
            // panel4
            // 
            this.panel4.BackColor = Color.White;
            this.panel4.Controls.Add(this.labelAdditionalProgess);
            this.panel4.Controls.Add(this.labelMainProgress);
            this.panel4.Controls.Add(this.radProgressBar1);
            this.panel4.Location = new Point(0, 81);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new Padding(10);
            this.panel4.Size = new Size(592, 241);
            this.panel4.TabIndex = 3;
            // 
            // labelAdditionalProgess
            // 
            this.labelAdditionalProgess.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelAdditionalProgess.AutoSize = false;
            this.labelAdditionalProgess.Location = new Point(13, 67);
            this.labelAdditionalProgess.Name = "labelAdditionalProgess";
            this.labelAdditionalProgess.Size = new Size(566, 72);
            this.labelAdditionalProgess.TabIndex = 3;
            this.labelAdditionalProgess.Text = "labelAdditionalProgress";
            // 
            // labelMainProgress
            // 
            this.labelMainProgress.Location = new Point(13, 13);
            this.labelMainProgress.Name = "labelMainProgress";
            this.labelMainProgress.Size = new Size(98, 18);
            this.labelMainProgress.TabIndex = 2;
            this.labelMainProgress.Text = "labelMainProgress";
            // 
            // radProgressBar1
            // 
            this.radProgressBar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.radProgressBar1.Location = new Point(13, 37);
            this.radProgressBar1.Name = "radProgressBar1";
            this.radProgressBar1.Size = new Size(566, 24);
            this.radProgressBar1.TabIndex = 1;
            // 
            // panel5
            // 
            this.panel5.BackColor = Color.White;
            this.panel5.Controls.Add(this.gridViewRemovedVariables);
            this.panel5.Controls.Add(this.labelRemovedVariables);
            this.panel5.Location = new Point(0, 81);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(592, 241);
            this.panel5.TabIndex = 4;
            // 
            // gridViewRemovedVariables
            // 
            this.gridViewRemovedVariables.Dock = DockStyle.Fill;
            this.gridViewRemovedVariables.Location = new Point(0, 38);
            this.gridViewRemovedVariables.MasterTemplate.AllowCellContextMenu = false;
            this.gridViewRemovedVariables.MasterTemplate.AllowColumnHeaderContextMenu = false;
            this.gridViewRemovedVariables.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            this.gridViewRemovedVariables.MasterTemplate.ShowRowHeaderColumn = false;
            this.gridViewRemovedVariables.MasterTemplate.ViewDefinition = tableViewDefinition2;
            this.gridViewRemovedVariables.Name = "gridViewRemovedVariables";
            this.gridViewRemovedVariables.ReadOnly = true;
            this.gridViewRemovedVariables.ShowGroupPanel = false;
            this.gridViewRemovedVariables.Size = new Size(592, 203);
            this.gridViewRemovedVariables.TabIndex = 0;
            this.gridViewRemovedVariables.Text = "radGridView1";
            // 
            // labelRemovedVariables
            // 
            this.labelRemovedVariables.Dock = DockStyle.Top;
            this.labelRemovedVariables.Location = new Point(0, 0);
            this.labelRemovedVariables.Name = "labelRemovedVariables";
            this.labelRemovedVariables.Padding = new Padding(10);
            this.labelRemovedVariables.Size = new Size(592, 38);
            this.labelRemovedVariables.TabIndex = 1;
            this.labelRemovedVariables.Text = "radLabel1";
            // 
            // panel6
            // 
            this.panel6.BackColor = Color.White;
            this.panel6.Controls.Add(this.labelSucceeded);
            this.panel6.Location = new Point(150, 56);
            this.panel6.Name = "panel6";
            this.panel6.Padding = new Padding(10);
            this.panel6.Size = new Size(442, 266);
            this.panel6.TabIndex = 5;
            // 
            // labelSucceeded
            // 
            this.labelSucceeded.AutoSize = false;
            this.labelSucceeded.Dock = DockStyle.Fill;
            this.labelSucceeded.Location = new Point(10, 10);
            this.labelSucceeded.Name = "labelSucceeded";
            this.labelSucceeded.Size = new Size(422, 246);
            this.labelSucceeded.TabIndex = 0;
            this.labelSucceeded.Text = "radLabel1";
            // 
            // wizardWelcomePage1
            // 
            this.wizardWelcomePage1.ContentArea = this.panel1;
            this.wizardWelcomePage1.CustomizePageHeader = false;
            this.wizardWelcomePage1.Header = "";
            this.wizardWelcomePage1.HeaderVisibility = ElementVisibility.Hidden;
            this.wizardWelcomePage1.Name = "wizardWelcomePage1";
            this.wizardWelcomePage1.Title = "Welcome";
            this.wizardWelcomePage1.TitleVisibility = ElementVisibility.Visible;
            // 
            // wizardPage1
            // 
            this.wizardPage1.ContentArea = this.panel2;
            this.wizardPage1.Header = "Please select which environments you would like to update.";
            this.wizardPage1.Name = "wizardPage1";
            this.wizardPage1.Title = "Select environments to update";
            // 
            // wizardPage2
            // 
            this.wizardPage2.ContentArea = this.panel4;
            this.wizardPage2.Header = "Page header";
            this.wizardPage2.Name = "wizardPage2";
            this.wizardPage2.Title = "Updating";
            // 
            // wizardPage3
            // 
            this.wizardPage3.ContentArea = this.panel5;
            this.wizardPage3.Header = "Page header";
            this.wizardPage3.Name = "wizardPage3";
            this.wizardPage3.Title = "Page title";
            // 
            // wizardCompletionPage2
            // 
            this.wizardCompletionPage2.ContentArea = this.panel6;
            this.wizardCompletionPage2.Header = "Page header";
            this.wizardCompletionPage2.Name = "wizardCompletionPage2";
            this.wizardCompletionPage2.Title = "Page title";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(592, 370);
            this.Controls.Add(this.updateWizard);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(560, 370);
            this.Name = "MainForm";
            this.RootElement.ApplyShapeToControl = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Contoso AM 2016 Update";
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);
            ((ISupportInitialize)(this.updateWizard)).EndInit();
            this.updateWizard.ResumeLayout(false);
            this.updateWizard.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((ISupportInitialize)(this.enableBackupsCheckBox)).EndInit();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.labelWelcome)).EndInit();
            this.panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.panelEnvironments)).EndInit();
            this.panelEnvironments.ResumeLayout(false);
            this.panelEnvironments.PerformLayout();
            this.panelWarning.ResumeLayout(false);
            this.panelWarning.PerformLayout();
            ((ISupportInitialize)(this.gridViewEnvironments.MasterTemplate)).EndInit();
            ((ISupportInitialize)(this.gridViewEnvironments)).EndInit();
            ((ISupportInitialize)(this.labelPatchVersion)).EndInit();
            ((ISupportInitialize)(this.labelLoading)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            ((ISupportInitialize)(this.labelAdditionalProgess)).EndInit();
            ((ISupportInitialize)(this.labelMainProgress)).EndInit();
            ((ISupportInitialize)(this.radProgressBar1)).EndInit();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            ((ISupportInitialize)(this.gridViewRemovedVariables.MasterTemplate)).EndInit();
            ((ISupportInitialize)(this.gridViewRemovedVariables)).EndInit();
            ((ISupportInitialize)(this.labelRemovedVariables)).EndInit();
            this.panel6.ResumeLayout(false);
            ((ISupportInitialize)(this.labelSucceeded)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        private IContainer components;
        private RadWizard updateWizard;
        private WizardCompletionPage wizardCompletionPage1;
        private Panel panel3;
        private Panel panel1;
        private Panel panel2;
        private WizardWelcomePage wizardWelcomePage1;
        private WizardPage wizardPage1;
        private RadLabel labelWelcome;
        private RadLabel labelLoading;
        private Label labelError;
        private Panel panel4;
        private WizardPage wizardPage2;
        private RadPanel panelEnvironments;
        private RadGridView gridViewEnvironments;
        private GridViewCheckBoxColumn gridViewSelectAllColumn;
        private GridViewTextBoxColumn gridViewItemColumn;
        private GridViewTextBoxColumn gridViewVersionColumn;
        private GridViewTextBoxColumn gridViewTypeColumn;
        private GridViewTextBoxColumn gridViewTenantColumn;
        private GridViewTextBoxColumn gridViewIdColumn;
        private RadLabel labelPatchVersion;
        private RadProgressBar radProgressBar1;
        private RadLabel labelMainProgress;
        private RadLabel labelAdditionalProgess;
        private Panel panel5;
        private RadGridView gridViewRemovedVariables;
        private RadLabel labelRemovedVariables;
        private WizardPage wizardPage3;
        private Panel panel6;
        private WizardCompletionPage wizardCompletionPage2;
        private RadLabel labelSucceeded;
        private Panel panelWarning;
        private Label labelWarning;
        private RadCheckBox enableBackupsCheckBox;

        /// <summary>
        /// One bound row of the selection grid. IsChecked is the selection, and Tenant stays null
        /// for the Environment Manager and Web Portal rows.
        /// </summary>
        private class PatchDataGridRow
        {
            public bool IsChecked { get; set; }
            public string Item { get; set; }
            public Version Version { get; set; }
            public UpdateItemType Type { get; set; }
            public Dtap Tenant { get; set; }
            public Guid Id { get; set; }
        }

        /// <summary>
        /// Per-tenant scratch state, rebuilt from the grid on each checkbox change to decide and
        /// word the ordering warning.
        /// </summary>
        private class DtapBeingUpdated
        {
            public Dtap Dtap { get; set; }
            public bool IsDevelopmentUpdated { get; set; }
            public bool IsTestingUpdated { get; set; }
            public bool IsAcceptanceUpdated { get; set; }
            public bool IsAcceptanceChecked { get; set; }
            public bool IsProductionChecked { get; set; }
            public bool IsTestingChecked { get; set; }
            public bool Warning { get; set; }
            public string WarningText { get; set; }
        }
    }
}
