/*
 * Drives the PatchWizard program end to end and sets up the machine state it reads. Run makes a
 * second AppDomain, creates a Wizard in it and calls Execute on an STA thread. Execute hooks
 * Application.Idle and starts the program's Main in that domain. Once the MainForm is shown, it
 * runs the scenario on the UI thread, clears the data manager's temporary directory and disposes
 * the form so Main returns. The scenario uses Get, Press, Answer, Click and Until to read private
 * fields, press buttons, answer message boxes and pump messages. Share writes a temporary share,
 * points the registry value and the WMI_REPOSITORY variable at it, and restores both on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Telerik.WinControls.UI;
using Xunit;

namespace PatchWizard.Tests.PatchWizard
{
    /// <summary>
    /// Runs PatchWizard.exe's Main in a new AppDomain, whose entry assembly it then is as when the
    /// program runs, and drives the form from its UI thread as a user does.
    /// </summary>
    public class Wizard : MarshalByRefObject
    {
        /// <summary>
        /// Set by the idle handler on each pass; it is null or hidden until Main has shown its
        /// MainForm.
        /// </summary>
        public MainForm Form { get; private set; }
        /// <summary>What the test expects, worked out in its own domain.</summary>
        public string[] Expected { get; private set; }
        /// <summary>
        /// Texts of the message boxes that Answer has handled, in the order they appeared.
        /// </summary>
        public List<string> Boxes { get; } = new List<string>();

        /// <summary>Throws what failed. The scenario must capture nothing: it crosses domains.</summary>
        public static void Run(Action<Wizard> scenario, string[] expected = null, params string[] args)
        {
            // The new domain copies the current domain's setup, so it probes the same base
            // directory and configuration.
            var domain = AppDomain.CreateDomain("PatchWizard", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The instance lives in the new domain and the returned proxy forwards each call
                // there, which is why Wizard derives from MarshalByRefObject.
                var wizard = (Wizard)domain.CreateInstanceAndUnwrap(typeof(Wizard).Assembly.FullName, typeof(Wizard).FullName);
                // Keeps this text if the thread is still running when the Join gives up, so a form
                // that never closes becomes a failure.
                var failure = "The form did not close within a minute.";
                var thread = new Thread(() => failure = wizard.Execute(scenario, expected, args));
                // WinForms message loops and modal dialogs need a single-threaded apartment.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join(TimeSpan.FromMinutes(1));
                if (failure != null)
                    throw new Exception(failure);
            }
            finally
            {
                // Runs even when the scenario threw or the thread timed out, so the program's
                // domain never outlives the test.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs in the new domain on the STA thread and returns null on success, or the scenario's
        /// exception as text.
        /// </summary>
        private string Execute(Action<Wizard> scenario, string[] expected, string[] args)
        {
            string failure = null;
            Expected = expected;
            EventHandler idle = null;
            // Idle is raised each time the message queue empties, so this handler polls until Main
            // has created and shown its form.
            idle = (s, e) =>
            {
                Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                if (Form == null || !Form.Visible)
                    return;
                // Unhooked before the scenario runs, so the scenario's own DoEvents pumping cannot
                // re-enter the handler.
                Application.Idle -= idle;
                try
                {
                    scenario(this);
                }
                catch (Exception ex)
                {
                    // Kept as a string, which goes back to the calling domain by value.
                    failure = ex.ToString();
                }
                // The scenario may already have closed the form. Otherwise the temporary directory
                // is deleted while the form still exists, and disposing the main form ends Main's
                // message loop.
                if (!Form.IsDisposed)
                {
                    Get<Data.PatchDataManager>("_dataManager").DeleteTemporaryDirectory();
                    Form.Dispose();
                }
            };
            Application.Idle += idle;
            // Blocks until Main returns, after the idle handler or the scenario has closed the
            // form.
            AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainForm).Assembly.Location, args);
            return failure;
        }

        /// <summary>
        /// Reads a private instance field of the current form by name. A misspelt name makes
        /// GetField return null, and the call then throws.
        /// </summary>
        public T Get<T>(string field) =>
            (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        public string Page => Get<RadWizard>("updateWizard").SelectedPage.Name;

        public RadGridView Grid => Get<RadGridView>("gridViewEnvironments");

        /// <summary>
        /// The argument is the form's field name for the control, not its caption.
        /// </summary>
        public string Text(string label) => Get<Control>(label).Text;

        /// <summary>Pumps the message loop until the condition holds, for at most ten seconds.</summary>
        public void Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The assert's exception ends the scenario, and Execute turns it into the failure
                // text.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "Timed out waiting on the form.");
                // Lets the form handle timers, paints and pending work while the scenario holds
                // the UI thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Presses a wizard button (Back, Next, Finish, Cancel) as a user does.</summary>
        public void Press(string button)
        {
            // Single throws when no button, or more than one, has that text.
            var control = Get<RadWizard>("updateWizard").Controls.OfType<Button>().Single(b => b.Text == button);
            Assert.True(control.Visible && control.Enabled, button + " cannot be pressed.");
            control.PerformClick();
        }

        /// <summary>
        /// Unlike Press, this returns false instead of failing when the button is missing, hidden
        /// or disabled.
        /// </summary>
        public bool CanPress(string button) =>
            Get<RadWizard>("updateWizard").Controls.OfType<Button>().Any(b => b.Text == button && b.Visible && b.Enabled);

        /// <summary>Answers the next message boxes, in turn, with the buttons given; keeps their texts.</summary>
        public void Answer(params DialogResult[] answers)
        {
            var queue = new Queue<DialogResult>(answers);
            // A WinForms timer ticks on the UI thread, so it still fires while a modal box runs
            // its own loop and blocks the scenario.
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // Any visible open form other than the main one is taken as the box to answer.
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible);
                // The Tag marks a box already handled, so ticks that come before it closes do not
                // click it again.
                if (box == null || box.Tag != null)
                    return;
                box.Tag = "answered";
                Boxes.Add(box.Controls.OfType<Label>().Single().Text);
                // Peek comes before Dequeue, so if no button has the wanted result, Single throws
                // and the answer stays queued.
                box.Controls.OfType<Button>().Single(b => b.DialogResult == queue.Peek()).PerformClick();
                queue.Dequeue();
                // Once the last answer is used the timer is disposed, and any later boxes stay
                // open.
                if (queue.Count == 0)
                    timer.Dispose();
            };
            timer.Start();
        }

        /// <summary>A left mouse click sent to the control's window at a point of its client area.</summary>
        public static void Click(Control control, int x, int y)
        {
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // 0x201 and 0x202 are the Windows left-button-down and button-up messages, and wParam
            // 1 marks the left button as held. lParam packs y into the high word and x into the
            // low word, so x 15 and y 40 give 40 << 16 | 15 = 2621455. WndProc is protected, so it
            // is called through reflection.
            wndProc.Invoke(control, new object[] { Message.Create(control.Handle, 0x201, (IntPtr)1, (IntPtr)((y << 16) | x)) });
            wndProc.Invoke(control, new object[] { Message.Create(control.Handle, 0x202, IntPtr.Zero, (IntPtr)((y << 16) | x)) });
        }

        /// <summary>Clicks the check box of the shown row at that index (row 0 is below the header).</summary>
        public void ClickRow(int row)
        {
            // Reads a private constant of RadGridView by name, so the click follows the grid's own
            // sizes.
            int Size(string name) => (int)typeof(RadGridView).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetRawConstantValue();
            // x 15 falls on the check box column. y is the middle of the row: with a header of 30
            // and rows of 20, row 1 gives 30 + 20 + 10 = 60.
            Click(Grid, 15, Size("HeaderHeight") + row * Size("RowHeight") + Size("RowHeight") / 2);
        }

        /// <summary>
        /// Each row's IsChecked cell, in grid order; the cast throws on a null cell.
        /// </summary>
        public bool[] Checked => Grid.Rows.Select(r => (bool)r.Cells["IsChecked"].Value).ToArray();
    }

    /// <summary>
    /// A central share in a temp folder, named in the registry, and a WMI repository; both are
    /// restored on Dispose.
    /// </summary>
    sealed class Share : IDisposable
    {
        /// <summary>
        /// Ids reused as the plugin folder name and as variable ids in the files that Environment
        /// writes.
        /// </summary>
        public const string Plugin = "8c0705eb-2bf2-48a2-a043-429f1f98663b", ServiceAccount = "284cccdb-b428-4a59-a1d2-69d86d0fbf8e", OldVariable = "11111111-2222-3333-4444-555555555555";
        /// <summary>
        /// A new folder name for each instance, so parallel or leftover shares do not collide.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N"));
        private readonly object _oldPath;
        /// <summary>
        /// Checked before CreateSubKey creates the key, so Dispose knows whether to remove the
        /// whole key.
        /// </summary>
        private readonly bool _keyExisted;
        private readonly string _oldWmi = System.Environment.GetEnvironmentVariable("WMI_REPOSITORY");
        /// <summary>
        /// One id per tenant name, so environments of the same tenant share a Dtap id.
        /// </summary>
        private readonly Dictionary<string, Guid> _tenants = new Dictionary<string, Guid>();

        /// <summary>
        /// A null managerVersion leaves out config.xml. registryValue at its default points the
        /// registry at Root; any other value is written as given.
        /// </summary>
        public Share(string managerVersion = "5.1.0.0", string registryValue = "", string wmi = "<Win32_OperatingSystem Version=\"10.0.17763\"/>")
        {
            Directory.CreateDirectory(Root);
            if (managerVersion != null)
                Write("config.xml", $"<Config><Version>{managerVersion}</Version></Config>");
            Write("wmi.xml", $"<Wmi>{wmi}</Wmi>");
            using (var key = Registry.LocalMachine.OpenSubKey(@"Software\Automation Machine"))
                _keyExisted = key != null;
            System.Environment.SetEnvironmentVariable("WMI_REPOSITORY", Path.Combine(Root, "wmi.xml"));
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Automation Machine"))
            {
                // Null when the value is absent, and SetPath then deletes it again on Dispose.
                _oldPath = key.GetValue("AMCentralPath");
                SetPath(key, registryValue == "" ? Root : registryValue);
            }
        }

        /// <summary>
        /// Creates any missing parent folders and returns the full path written.
        /// </summary>
        public string Write(string file, string text)
        {
            var path = Path.Combine(Root, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public string Read(string file) => File.ReadAllText(Path.Combine(Root, file));

        /// <summary>An environment or template, with the Active Directory plugin holding its service account variable and one it no longer lists.</summary>
        public Guid Environment(string name, string type, string version, string tenant = null)
        {
            var id = Guid.NewGuid();
            // The first use of a tenant name allocates its id; later calls reuse it.
            if (tenant != null && !_tenants.ContainsKey(tenant))
                _tenants[tenant] = Guid.NewGuid();
            var dtap = tenant == null ? "" : $"<Dtap><Id>{_tenants[tenant]}</Id><Name>{tenant}</Name></Dtap>";
            Write($"{id}/config/Environment.xml", $"<Environment><Name>{name}</Name><Type>{type}</Type><Version>{version}</Version>{dtap}" +
                "<ServiceAccount><Credentials><UserName>CONTOSO\\svc</UserName><Password>secret</Password></Credentials></ServiceAccount></Environment>");
            Write($"{id}/config/plugins/{Plugin}/Plugin.xml", "<Plugin><Name>Active Directory</Name></Plugin>");
            Write($"{id}/config/plugins/{Plugin}/Variables.xml", $"<Variables><Variable><Id>{ServiceAccount}</Id></Variable><Variable><Id>{OldVariable}</Id></Variable></Variables>");
            Write($"{id}/config/plugins/{Plugin}/GlobalVariables.xml", $"<Variables><Variable><Id>{ServiceAccount}</Id><ParentId>{Plugin}</ParentId><Name>ServiceAccount</Name><Value /></Variable>" +
                $"<Variable><Id>{OldVariable}</Id><ParentId>{Plugin}</ParentId><Name>OldDomain</Name><Value>contoso</Value></Variable></Variables>");
            return id;
        }

        /// <summary>Gives the share a Web Portal at this program's version.</summary>
        public void CurrentWebPortal() =>
            File.Copy(typeof(MainForm).Assembly.Location, Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "Web")).FullName, "AM.Web.exe"));

        /// <summary>
        /// A null value removes the entry; false means no error if it is already absent.
        /// </summary>
        private static void SetPath(RegistryKey key, object value)
        {
            if (value == null)
                key.DeleteValue("AMCentralPath", false);
            else
                key.SetValue("AMCentralPath", value);
            // The form's AppDomain reads the registry from disk.
            key.Flush();
        }

        public void Dispose()
        {
            // The old value is put back before the key itself may be removed.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Automation Machine"))
                SetPath(key, _oldPath);
            // Removed with its subkeys only when this instance created it; false means no error if
            // it is already gone.
            if (!_keyExisted)
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Automation Machine", false);
            System.Environment.SetEnvironmentVariable("WMI_REPOSITORY", _oldWmi);
            // Deletes the share recursively, with everything Write and Environment put there.
            Directory.Delete(Root, true);
        }
    }
}
