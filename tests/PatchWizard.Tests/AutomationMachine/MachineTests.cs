/*
 * Checks the AutomationMachine.Data helpers that read machine state: the environment version under
 * the central share path, the server-side database path, the service addresses built from a
 * registry base address, the computer name length check and process killing. The central-share
 * tests set registry values through AmRegistryValue, which restores them on disposal. They belong
 * to MachineStateCollection, so they never run at the same time as other tests that change the
 * registry. The Windows tests use the real machine name and start real child processes.
 */
using System;
using System.Diagnostics;
using AutomationMachine.Data;
using AutomationMachine.Data.Exceptions;
using Xunit;

namespace PatchWizard.Tests.AutomationMachine
{
    [Collection(MachineStateCollection.Name)]
    public class CentralShareSettingsTests
    {
        /// <summary>
        /// A Version element that cannot be parsed and one that is absent must both give 0.0, not
        /// an exception.
        /// </summary>
        [Theory]
        [InlineData("<E><Version>1.2.3</Version></E>", "1.2.3")]
        [InlineData("<E><Version>bad</Version></E>", "0.0")]
        [InlineData("<E />", "0.0")]
        public void GetEnvironmentVersion_ReadsVersionUnderCentralPath(string xml, string expected)
        {
            // AMCentralPath points at the temporary folder, so Environment.xml is written at
            // {central}/{id}/config/Environment.xml, the layout the reader looks in.
            using (var t = new TempDir())
            using (new AmRegistryValue("AMCentralPath", t.Path))
            {
                var id = Guid.NewGuid();
                t.File($"{id}/config/Environment.xml", xml);
                Assert.Equal(new Version(expected), EnvironmentUtilities.GetEnvironmentVersion(id));
            }
        }

        [Fact]
        public void GetServersidePathToDb_IsUnderCentralPath()
        {
            // The expected path joins with backslashes even under a forward-slash root, so the
            // result is the central path as given followed by \db\ and the file name.
            using (new AmRegistryValue("AMCentralPath", "/central"))
                Assert.Equal(@"/central\db\x.db", DataFilePath.GetServersidePathToDb("x.db"));
        }

        [Fact]
        public void ServiceUrl_BuildsAddressesFromServiceBaseAddress()
        {
            var id = Guid.NewGuid();
            // Every address but one is built from ServiceBaseAddress plus AMServices, and the
            // base's trailing slash gives exactly one separator. The data portal URL is the
            // exception: it sits directly under the base, beside AMServices, and ends with a
            // slash.
            using (new AmRegistryValue("ServiceBaseAddress", "http://host:81/am/"))
            {
                const string root = "http://host:81/am/AMServices";
                Assert.Equal(root, ServiceUrl.GetUmbrellaServiceAddress());
                Assert.Equal(root + "/AMUsageReportingService.svc/AMUserCountReportingService", ServiceUrl.GetCountReportingServiceAddress());
                Assert.Equal(root + "/AMUsageReportingService.svc/AMUsageReportingService", ServiceUrl.GetUsageReportingService());
                Assert.Equal(root + "/AMFileService.svc", ServiceUrl.GetFileServiceUrl());
                Assert.Equal(root + "/AMLicensingService.svc", ServiceUrl.GetLicensingServiceUrl());
                Assert.Equal($"{root}/AMSyncService/{id}", ServiceUrl.GetFullSyncServiceAddress(id));
                Assert.Equal("http://host:81/am/DataPortalService/", ServiceUrl.GetDataPortalUrl());
            }
        }

        [Fact]
        public void ServiceUrl_ThrowsWhenServiceBaseAddressUnset()
        {
            // With the value deleted, building an address must throw UriFormatException.
            using (new AmRegistryValue("ServiceBaseAddress", null))
                Assert.Throws<UriFormatException>(() => ServiceUrl.GetUmbrellaServiceAddress());
        }
    }

    public class WindowsTests
    {
        /// <summary>
        /// 15 is the length limit checked. Longer names must throw ComputerNameInvalidException and
        /// any other name must pass, so the test covers whichever branch the host machine falls
        /// into.
        /// </summary>
        [Fact]
        public void CheckCurrentComputerNameValidity_ThrowsOnlyForNamesOver15()
        {
            if (Environment.MachineName.Length > 15)
                Assert.Throws<ComputerNameInvalidException>(() => Windows.CheckCurrentComputerNameValidity());
            else
                Windows.CheckCurrentComputerNameValidity();
        }

        [Fact]
        public void KillProcesses_KillsLiveAndSkipsExited()
        {
            // The true command exits at once, so after WaitForExit this process has already ended
            // and KillProcesses must pass over it without throwing. sleep 30 stays alive long
            // enough for its kill to show within the five-second wait.
            var exited = Process.Start(new ProcessStartInfo("true") { UseShellExecute = false });
            exited.WaitForExit();
            var live = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false });
            try
            {
                Windows.KillProcesses(new[] { exited, live });
                Assert.True(live.WaitForExit(5000));
            }
            finally
            {
                // Kills the sleeper if the assertion failed, so no child process outlives the
                // test.
                if (!live.HasExited) live.Kill();
            }
        }
    }
}
