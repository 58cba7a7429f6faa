// Stand-in for Telerik UI for WinForms: the form, the simple controls, the message box and the
// theme service, built on System.Windows.Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls
{
    public static class ThemeResolutionService
    {
        private static readonly Dictionary<string, byte[]> Packages = new Dictionary<string, byte[]>();

        /// <summary>Kept only: the stand-in draws every control in one look.</summary>
        public static string ApplicationThemeName { get; set; }

        /// <summary>
        /// Reads the theme package held as a manifest resource of the calling assembly. Returns
        /// false when that assembly has no such resource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LoadPackageResource(string resourcePath)
        {
            // Stores the package bytes by path but applies no theme from them, unlike Telerik,
            // whose LoadPackageResource registers the package's themes so that
            // ApplicationThemeName can select one.
            using (var stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourcePath))
            {
                if (stream == null)
                    return false;
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                Packages[resourcePath] = copy.ToArray();
                return true;
            }
        }
    }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    /// <summary>A modal box with the text and one button per answer; returns the button pressed.</summary>
    public static class RadMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon) =>
            Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defaultButton)
        {
            var answers = buttons switch
            {
                MessageBoxButtons.OKCancel => new[] { DialogResult.OK, DialogResult.Cancel },
                MessageBoxButtons.AbortRetryIgnore => new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore },
                MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
                MessageBoxButtons.RetryCancel => new[] { DialogResult.Retry, DialogResult.Cancel },
                _ => new[] { DialogResult.OK },
            };
            var image = icon switch
            {
                RadMessageIcon.Info => SystemIcons.Information,
                RadMessageIcon.Question => SystemIcons.Question,
                RadMessageIcon.Exclamation => SystemIcons.Exclamation,
                RadMessageIcon.Error => SystemIcons.Error,
                _ => null,
            };
            using (var box = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                box.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
                int left = image == null ? 12 : 56;
                if (image != null)
                    box.Controls.Add(new PictureBox { Image = image.ToBitmap(), Bounds = new Rectangle(12, 12, 32, 32) });
                // Long text wraps at 420 pixels.
                var textSize = TextRenderer.MeasureText(text, box.Font, new Size(420, 0), TextFormatFlags.WordBreak);
                box.Controls.Add(new Label { Text = text, Bounds = new Rectangle(new Point(left, 14), textSize + new Size(4, 4)) });
                int width = Math.Max(left + textSize.Width + 20, answers.Length * 81 + 20);
                int top = Math.Max(56, textSize.Height + 34);
                for (int i = 0; i < answers.Length; i++)
                {
                    var button = new Button { Text = answers[i].ToString(), DialogResult = answers[i], Bounds = new Rectangle(width - (answers.Length - i) * 81 - 6, top, 75, 23) };
                    box.Controls.Add(button);
                    if (i == (int)defaultButton / 256)
                        box.AcceptButton = button;
                    if (answers[i] == DialogResult.Cancel)
                        box.CancelButton = button;
                }
                box.ActiveControl = (Control)box.AcceptButton;
                box.ClientSize = new Size(width, top + 35);
                return box.ShowDialog(owner);
            }
        }
    }
}

namespace Telerik.WinControls.UI
{
    public class RadForm : Form, ISupportInitialize
    {
        public RootRadElement RootElement { get; } = new RootRadElement();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadLabel : Label, ISupportInitialize
    {
        public RadLabel()
        {
            AutoSize = true;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A panel with a border line; GetChildAt(0).GetChildAt(1) is that border.</summary>
    public class RadPanel : Panel, ISupportInitialize
    {
        private readonly RootRadElement _root = new RootRadElement();
        private readonly BorderPrimitive _border = new BorderPrimitive();

        public RadPanel()
        {
            var panelElement = new RadElement();
            panelElement.Children.Add(new VisualElement()); // the fill
            panelElement.Children.Add(_border);
            _root.Children.Add(panelElement);
            _border.Changed = () => { PerformLayout(); Invalidate(); };
            ResizeRedraw = true;
        }

        public RadElement GetChildAt(int index) => _root.GetChildAt(index);

        public override Rectangle DisplayRectangle =>
            _border.Visibility == ElementVisibility.Visible ? Rectangle.Inflate(base.DisplayRectangle, -1, -1) : base.DisplayRectangle;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_border.Visibility == ElementVisibility.Visible)
                e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// Carries only Cancel in this stub, unlike Telerik, whose StateChangingEventArgs also gives
    /// the old and the new ToggleState.
    /// </summary>
    public class StateChangingEventArgs : CancelEventArgs
    {
        public StateChangingEventArgs(bool cancel) : base(cancel)
        {
        }
    }

    public delegate void StateChangingEventHandler(object sender, StateChangingEventArgs args);

    /// <summary>
    /// A check box. Every change of state, by the user or by code, first raises
    /// ToggleStateChanging, while the old state still holds; a cancelled change is dropped.
    /// </summary>
    public class RadCheckBox : Control, ISupportInitialize
    {
        private ToggleState _state;

        public RadCheckBox()
        {
            SetStyle(ControlStyles.StandardDoubleClick, false);
            DoubleBuffered = true;
        }

        public event StateChangingEventHandler ToggleStateChanging;

        public ToggleState ToggleState
        {
            get => _state;
            set
            {
                if (value == _state)
                    return;
                var args = new StateChangingEventArgs(false);
                ToggleStateChanging?.Invoke(this, args);
                if (args.Cancel)
                    return;
                _state = value;
                Invalidate();
            }
        }

        public bool Checked
        {
            get => _state == ToggleState.On;
            set => ToggleState = value ? ToggleState.On : ToggleState.Off;
        }

        public CheckState CheckState
        {
            get => _state == ToggleState.On ? CheckState.Checked : _state == ToggleState.Off ? CheckState.Unchecked : CheckState.Indeterminate;
            set => ToggleState = value == CheckState.Checked ? ToggleState.On : value == CheckState.Unchecked ? ToggleState.Off : ToggleState.Indeterminate;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Checked = !Checked;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Space)
                Checked = !Checked;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var box = new Rectangle(0, (Height - 13) / 2, 13, 13);
            // Indeterminate is drawn as an empty box in this stub, unlike Telerik, which draws a
            // distinct indeterminate mark.
            var state = _state == ToggleState.On ? ButtonState.Checked : ButtonState.Normal;
            ControlPaint.DrawCheckBox(e.Graphics, box, state | ButtonState.Flat | (Enabled ? 0 : ButtonState.Inactive));
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(17, 0, Width - 17, Height), Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            if (Focused)
                ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(16, 0, Width - 16, Height));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>A bar filled to Value1 percent (0 to 100), with Text drawn over it.</summary>
    public class RadProgressBar : Control, ISupportInitialize
    {
        private int _value1;

        public RadProgressBar()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// This stub has no Minimum or Maximum: drawing treats Value1 as a percent and clamps it to
        /// 0 to 100. In Telerik, Minimum and Maximum set the range, and they default to 0 and 100.
        /// </summary>
        public int Value1
        {
            get => _value1;
            set
            {
                _value1 = value;
                Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.FillRectangle(Brushes.White, ClientRectangle);
            int filled = (Width - 2) * Math.Max(0, Math.Min(100, _value1)) / 100;
            using (var brush = new SolidBrush(Color.FromArgb(76, 160, 220)))
                g.FillRectangle(brush, 1, 1, filled, Height - 2);
            g.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace Telerik.WinControls.Data
{
    /// <summary>A filter on a column; the stand-in holds no conditions.</summary>
    public class FilterDescriptor
    {
    }
}
