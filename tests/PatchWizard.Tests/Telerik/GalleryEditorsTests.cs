/*
 * Tests two UITypeEditors that set which gallery items a group filter or group item holds. Make
 * builds either editor together with an instance that starts out holding c. Each test passes Host
 * as both the context and the service provider, then checks the returned value, the collection
 * afterwards and Host.Log. Host plays the designer: it records change notifications and dialogs,
 * and its ShowDialog hands the dialog's CheckedListBox to the test's Answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace PatchWizard.Tests.TelerikEditors
{
    /// <summary>
    /// Tests in the same xunit collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection(MachineStateCollection.Name)]
    public class GalleryEditorsTests
    {
        /// <summary>
        /// xunit makes a new class instance for each test, so every test starts with a fresh
        /// gallery holding a, b and c in that order.
        /// </summary>
        private readonly RadGalleryElement gallery = new RadGalleryElement();
        private readonly RadItem a = new RadItem(), b = new RadItem(), c = new RadItem();

        public GalleryEditorsTests()
        {
            gallery.Items.Add(a);
            gallery.Items.Add(b);
            gallery.Items.Add(c);
        }

        // The filter editor edits a group filter, the group editor a group item; each holds c at first.
        private (UITypeEditor editor, RadItem instance, RadItemOwnerCollection items) Make(bool filter, RadGalleryElement owner)
        {
            if (filter)
            {
                RadGalleryGroupFilter instance = new RadGalleryGroupFilter { Owner = owner };
                instance.Items.Add(c);
                return (new FilteredGalleryGroupsEditor(), instance, instance.Items);
            }
            RadGalleryGroupItem group = new RadGalleryGroupItem { Owner = owner };
            group.Items.Add(c);
            return (new GroupedGalleryItemsEditor(), group, group.Items);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Ok_MakesTheCollectionHoldTheCheckedItemsInGalleryOrder(bool filter)
        {
            var (editor, instance, items) = Make(filter, gallery);
            Host host = new Host { Instance = instance };
            host.Answer = list =>
            {
                // The list shows every gallery item in gallery order, with only c, at index 2,
                // checked.
                Assert.Equal(gallery.Items, list.Items.Cast<RadItem>());
                Assert.Equal(new[] { 2 }, list.CheckedIndices.Cast<int>());
                // Checking a as well gives a and c; the collection follows gallery order, not the
                // order of checking.
                list.SetItemChecked(0, true);
                return DialogResult.OK;
            };

            Assert.Same(items, editor.EditValue(host, host, items));

            Assert.Equal(new[] { a, c }, items);
            // Changing is raised before the dialog and Changed after it.
            Assert.Equal(new[] { "Changing Items", "ShowDialog", "Changed Items" }, host.Log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Cancel_LeavesTheCollectionAndRaisesNoChanged(bool filter)
        {
            var (editor, instance, items) = Make(filter, gallery);
            Host host = new Host { Instance = instance };
            host.Answer = list =>
            {
                list.SetItemChecked(0, true);
                return DialogResult.Cancel;
            };

            Assert.Same(items, editor.EditValue(host, host, items));

            Assert.Equal(new[] { c }, items);
            // Changing is still logged because it comes before the dialog, but no Changed follows
            // a Cancel.
            Assert.Equal(new[] { "Changing Items", "ShowDialog" }, host.Log);
        }

        [Theory]
        [InlineData(true, "provider")]
        [InlineData(false, "provider")]
        [InlineData(true, "editor service")]
        [InlineData(false, "editor service")]
        [InlineData(true, "collection")]
        [InlineData(false, "collection")]
        [InlineData(true, "instance")]
        [InlineData(false, "instance")]
        [InlineData(true, "owner")]
        [InlineData(false, "owner")]
        public void WithoutWhatItNeeds_TheValueComesBackUntouched(bool filter, string missing)
        {
            // Each case takes away one thing: the owner, a matching instance, an owner collection
            // as the value, the provider or the editor service.
            var (editor, instance, items) = Make(filter, missing == "owner" ? null : gallery);
            Host host = new Host { Instance = missing == "instance" ? new RadItem() : instance, NoEditorService = missing == "editor service" };
            // A plain List is not a RadItemOwnerCollection, so the editor must hand it back as it
            // is.
            object value = missing == "collection" ? new List<RadItem> { a } : (object)items;

            Assert.Same(value, editor.EditValue(host, missing == "provider" ? null : host, value));

            // An empty log shows the editor neither announced a change nor opened its dialog.
            Assert.Empty(host.Log);
            Assert.Equal(new[] { c }, items);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnUnownedInstance_TakesTheSelectedGalleryAsOwner(bool filter)
        {
            var (editor, instance, items) = Make(filter, null);
            // Answering Cancel leaves the items alone, so only the owner assignment is checked.
            Host host = new Host { Instance = instance, PrimarySelection = gallery, Answer = list => DialogResult.Cancel };

            editor.EditValue(host, host, items);

            Assert.Same(gallery, filter ? ((RadGalleryGroupFilter)instance).Owner : ((RadGalleryGroupItem)instance).Owner);
            Assert.Contains("ShowDialog", host.Log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ASelectionThatIsNoGallery_IsIgnored(bool filter)
        {
            var (editor, instance, items) = Make(filter, null);
            // No Answer is set, so an unexpected ShowDialog would throw.
            Host host = new Host { Instance = instance, PrimarySelection = new RadItem() };

            Assert.Same(items, editor.EditValue(host, host, items));

            Assert.Null(filter ? ((RadGalleryGroupFilter)instance).Owner : ((RadGalleryGroupItem)instance).Owner);
            Assert.Empty(host.Log);
        }

        /// <summary>
        /// The designer's part: its ShowDialog hands the dialog's list to <see cref="Answer"/> instead of showing it.
        /// </summary>
        private sealed class Host : ITypeDescriptorContext, IWindowsFormsEditorService, IComponentChangeService, ISelectionService
        {
#pragma warning disable CS0067
            /// <summary>
            /// Required by the interfaces but never raised, hence the suppressed unused-event
            /// warning.
            /// </summary>
            public event ComponentEventHandler ComponentAdded, ComponentAdding, ComponentRemoved, ComponentRemoving;
            public event ComponentChangedEventHandler ComponentChanged;
            public event ComponentChangingEventHandler ComponentChanging;
            public event ComponentRenameEventHandler ComponentRename;
            public event EventHandler SelectionChanged, SelectionChanging;
#pragma warning restore CS0067

            public readonly List<string> Log = new List<string>();
            public Func<CheckedListBox, DialogResult> Answer;
            public bool NoEditorService;

            public object Instance { get; set; }
            public object PrimarySelection { get; set; }
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public int SelectionCount => PrimarySelection == null ? 0 : 1;

            /// <summary>
            /// Returns this for every interface Host implements, except the editor service when
            /// NoEditorService is set; any other type gets null.
            /// </summary>
            public object GetService(Type type) =>
                NoEditorService && type == typeof(IWindowsFormsEditorService) ? null : type.IsInstanceOfType(this) ? this : null;

            public DialogResult ShowDialog(Form dialog)
            {
                Log.Add("ShowDialog");
                // Single needs exactly one CheckedListBox among the dialog's direct controls.
                return Answer(dialog.Controls.OfType<CheckedListBox>().Single());
            }

            /// <summary>
            /// The editors are expected to use only modal dialogs, so any drop-down use fails the
            /// test.
            /// </summary>
            public void DropDownControl(Control control) => throw new NotSupportedException();
            public void CloseDropDown() { }
            /// <summary>
            /// member.Name yields entries such as "Changing Items", which the tests compare
            /// against.
            /// </summary>
            public void OnComponentChanging(object component, MemberDescriptor member) => Log.Add("Changing " + member.Name);
            public void OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue) => Log.Add("Changed " + member.Name);
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
            public bool GetComponentSelected(object component) => component == PrimarySelection;
            /// <summary>
            /// A one-element array, whose element is null when nothing is selected.
            /// </summary>
            public ICollection GetSelectedComponents() => new[] { PrimarySelection };
            public void SetSelectedComponents(ICollection components) { }
            public void SetSelectedComponents(ICollection components, SelectionTypes selectionType) { }
        }
    }
}
