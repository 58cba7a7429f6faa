namespace Telerik.WinControls.UI {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Telerik.WinControls;

    /// <summary>
    /// Represents an editor class for the GroupItems.
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public partial class GroupedGalleryItemsEditor : UITypeEditor {
        /// <summary>
        /// Edits the specified object's value using the editor style indicated by the <see cref="UITypeEditor.GetEditStyle"/> method.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <param name="provider">An <see cref="System.IServiceProvider"/> that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should return the same object it was passed.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // Without a provider there are no designer services to open the dialog or record the
            // change, so the value is handed back untouched.
            if (provider != null) {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                ITypeDiscoveryService typeDiscoveryService = (ITypeDiscoveryService)provider.GetService(typeof(ITypeDiscoveryService));
                IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
                IComponentChangeService componentChangeSvc = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                ISelectionService selectionService = (ISelectionService)provider.GetService(typeof(ISelectionService));
                if (editorService == null) {
                    return value;
                }
                RadItemOwnerCollection itemOwnerCollection = value as RadItemOwnerCollection;
                // Unlike the filter editor, the edited component here must be a gallery group
                // item.
                RadGalleryGroupItem instance = context.Instance as RadGalleryGroupItem;
                RadGalleryElement galleryElement = null;
                if (itemOwnerCollection == null || instance == null) {
                    return value;
                }
                // An unowned group adopts the primary selection as owner, but only when that
                // selection is a gallery element, so other selections leave the owner null.
                if (instance.Owner == null && selectionService != null && selectionService.PrimarySelection != null && selectionService.PrimarySelection is RadGalleryElement) {
                    instance.Owner = (RadGalleryElement)selectionService.PrimarySelection;
                }

                galleryElement = instance.Owner;
                // With no owner the dialog has no gallery to list items from, so the value is
                // returned unchanged.
                if (galleryElement == null) {
                    return value;
                }
                // The dialog is created once and reused on later edits by this editor instance.
                if (this.groupedItemsUI == null) {
                    this.groupedItemsUI = new GroupedItemsEditorUI();
                }
                // Changing must come before the dialog edits anything so the designer can snapshot
                // Items for undo; componentChangeSvc is used without a null check.
                componentChangeSvc.OnComponentChanging(context.Instance, TypeDescriptor.GetProperties(context.Instance)["Items"]);
                this.groupedItemsUI.Start(editorService, typeDiscoveryService, host, itemOwnerCollection, instance, galleryElement);
                // Only OK commits the selection; any other result returns the original value
                // without a matching Changed call.
                if (editorService.ShowDialog(this.groupedItemsUI) == DialogResult.OK) {
                    this.groupedItemsUI.End();
                    value = this.groupedItemsUI.Value;
                    // Raising Changed after End marks the designer dirty so the new Items content
                    // is saved and undoable.
                    componentChangeSvc.OnComponentChanged(context.Instance, TypeDescriptor.GetProperties(context.Instance)["Items"], null, null);
                    return value;
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the editor style used by the <see cref="UITypeEditor.EditValue(System.ComponentModel.ITypeDescriptorContext,System.IServiceProvider,object)"/> method.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
        /// <returns>
        /// A <see cref="UITypeEditorEditStyle"/> enumeration value that is based upon the <see cref="System.ComponentModel.TypeConverter.GetStandardValuesSupported()"/> method from the <see cref="System.ComponentModel.TypeConverter"/> for the type of the property being edited and that aids the <see cref="UITypeEditor"/> in making a determination of what are appropriate editor style to use.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // Modal makes the property grid show an ellipsis button that opens the dialog through
            // EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
