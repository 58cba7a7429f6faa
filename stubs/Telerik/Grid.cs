// Stand-in for Telerik UI for WinForms: the grid. It draws its cells itself, one row per item of
// its DataSource, each cell read and written through the item's property named by the column's
// FieldName. The user edits only check box cells: a click toggles them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode { None, Fill }

    /// <summary>Kept only: every grid is laid out as a table.</summary>
    public class TableViewDefinition { }

    public interface IInputEditor { object Value { get; set; } }

    /// <summary>The editor of a check box cell, active while the user's toggle is handled.</summary>
    public class RadCheckBoxEditor : IInputEditor { public object Value { get; set; } }

    public class GridViewTemplate : ISupportInitialize
    {
        private GridViewAutoSizeColumnsMode _autoSizeColumnsMode;
        private bool _showRowHeaderColumn = true;
        internal RadGridView Owner;

        public GridViewTemplate() { Columns = new GridViewColumnCollection(this); }

        public GridViewColumnCollection Columns { get; }

        /// <summary>When on, binding adds a column for each public property no column shows yet.</summary>
        public bool AutoGenerateColumns { get; set; } = true;

        /// <summary>Fill stretches the resizable columns across the grid, in proportion to their Width.</summary>
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode { get => _autoSizeColumnsMode; set { _autoSizeColumnsMode = value; Owner?.Invalidate(); } }
        public bool ShowRowHeaderColumn { get => _showRowHeaderColumn; set { _showRowHeaderColumn = value; Owner?.Invalidate(); } }

        // Kept only: the stand-in has no new row, context menus, row deletion, grouping or filtering.
        public bool AllowAddNewRow { get; set; } = true;
        public bool AllowCellContextMenu { get; set; } = true;
        public bool AllowColumnHeaderContextMenu { get; set; } = true;
        public bool AllowDeleteRow { get; set; } = true;
        public bool EnableGrouping { get; set; } = true;
        public bool ShowFilteringRow { get; set; } = true;
        public TableViewDefinition ViewDefinition { get; set; } = new TableViewDefinition();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class GridViewColumnCollection : Collection<GridViewDataColumn>
    {
        private readonly GridViewTemplate _template;

        internal GridViewColumnCollection(GridViewTemplate template) { _template = template; }

        /// <summary>The column with that Name, or null.</summary>
        public GridViewDataColumn this[string name] => this.FirstOrDefault(column => column.Name == name);

        public void AddRange(params GridViewDataColumn[] columns)
        {
            foreach (var column in columns)
                Add(column);
        }

        protected override void InsertItem(int index, GridViewDataColumn column)
        {
            column.Template = _template;
            base.InsertItem(index, column);
            _template.Owner?.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Template = null;
            base.RemoveItem(index);
            _template.Owner?.Invalidate();
        }
    }

    public abstract class GridViewDataColumn
    {
        private string _headerText = "";
        private int _width = 100;
        private bool _isVisible = true;
        private ContentAlignment _textAlignment = ContentAlignment.MiddleLeft;
        internal GridViewTemplate Template;
        internal readonly GridHeaderCellElement HeaderElement;

        protected GridViewDataColumn() { HeaderElement = new GridHeaderCellElement(this); }

        internal RadGridView Grid => Template?.Owner;
        public int Index => Template?.Columns.IndexOf(this) ?? -1;
        public string Name { get; set; } = "";
        public string FieldName { get; set; } = "";
        public Type DataType { get; set; }
        public bool ReadOnly { get; set; }

        /// <summary>When off, the column keeps its Width when the grid fills its width.</summary>
        public bool AllowResize { get; set; } = true;

        public string HeaderText { get => _headerText; set => Set(ref _headerText, value); }
        public int Width { get => _width; set => Set(ref _width, value); }
        public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }
        public ContentAlignment TextAlignment { get => _textAlignment; set => Set(ref _textAlignment, value); }

        private protected void Set<T>(ref T field, T value)
        {
            field = value;
            Grid?.Invalidate();
        }
    }

    public class GridViewTextBoxColumn : GridViewDataColumn { }

    public class GridViewCheckBoxColumn : GridViewDataColumn
    {
        private ToggleState _checked;
        private bool _enableHeaderCheckBox;

        public GridViewCheckBoxColumn()
        {
            DataType = typeof(bool);
            TextAlignment = ContentAlignment.MiddleCenter;
        }

        /// <summary>Shows a check box in the header; a click on it toggles Checked.</summary>
        public bool EnableHeaderCheckBox { get => _enableHeaderCheckBox; set => Set(ref _enableHeaderCheckBox, value); }

        /// <summary>When on, a change of Checked sets the cells of the visible rows to match.</summary>
        public bool ShouldCheckDataRows { get; set; } = true;

        /// <summary>The header check box; a change raises the grid's HeaderCellToggleStateChanged.</summary>
        public ToggleState Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                Grid?.OnHeaderToggled(this);
            }
        }
    }

    public class GridViewRowCollection : ReadOnlyCollection<GridViewRowInfo>
    {
        internal GridViewRowCollection(IList<GridViewRowInfo> rows) : base(rows) { }
    }

    public class GridViewRowInfo
    {
        private bool _isVisible = true;
        internal readonly RadGridView Grid;

        internal GridViewRowInfo(RadGridView grid, object dataBoundItem)
        {
            Grid = grid;
            DataBoundItem = dataBoundItem;
            Cells = new GridViewCellInfoCollection(this);
        }

        public object DataBoundItem { get; }
        public GridViewCellInfoCollection Cells { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                Grid.OnRowsChanged();
            }
        }
    }

    public class GridViewCellInfoCollection
    {
        private readonly GridViewRowInfo _row;
        private readonly Dictionary<GridViewDataColumn, GridViewCellInfo> _cells = new Dictionary<GridViewDataColumn, GridViewCellInfo>();

        internal GridViewCellInfoCollection(GridViewRowInfo row) { _row = row; }

        public GridViewCellInfo this[int index] => Get(_row.Grid.Columns[index]);
        public GridViewCellInfo this[string name] => Get(_row.Grid.Columns[name] ?? throw new ArgumentException($"No column is named '{name}'.", nameof(name)));

        internal GridViewCellInfo Get(GridViewDataColumn column)
        {
            if (!_cells.TryGetValue(column, out var cell))
                _cells[column] = cell = new GridViewCellInfo(_row, column);
            return cell;
        }
    }

    public class GridViewCellInfo
    {
        internal readonly GridDataCellElement Element;

        internal GridViewCellInfo(GridViewRowInfo row, GridViewDataColumn column)
        {
            RowInfo = row;
            ColumnInfo = column;
            // Each cell keeps its own element for as long as its row exists, so a value set on it
            // in a formatting handler stays. Telerik reuses cell elements while scrolling, so
            // there such values must be reset in the handler.
            Element = new GridDataCellElement(column, row);
        }

        public GridViewRowInfo RowInfo { get; }
        public GridViewDataColumn ColumnInfo { get; }

        /// <summary>Stops the user from editing this cell.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>Setting it raises the grid's ValueChanging with this cell as sender, then writes the bound item unless cancelled.</summary>
        public object Value
        {
            get => Property?.GetValue(RowInfo.DataBoundItem);
            set
            {
                var args = new ValueChangingEventArgs(value);
                RowInfo.Grid.OnValueChanging(this, args);
                if (!args.Cancel)
                    Write(value);
            }
        }

        private PropertyInfo Property => RowInfo.DataBoundItem?.GetType().GetProperty(ColumnInfo.FieldName ?? "");

        internal void Write(object value)
        {
            var property = Property;
            if (property != null && property.CanWrite)
                property.SetValue(RowInfo.DataBoundItem, value);
            RowInfo.Grid.Invalidate();
        }
    }

    public class GridCellElement : VisualElement
    {
        private static readonly RadProperty TextAlignmentProperty = new RadProperty("TextAlignment", ContentAlignment.MiddleLeft);

        internal GridCellElement(GridViewDataColumn column, GridViewRowInfo row)
        {
            ColumnInfo = column;
            RowInfo = row;
        }

        public GridViewDataColumn ColumnInfo { get; }
        internal GridViewRowInfo RowInfo { get; }

        public ContentAlignment TextAlignment { get => (ContentAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }

        // While not set on the element, its alignments are the column's.
        internal ContentAlignment TextAlignmentOr(ContentAlignment fallback) => IsSet(TextAlignmentProperty) ? TextAlignment : fallback;
        internal ContentAlignment AlignmentOr(ContentAlignment fallback) => IsSet(AlignmentProperty) ? Alignment : fallback;
    }

    public class GridDataCellElement : GridCellElement
    {
        internal GridDataCellElement(GridViewDataColumn column, GridViewRowInfo row) : base(column, row) { }
    }

    /// <summary>Its Children are the text, the sort mark (unused) and the header check box.</summary>
    public class GridHeaderCellElement : GridCellElement
    {
        internal GridHeaderCellElement(GridViewDataColumn column) : base(column, null)
        {
            Children.Add(new RadElement());
            Children.Add(new RadElement { Visibility = ElementVisibility.Collapsed });
            Children.Add(new RadElement());
        }
    }

    public class CellFormattingEventArgs : EventArgs
    {
        internal CellFormattingEventArgs(GridCellElement cellElement) { CellElement = cellElement; }

        public GridCellElement CellElement { get; }
        public GridViewDataColumn Column => CellElement.ColumnInfo;

        /// <summary>The data row; null for a header cell.</summary>
        public GridViewRowInfo Row => CellElement.RowInfo;
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public class ValueChangingEventArgs : CancelEventArgs
    {
        public ValueChangingEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);

    public class GridViewHeaderCellEventArgs : EventArgs
    {
        public GridViewHeaderCellEventArgs(GridViewDataColumn column, ToggleState state)
        {
            Column = column;
            State = state;
        }

        public GridViewDataColumn Column { get; }
        public int ColumnIndex => Column.Index;
        public ToggleState State { get; }
    }

    public delegate void HeaderCellToggleStateChangedEventHandler(object sender, GridViewHeaderCellEventArgs e);

    public class RadGridView : Control, ISupportInitialize
    {
        private const int HeaderHeight = 24, RowHeight = 22, RowHeaderWidth = 20, CheckSize = 13;
        private static readonly Pen GridPen = new Pen(Color.FromArgb(210, 210, 210));
        private static readonly Brush HeaderBrush = new SolidBrush(Color.FromArgb(235, 238, 242)), DisabledBrush = new SolidBrush(Color.FromArgb(244, 244, 244));

        private readonly List<GridViewRowInfo> _rows = new List<GridViewRowInfo>();
        private readonly VScrollBar _scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private object _dataSource;
        private GridViewCellInfo _editedCell;

        public RadGridView()
        {
            MasterTemplate = new GridViewTemplate { Owner = this };
            Rows = new GridViewRowCollection(_rows);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            _scrollBar.ValueChanged += (s, e) => Invalidate();
            Controls.Add(_scrollBar);
        }

        /// <summary>Raised for header and data cells whenever they are drawn.</summary>
        public event CellFormattingEventHandler ViewCellFormatting;

        /// <summary>Raised for data cells whenever they are drawn, after ViewCellFormatting.</summary>
        public event CellFormattingEventHandler CellFormatting;

        /// <summary>Raised before a cell's value changes; the sender is the cell when code sets it, the editor when the user does.</summary>
        public event ValueChangingEventHandler ValueChanging;

        /// <summary>Raised, with the editor as sender, once the user has toggled a check box cell; EndEdit commits it.</summary>
        public event EventHandler ValueChanged;

        public event HeaderCellToggleStateChangedEventHandler HeaderCellToggleStateChanged;

        public GridViewTemplate MasterTemplate { get; }
        public GridViewColumnCollection Columns => MasterTemplate.Columns;
        public GridViewRowCollection Rows { get; }
        public IInputEditor ActiveEditor { get; private set; }

        /// <summary>Stops the user from editing any cell.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>Kept only: there is no group panel.</summary>
        public bool ShowGroupPanel { get; set; } = true;

        public bool ShowRowHeaderColumn { get => MasterTemplate.ShowRowHeaderColumn; set => MasterTemplate.ShowRowHeaderColumn = value; }

        /// <summary>A list of items, one row each; once bound, every cell is formatted.</summary>
        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                _rows.Clear();
                ActiveEditor = null;
                _editedCell = null;
                // The items are copied to a list only once, so later additions to or removals from
                // the source do not show until DataSource is set again. Telerik follows an
                // IBindingList's change notifications instead.
                var items = (value as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                if (value != null && MasterTemplate.AutoGenerateColumns)
                    GenerateColumns(value, items);
                _rows.AddRange(items.Select(item => new GridViewRowInfo(this, item)));
                // This stub raises formatting for every cell of every row at bind time, whether it
                // is on screen or not. Telerik raises its formatting events only for the cell
                // elements it is displaying.
                foreach (var row in _rows)
                    foreach (var column in Columns.Where(c => c.IsVisible))
                        Format(row.Cells.Get(column).Element);
                OnRowsChanged();
            }
        }

        private void GenerateColumns(object source, List<object> items)
        {
            var type = source.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                ?.GetGenericArguments()[0] ?? items.FirstOrDefault()?.GetType();
            foreach (var property in type?.GetProperties(BindingFlags.Public | BindingFlags.Instance) ?? new PropertyInfo[0])
            {
                if (Columns.Any(c => c.FieldName == property.Name))
                    continue;
                // Every property that is not bool gets a text box column in this stub. Telerik
                // also chooses decimal, date-time and other typed columns by the property type.
                var column = property.PropertyType == typeof(bool) ? new GridViewCheckBoxColumn() : (GridViewDataColumn)new GridViewTextBoxColumn();
                column.Name = column.FieldName = column.HeaderText = property.Name;
                column.DataType = property.PropertyType;
                Columns.Add(column);
            }
        }

        /// <summary>Writes the active editor's value to its cell, without ValueChanging, and closes it.</summary>
        public bool EndEdit()
        {
            if (ActiveEditor == null)
                return false;
            var cell = _editedCell;
            var value = ActiveEditor.Value;
            ActiveEditor = null;
            _editedCell = null;
            cell.Write(value);
            return true;
        }

        /// <summary>Sets each visible column's Width to fit its header and its visible cells.</summary>
        public void BestFitColumns()
        {
            foreach (var column in Columns.Where(c => c.IsVisible))
            {
                int width = TextRenderer.MeasureText(column.HeaderText ?? "", Font).Width + 12;
                if (column is GridViewCheckBoxColumn checkBoxColumn)
                    width = Math.Max(checkBoxColumn.EnableHeaderCheckBox ? width + CheckSize + 4 : width, CheckSize + 12);
                else
                    foreach (var row in _rows.Where(r => r.IsVisible))
                        width = Math.Max(width, TextRenderer.MeasureText(Convert.ToString(row.Cells.Get(column).Value), Font).Width + 10);
                column.Width = width;
            }
        }

        internal void OnValueChanging(object sender, ValueChangingEventArgs e) => ValueChanging?.Invoke(sender, e);

        internal void OnHeaderToggled(GridViewCheckBoxColumn column)
        {
            HeaderCellToggleStateChanged?.Invoke(this, new GridViewHeaderCellEventArgs(column, column.Checked));
            if (column.ShouldCheckDataRows)
                foreach (var row in _rows.Where(r => r.IsVisible).ToList())
                    row.Cells.Get(column).Value = column.Checked == ToggleState.On;
            Invalidate();
        }

        internal void OnRowsChanged()
        {
            int count = _rows.Count(r => r.IsVisible), page = Math.Max(1, (ClientSize.Height - HeaderHeight) / RowHeight);
            _scrollBar.Maximum = Math.Max(0, count - 1);
            _scrollBar.LargeChange = page;
            _scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Value, count - page));
            _scrollBar.Visible = count > page;
            Invalidate();
        }

        private void Format(GridCellElement element)
        {
            var args = new CellFormattingEventArgs(element);
            ViewCellFormatting?.Invoke(this, args);
            if (element is GridDataCellElement)
                CellFormatting?.Invoke(this, args);
        }

        private List<(GridViewDataColumn Column, Rectangle Bounds)> ColumnBounds(int top, int height)
        {
            var columns = Columns.Where(c => c.IsVisible).ToList();
            int left = ShowRowHeaderColumn ? RowHeaderWidth : 0;
            int available = ClientSize.Width - left - (_scrollBar.Visible ? _scrollBar.Width : 0);
            int fixedWidth = columns.Where(c => !c.AllowResize).Sum(c => c.Width), flexWidth = columns.Where(c => c.AllowResize).Sum(c => c.Width);
            bool fill = MasterTemplate.AutoSizeColumnsMode == GridViewAutoSizeColumnsMode.Fill && flexWidth > 0;
            double scale = fill ? Math.Max(0, available - fixedWidth) / (double)flexWidth : 1;
            var widths = columns.Select(c => c.AllowResize ? (int)(c.Width * scale) : c.Width).ToList();
            if (fill)
            {
                int last = columns.FindLastIndex(c => c.AllowResize);
                widths[last] = Math.Max(0, widths[last] + available - widths.Sum());
            }
            var result = new List<(GridViewDataColumn, Rectangle)>();
            for (int i = 0, x = left; i < columns.Count; x += widths[i], i++)
                result.Add((columns[i], new Rectangle(x, top, widths[i], height)));
            return result;
        }

        private List<GridViewRowInfo> DisplayedRows() =>
            _rows.Where(r => r.IsVisible).Skip(_scrollBar.Visible ? _scrollBar.Value : 0).Take((ClientSize.Height - HeaderHeight) / RowHeight + 1).ToList();

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            OnRowsChanged();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_scrollBar.Visible)
                _scrollBar.Value = Math.Max(0, Math.Min(_scrollBar.Maximum - _scrollBar.LargeChange + 1, _scrollBar.Value - Math.Sign(e.Delta) * 3));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            var column = ColumnBounds(0, 0).FirstOrDefault(c => c.Bounds.Left <= e.X && e.X < c.Bounds.Right).Column as GridViewCheckBoxColumn;
            // Only check box cells react to the mouse in this stub. Telerik also lets the user
            // edit text cells in an editor.
            if (e.Button != MouseButtons.Left || ReadOnly || column == null || column.ReadOnly)
                return;
            if (e.Y < HeaderHeight)
            {
                if (column.EnableHeaderCheckBox)
                    column.Checked = column.Checked == ToggleState.On ? ToggleState.Off : ToggleState.On;
                return;
            }
            var rows = DisplayedRows();
            int index = (e.Y - HeaderHeight) / RowHeight;
            var cell = index < rows.Count ? rows[index].Cells.Get(column) : null;
            if (cell != null && !cell.ReadOnly && cell.Element.Enabled)
                Toggle(cell);
        }

        /// <summary>
        /// The user's toggle: the editor becomes active, ValueChanging and then ValueChanged are
        /// raised with it as sender, and the value is written unless a handler has done so.
        /// </summary>
        private void Toggle(GridViewCellInfo cell)
        {
            EndEdit();
            var editor = new RadCheckBoxEditor { Value = cell.Value };
            ActiveEditor = editor;
            _editedCell = cell;
            var args = new ValueChangingEventArgs(!(editor.Value is true));
            ValueChanging?.Invoke(editor, args);
            if (args.Cancel)
            {
                ActiveEditor = null;
                _editedCell = null;
                return;
            }
            editor.Value = args.NewValue;
            ValueChanged?.Invoke(editor, EventArgs.Empty);
            if (ActiveEditor == editor)
                EndEdit();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int shown = _rows.Count(r => r.IsVisible);
            if (ShowRowHeaderColumn)
                g.FillRectangle(HeaderBrush, 0, 0, RowHeaderWidth, HeaderHeight);
            foreach (var (column, bounds) in ColumnBounds(0, HeaderHeight))
            {
                var element = column.HeaderElement;
                Format(element);
                g.FillRectangle(HeaderBrush, bounds);
                g.DrawRectangle(GridPen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                var box = element.Children[2];
                if (column is GridViewCheckBoxColumn checkBoxColumn && checkBoxColumn.EnableHeaderCheckBox)
                    DrawCheckBox(g, Place(bounds, box.Alignment, box.Margin), checkBoxColumn.Checked == ToggleState.On, !ReadOnly && !column.ReadOnly);
                TextRenderer.DrawText(g, column.HeaderText, Font, Rectangle.Inflate(bounds, -4, 0), ForeColor, Flags(element.TextAlignmentOr(ContentAlignment.MiddleCenter)));
            }

            int y = HeaderHeight;
            foreach (var row in DisplayedRows())
            {
                if (ShowRowHeaderColumn)
                {
                    g.FillRectangle(HeaderBrush, 0, y, RowHeaderWidth, RowHeight);
                    g.DrawRectangle(GridPen, 0, y, RowHeaderWidth - 1, RowHeight - 1);
                }
                foreach (var (column, bounds) in ColumnBounds(y, RowHeight))
                {
                    var cell = row.Cells.Get(column);
                    var element = cell.Element;
                    Format(element);
                    if (!element.Enabled)
                        g.FillRectangle(DisabledBrush, bounds);
                    g.DrawRectangle(GridPen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    var value = cell == _editedCell ? ActiveEditor.Value : cell.Value;
                    var color = !element.Enabled ? SystemColors.GrayText : element.ForeColor.IsEmpty ? ForeColor : element.ForeColor;
                    if (column is GridViewCheckBoxColumn)
                        DrawCheckBox(g, Place(bounds, element.AlignmentOr(column.TextAlignment), element.Margin), value is true, element.Enabled);
                    else
                        TextRenderer.DrawText(g, Convert.ToString(value), Font, Rectangle.Inflate(bounds, -4, 0), color, Flags(element.TextAlignmentOr(column.TextAlignment)));
                }
                y += RowHeight;
            }
            // A formatting handler may have hidden or shown rows: draw again with them.
            if (_rows.Count(r => r.IsVisible) != shown)
                Invalidate();
        }

        private static void DrawCheckBox(Graphics g, Rectangle box, bool isChecked, bool enabled) =>
            ControlPaint.DrawCheckBox(g, box, (isChecked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat | (enabled ? 0 : ButtonState.Inactive));

        /// <summary>Where a check box goes in a cell, by alignment and margin.</summary>
        private static Rectangle Place(Rectangle cell, ContentAlignment alignment, Padding margin)
        {
            var area = new Rectangle(cell.X + margin.Left + 2, cell.Y + margin.Top + 2, cell.Width - margin.Horizontal - 4, cell.Height - margin.Vertical - 4);
            string name = alignment.ToString();
            int x = name.EndsWith("Center") ? area.X + (area.Width - CheckSize) / 2 : name.EndsWith("Right") ? area.Right - CheckSize : area.X;
            int y = name.StartsWith("Top") ? area.Y : name.StartsWith("Bottom") ? area.Bottom - CheckSize : area.Y + (area.Height - CheckSize) / 2;
            return new Rectangle(x, y, CheckSize, CheckSize);
        }

        private static TextFormatFlags Flags(ContentAlignment alignment)
        {
            string name = alignment.ToString();
            return TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis
                | (name.StartsWith("Top") ? TextFormatFlags.Top : name.StartsWith("Bottom") ? TextFormatFlags.Bottom : TextFormatFlags.VerticalCenter)
                | (name.EndsWith("Center") ? TextFormatFlags.HorizontalCenter : name.EndsWith("Right") ? TextFormatFlags.Right : TextFormatFlags.Left);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
