namespace Telerik.WinControls.UI {
    /// <summary>
    /// The dialog of <see cref="GroupedGalleryItemsEditor"/>.
    /// </summary>
    public class GroupedItemsEditorUI : GalleryItemsEditorUI {
    }

    public partial class GroupedGalleryItemsEditor {
        private GroupedItemsEditorUI groupedItemsUI;
    }
}
