// Stand-in for Telerik UI for WinForms: the gallery types that the designer editors in src/Telerik
// use. They hold items and owners only.
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Telerik.WinControls
{
    /// <summary>An item of a Telerik control: a component with a text.</summary>
    public class RadItem : Component
    {
        public string Text { get; set; }
    }

    /// <summary>The items an element owns.</summary>
    public class RadItemOwnerCollection : Collection<RadItem>
    {
    }
}

namespace Telerik.WinControls.UI
{
    /// <summary>A gallery: its items, and the groups and filters that pick some of them.</summary>
    public class RadGalleryElement : RadItem
    {
        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();
        public RadItemOwnerCollection Groups { get; } = new RadItemOwnerCollection();
        public RadItemOwnerCollection Filters { get; } = new RadItemOwnerCollection();
    }

    /// <summary>A filter that shows some of its owner gallery's items.</summary>
    public class RadGalleryGroupFilter : RadItem
    {
        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();
        public RadGalleryElement Owner { get; set; }
    }

    /// <summary>A group of some of its owner gallery's items.</summary>
    public class RadGalleryGroupItem : RadItem
    {
        public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();
        public RadGalleryElement Owner { get; set; }
    }
}
