/*
 * Drives the two gallery designer editors outside a designer. Main builds a gallery of three
 * items, with a filter holding the first item and a group holding the third. Edit then hands each
 * collection to its editor, printing the item names before and after. Host is passed both as the
 * type-descriptor context and as the service provider. Its GetService returns the host itself for
 * each service interface it implements. Its change-service methods print which item and member
 * change, and its selection service always holds at most one component.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace GalleryEditors
{
    /// <summary>
    /// Runs the two gallery designer editors on a gallery of three items, the way a designer would:
    /// the <see cref="Host"/> gives them its services, and the items are printed before and after.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Windows Forms dialogs, such as the ones the editors show, need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            RadGalleryElement gallery = new RadGalleryElement { Text = "Colours" };
            foreach (string name in new[] { "Red", "Green", "Blue" })
            {
                gallery.Items.Add(new RadItem { Text = name });
            }
            // Owner links the filter to the gallery. Items[0] is Red, so the filter starts as
            // "Red".
            RadGalleryGroupFilter filter = new RadGalleryGroupFilter { Text = "Warm", Owner = gallery };
            filter.Items.Add(gallery.Items[0]);
            gallery.Filters.Add(filter);
            // Items[2] is Blue, so the group starts as "Blue".
            RadGalleryGroupItem group = new RadGalleryGroupItem { Text = "Cool", Owner = gallery };
            group.Items.Add(gallery.Items[2]);
            gallery.Groups.Add(group);

            // The gallery is the selected component the selection service reports while the
            // editors run.
            Host host = new Host { PrimarySelection = gallery };
            Edit(new FilteredGalleryGroupsEditor(), host, filter, filter.Items);
            Edit(new GroupedGalleryItemsEditor(), host, group, group.Items);
        }

        /// <summary>
        /// Sets the context's Instance before EditValue, so the editor sees the item whose
        /// collection it edits. The collection the editor returns is what the second line prints.
        /// </summary>
        private static void Edit(UITypeEditor editor, Host host, RadItem instance, RadItemOwnerCollection items)
        {
            host.Instance = instance;
            Console.WriteLine($"{instance.Text} before: {Names(items)}");
            items = (RadItemOwnerCollection)editor.EditValue(host, host, items);
            Console.WriteLine($"{instance.Text} after:  {Names(items)}");
        }

        /// <summary>
        /// Joins the item texts with ", ", for example "Red, Green".
        /// </summary>
        private static string Names(RadItemOwnerCollection items) => string.Join(", ", items.Select(item => item.Text));
    }

    /// <summary>
    /// The designer host's part: the context of the edited property and the services the editors ask for.
    /// </summary>
    internal sealed class Host : ITypeDescriptorContext, IWindowsFormsEditorService, IComponentChangeService, ISelectionService
    {
#pragma warning disable CS0067 // nothing listens to the host's events here
        public event ComponentEventHandler ComponentAdded, ComponentAdding, ComponentRemoved, ComponentRemoving;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentRenameEventHandler ComponentRename;
        public event EventHandler SelectionChanged, SelectionChanging;
#pragma warning restore CS0067

        /// <summary>
        /// The item being edited; Edit sets it before each editor call.
        /// </summary>
        public object Instance { get; set; }

        public object PrimarySelection { get; set; }

        public IContainer Container => null;

        public PropertyDescriptor PropertyDescriptor => null;

        /// <summary>
        /// Either 0 or 1, because only PrimarySelection is held.
        /// </summary>
        public int SelectionCount => PrimarySelection == null ? 0 : 1;

        /// <summary>
        /// Answers any service type the host implements with the host itself. For example,
        /// typeof(IWindowsFormsEditorService) gives this host, while a type it does not implement,
        /// such as IDesignerHost, gives null.
        /// </summary>
        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

        /// <summary>
        /// Shows the editor's form as a modal dialog with no owner window.
        /// </summary>
        public DialogResult ShowDialog(Form dialog) => dialog.ShowDialog();

        /// <summary>
        /// Only modal-dialog editing is supported; an editor that asks for a drop-down gets
        /// NotSupportedException.
        /// </summary>
        public void DropDownControl(Control control) => throw new NotSupportedException();

        public void CloseDropDown()
        {
        }

        /// <summary>
        /// The cast assumes the changing component is a RadItem; anything else throws
        /// InvalidCastException.
        /// </summary>
        public void OnComponentChanging(object component, MemberDescriptor member) =>
            Console.WriteLine($"  changing {((RadItem)component).Text}.{member.Name}");

        public void OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue) =>
            Console.WriteLine($"  changed {((RadItem)component).Text}.{member.Name}");

        /// <summary>
        /// Always lets the change go ahead.
        /// </summary>
        public bool OnComponentChanging() => true;

        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// Compares by reference, since both operands are typed object.
        /// </summary>
        public bool GetComponentSelected(object component) => component == PrimarySelection;

        /// <summary>
        /// An empty array when nothing is selected, otherwise the one selected component.
        /// </summary>
        public ICollection GetSelectedComponents() => PrimarySelection == null ? new object[0] : new[] { PrimarySelection };

        public void SetSelectedComponents(ICollection components) => SetSelectedComponents(components, SelectionTypes.Auto);

        /// <summary>
        /// Keeps only the first of the given components and ignores selectionType. A null or empty
        /// collection clears the selection.
        /// </summary>
        public void SetSelectedComponents(ICollection components, SelectionTypes selectionType) =>
            PrimarySelection = components?.Cast<object>().FirstOrDefault();
    }
}
