namespace Telerik.WinControls.UI {
    /// <summary>
    /// The dialog of <see cref="FilteredGalleryGroupsEditor"/>.
    /// </summary>
    public class FilteredItemsEditorUI : GalleryItemsEditorUI {
    }

    public partial class FilteredGalleryGroupsEditor {
        private FilteredItemsEditorUI filteredItemsUI;
    }
}
