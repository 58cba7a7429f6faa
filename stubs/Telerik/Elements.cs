// Stand-in for Telerik UI for WinForms: the elements that make up a control's look. An element
// holds property values (set locally or left at their default) and its child elements; the
// control that owns it draws it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }

    [Flags]
    public enum ValueResetFlags { None = 0, Local = 1 }

    /// <summary>A property of an element, with the value it has while none is set.</summary>
    public sealed class RadProperty
    {
        public RadProperty(string name, object defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public object DefaultValue { get; }
    }

    public class RadElement
    {
        public static readonly RadProperty EnabledProperty = new RadProperty("Enabled", true);
        internal static readonly RadProperty VisibilityProperty = new RadProperty("Visibility", ElementVisibility.Visible);
        internal static readonly RadProperty AlignmentProperty = new RadProperty("Alignment", ContentAlignment.MiddleLeft);
        internal static readonly RadProperty MarginProperty = new RadProperty("Margin", Padding.Empty);

        private readonly Dictionary<RadProperty, object> _values = new Dictionary<RadProperty, object>();

        /// <summary>Called when a value changes, so the owning control can redraw or update.</summary>
        internal Action Changed;

        public List<RadElement> Children { get; } = new List<RadElement>();

        public RadElement GetChildAt(int index) => Children[index];

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public ElementVisibility Visibility
        {
            get => (ElementVisibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        /// <summary>Where the element sits inside the space its parent gives it.</summary>
        public ContentAlignment Alignment
        {
            get => (ContentAlignment)GetValue(AlignmentProperty);
            set => SetValue(AlignmentProperty, value);
        }

        public Padding Margin
        {
            get => (Padding)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public object GetValue(RadProperty property) =>
            _values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(RadProperty property, object value)
        {
            _values[property] = value;
            Changed?.Invoke();
        }

        /// <summary>Drops the locally set value, so the property has its default again.</summary>
        public void ResetValue(RadProperty property, ValueResetFlags flags)
        {
            if ((flags & ValueResetFlags.Local) != 0 && _values.Remove(property))
                Changed?.Invoke();
        }

        internal bool IsSet(RadProperty property) => _values.ContainsKey(property);
    }

    public class VisualElement : RadElement
    {
        /// <summary>Empty means the owning control's ForeColor.</summary>
        public static readonly RadProperty ForeColorProperty = new RadProperty("ForeColor", Color.Empty);

        public Color ForeColor
        {
            get => (Color)GetValue(ForeColorProperty);
            set => SetValue(ForeColorProperty, value);
        }
    }

    /// <summary>The top element of a control.</summary>
    public class RootRadElement : RadElement
    {
        /// <summary>Kept only: the stand-in's elements have no shapes to give the control.</summary>
        public bool ApplyShapeToControl { get; set; }
    }
}

namespace Telerik.WinControls.Primitives
{
    /// <summary>The border line of a control; the control draws it while it is Visible.</summary>
    public class BorderPrimitive : VisualElement
    {
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum ToggleState { Off, On, Indeterminate }
}
