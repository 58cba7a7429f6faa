// Stand-in for Telerik UI for WinForms: the wizard. It shows one page at a time: a header with
// the page's Title and Header, the page's ContentArea below it and a strip of Back, Next, Cancel
// and Help buttons at the bottom; on a completion page a Finish button stands in for Next. A
// welcome or completion page has a banner on its left.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class WizardPage
    {
        private string _title = "", _header = "";
        private Panel _contentArea;
        private ElementVisibility _titleVisibility, _headerVisibility;

        internal RadWizard Owner;

        public string Name { get; set; }

        public string Title { get => _title; set { _title = value; Owner?.Invalidate(); } }
        public string Header { get => _header; set { _header = value; Owner?.Invalidate(); } }

        /// <summary>The panel shown in the wizard's content area while this page is selected.</summary>
        public Panel ContentArea { get => _contentArea; set { _contentArea = value; Owner?.PerformLayout(); } }

        /// <summary>Kept only: every page's header shows its own Title and Header.</summary>
        public bool CustomizePageHeader { get; set; }

        public ElementVisibility TitleVisibility { get => _titleVisibility; set { _titleVisibility = value; Owner?.Invalidate(); } }
        public ElementVisibility HeaderVisibility { get => _headerVisibility; set { _headerVisibility = value; Owner?.Invalidate(); } }
    }

    public class WizardWelcomePage : WizardPage { }

    /// <summary>On this page a Finish button takes Next's place and raises the wizard's Finish event.</summary>
    public class WizardCompletionPage : WizardPage { }

    public class WizardPageCollection : Collection<WizardPage>
    {
        private readonly RadWizard _owner;

        internal WizardPageCollection(RadWizard owner) { _owner = owner; }

        protected override void InsertItem(int index, WizardPage page)
        {
            base.InsertItem(index, page);
            page.Owner = _owner;
            _owner.OnPageAdded(page);
        }

        protected override void RemoveItem(int index)
        {
            var page = this[index];
            base.RemoveItem(index);
            page.Owner = null;
            _owner.OnPageRemoved(page, index);
        }

        protected override void SetItem(int index, WizardPage page)
        {
            RemoveItem(index);
            InsertItem(index, page);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(Count - 1);
        }
    }

    public class SelectedPageChangedEventArgs : EventArgs
    {
        public SelectedPageChangedEventArgs(WizardPage selectedPage)
        {
            SelectedPage = selectedPage;
        }

        public WizardPage SelectedPage { get; }
    }

    public delegate void SelectedPageChangedEventHandler(object sender, SelectedPageChangedEventArgs e);

    public class RadWizard : Control, ISupportInitialize
    {
        private const int StripHeight = 48, InteriorHeaderHeight = 81, ExteriorHeaderHeight = 56, BannerWidth = 150;

        private readonly Button _back, _next, _cancel, _help, _finish;
        private WizardPage _selected;
        private ElementVisibility _pageHeaderTextVisibility;
        private Image _pageHeaderIcon;
        private bool _inLayout;

        public RadWizard()
        {
            SuspendLayout();
            Pages = new WizardPageCollection(this);
            BackButton = AddButton("Back", out _back, (s, e) => Go(-1));
            NextButton = AddButton("Next", out _next, (s, e) => Go(1));
            AddButton("Finish", out _finish, (s, e) => Finish?.Invoke(this, EventArgs.Empty));
            CancelButton = AddButton("Cancel", out _cancel, (s, e) => Cancel?.Invoke(this, EventArgs.Empty));
            HelpButton = AddButton("Help", out _help, (s, e) => Help?.Invoke(this, EventArgs.Empty));
            PageHeaderElement.Changed = Invalidate;
            DoubleBuffered = true;
            ResizeRedraw = true;
            ResumeLayout(false);
        }

        public event SelectedPageChangedEventHandler SelectedPageChanged;
        public event EventHandler Finish;
        public event EventHandler Cancel;
        public event EventHandler Help;

        public WizardPageCollection Pages { get; }
        public WizardWelcomePage WelcomePage { get; set; }
        public WizardCompletionPage CompletionPage { get; set; }

        public RadElement BackButton { get; }
        public RadElement NextButton { get; }
        public RadElement CancelButton { get; }
        public RadElement HelpButton { get; }

        /// <summary>Its ForeColor colours the page's Title and Header.</summary>
        public VisualElement PageHeaderElement { get; } = new VisualElement();

        public Image PageHeaderIcon { get => _pageHeaderIcon; set { _pageHeaderIcon = value; Invalidate(); } }

        /// <summary>Whether the pages' Header text is shown.</summary>
        public ElementVisibility PageHeaderTextVisibility { get => _pageHeaderTextVisibility; set { _pageHeaderTextVisibility = value; Invalidate(); } }

        /// <summary>Setting it raises SelectedPageChanged; a page not in Pages is ignored.</summary>
        public WizardPage SelectedPage
        {
            get => _selected;
            set
            {
                if (value != _selected && (value == null || Pages.Contains(value)))
                    Select(value);
            }
        }

        private void Select(WizardPage page)
        {
            _selected = page;
            PerformLayout();
            Invalidate();
            SelectedPageChanged?.Invoke(this, new SelectedPageChangedEventArgs(page));
        }

        private RadElement AddButton(string text, out Button button, EventHandler click)
        {
            button = new Button { Text = text, Size = new Size(75, 23) };
            button.Click += click;
            Controls.Add(button);
            return new RadElement { Changed = () => PerformLayout() };
        }

        /// <summary>
        /// Back and Next go straight to the neighbouring page here. Telerik's RadWizard first
        /// raises its cancellable Previous or Next event, which this stub does not have.
        /// </summary>
        private void Go(int step)
        {
            int index = Pages.IndexOf(_selected) + step;
            if (index >= 0 && index < Pages.Count)
                SelectedPage = Pages[index];
        }

        internal void OnPageAdded(WizardPage page)
        {
            if (_selected == null)
                SelectedPage = page;
            else
                PerformLayout();
        }

        /// <summary>A removed selected page gives way to the page now at its place, or the one before.</summary>
        internal void OnPageRemoved(WizardPage page, int index)
        {
            if (page.ContentArea != null)
                page.ContentArea.Visible = false;
            if (page == _selected)
                Select(Pages.Count == 0 ? null : Pages[Math.Min(index, Pages.Count - 1)]);
            else
                PerformLayout();
        }

        private bool IsExterior(WizardPage page) => page is WizardWelcomePage || page is WizardCompletionPage;

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (_inLayout)
                return;
            _inLayout = true;
            try
            {
                int width = ClientSize.Width, stripTop = ClientSize.Height - StripHeight;
                foreach (var page in Pages)
                    if (page != _selected && page.ContentArea != null)
                        page.ContentArea.Visible = false;
                var area = _selected?.ContentArea;
                if (area != null)
                {
                    if (area.Parent != this)
                        Controls.Add(area);
                    area.Bounds = IsExterior(_selected)
                        ? new Rectangle(BannerWidth, ExteriorHeaderHeight, width - BannerWidth, stripTop - ExteriorHeaderHeight)
                        : new Rectangle(0, InteriorHeaderHeight, width, stripTop - InteriorHeaderHeight);
                    area.Visible = true;
                }

                int index = Pages.IndexOf(_selected);
                bool completion = _selected is WizardCompletionPage;
                int top = stripTop + (StripHeight - 23) / 2, right = width - 10;
                right = Place(_cancel, CancelButton, true, right, top);
                // Finish takes Next's place on a completion page, shown and enabled whatever Next's state.
                (completion ? _next : _finish).Visible = false;
                right = completion
                    ? Place(_finish, new RadElement(), true, right, top)
                    : Place(_next, NextButton, index >= 0 && index < Pages.Count - 1, right, top);
                Place(_back, BackButton, index > 0, right, top);
                Place(_help, HelpButton, true, 10 + _help.Width, top);
            }
            finally
            {
                _inLayout = false;
            }
        }

        /// <summary>Puts a button with its right edge at right; returns where the next one ends.</summary>
        private static int Place(Button button, RadElement element, bool usable, int right, int top)
        {
            button.Visible = element.Visibility == ElementVisibility.Visible;
            button.Enabled = element.Enabled && usable;
            if (element.Visibility == ElementVisibility.Collapsed)
                return right;
            button.Location = new Point(right - button.Width, top);
            return right - button.Width - 8;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int width = ClientSize.Width, stripTop = ClientSize.Height - StripHeight;
            g.DrawLine(SystemPens.ControlDark, 0, stripTop, width, stripTop);
            if (_selected == null)
                return;

            var icon = _pageHeaderIcon;
            Rectangle header;
            if (IsExterior(_selected))
            {
                var banner = new Rectangle(0, 0, BannerWidth, stripTop);
                using (var brush = new LinearGradientBrush(banner, Color.FromArgb(38, 94, 150), Color.FromArgb(140, 180, 220), 90f))
                    g.FillRectangle(brush, banner);
                if (icon != null)
                    g.DrawImage(icon, (BannerWidth - icon.Width) / 2, 20, icon.Width, icon.Height);
                header = new Rectangle(BannerWidth, 0, width - BannerWidth, ExteriorHeaderHeight);
                g.FillRectangle(Brushes.White, header);
            }
            else
            {
                header = new Rectangle(0, 0, width, InteriorHeaderHeight);
                g.FillRectangle(Brushes.White, header);
                g.DrawLine(SystemPens.ControlDark, 0, InteriorHeaderHeight - 1, width, InteriorHeaderHeight - 1);
                if (icon != null)
                {
                    g.DrawImage(icon, width - icon.Width - 10, (InteriorHeaderHeight - icon.Height) / 2, icon.Width, icon.Height);
                    header.Width -= icon.Width + 10;
                }
            }

            var color = PageHeaderElement.ForeColor.IsEmpty ? ForeColor : PageHeaderElement.ForeColor;
            int y = 8;
            if (_selected.TitleVisibility == ElementVisibility.Visible)
            {
                using (var bold = new Font(Font.FontFamily, Font.Size + 2, FontStyle.Bold))
                    TextRenderer.DrawText(g, _selected.Title, bold, new Rectangle(header.X + 10, y, header.Width - 20, bold.Height + 4), color,
                        TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                y += Font.Height + 12;
            }
            if (_selected.HeaderVisibility == ElementVisibility.Visible && _pageHeaderTextVisibility == ElementVisibility.Visible)
                TextRenderer.DrawText(g, _selected.Header, Font, new Rectangle(header.X + 20, y, header.Width - 30, header.Bottom - y - 2), color,
                    TextFormatFlags.Left | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
