namespace Telerik.WinControls.UI {
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Telerik.WinControls;

    /// <summary>
    /// The dialog of the gallery designer editors: it lists the owner gallery's items, checked where
    /// the edited collection holds them, and <see cref="End"/> makes the collection hold the checked ones.
    /// </summary>
    public class GalleryItemsEditorUI : Form {
        private readonly CheckedListBox itemsList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "Text", IntegralHeight = false };
        private RadItemOwnerCollection items;

        public GalleryItemsEditorUI() {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The list is added first so that the buttons dock to the bottom and the list fills the rest.
            this.Controls.Add(this.itemsList);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Text = "Gallery Items";
            this.ClientSize = new Size(280, 240);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Gets the edited collection.
        /// </summary>
        public RadItemOwnerCollection Value {
            get { return this.items; }
        }

        /// <summary>
        /// Lists the items of <paramref name="owner"/>, checking those that <paramref name="items"/> holds.
        /// </summary>
        public void Start(IWindowsFormsEditorService editorService, ITypeDiscoveryService typeDiscovery, IDesignerHost host, RadItemOwnerCollection items, RadItem instance, RadGalleryElement owner) {
            this.items = items;
            this.itemsList.Items.Clear();
            foreach (RadItem item in owner.Items) {
                this.itemsList.Items.Add(item, items.Contains(item));
            }
        }

        /// <summary>
        /// Makes the edited collection hold exactly the checked items, in the gallery's order.
        /// </summary>
        public void End() {
            this.items.Clear();
            foreach (RadItem item in this.itemsList.CheckedItems) {
                this.items.Add(item);
            }
        }
    }
}
