// Stand-in for the DevExpress WinForms controls, built on System.Windows.Forms.
// Bar items and the ribbon: pages and groups of item links drawn as plain buttons, a status bar of
// captions, and item shortcuts run from the form's keyboard.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarShortcut
    {
        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class BarItemImageOptions
    {
        public SvgImage SvgImage { get; set; }
    }

    /// <summary>A command with a caption. Controls that show it listen to Changed.</summary>
    public class BarItem : Component
    {
        private string _caption = "";

        public int Id { get; set; }
        public string Name { get; set; }
        public BarShortcut ItemShortcut { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();

        public string Caption
        {
            get => _caption;
            set { _caption = value ?? ""; OnChanged(); }
        }

        public event ItemClickEventHandler ItemClick;
        internal event EventHandler Changed;

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>What a click on the item's button or its shortcut does.</summary>
        public virtual void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public event ItemClickEventHandler CheckedChanged;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                OnChanged();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this));
            }
        }

        public override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }
    }

    /// <summary>The items a group or status bar shows, in order.</summary>
    public class BarItemLinkCollection : List<BarItem> { }

    public class BarItems : List<BarItem> { }

    /// <summary>Builds the controls that show bar items and keeps them in step with the items.</summary>
    internal static class BarItemViews
    {
        public static Control Create(BarItem item, bool large)
        {
            Control view;
            if (item is BarStaticItem)
                view = new Label { AutoSize = true, Padding = new Padding(4, 4, 12, 0) };
            else if (item is BarCheckItem check)
            {
                var box = new CheckBox { Appearance = Appearance.Button, TextAlign = ContentAlignment.MiddleCenter };
                box.Click += (s, e) => check.PerformClick();
                box.AutoCheck = false;
                view = box;
            }
            else
            {
                var button = new Button();
                button.Click += (s, e) => item.PerformClick();
                view = button;
            }
            if (view is ButtonBase face)
            {
                face.Size = large ? new Size(84, 52) : new Size(84, 24);
                face.Margin = new Padding(2);
                face.TabStop = false;
                face.FlatStyle = FlatStyle.Flat;
                face.FlatAppearance.BorderSize = 0;
                face.FlatAppearance.MouseOverBackColor = SystemColors.ControlLightLight;
                face.FlatAppearance.CheckedBackColor = SystemColors.GradientActiveCaption;
            }
            EventHandler update = (s, e) =>
            {
                view.Text = item.Caption;
                if (view is CheckBox box && item is BarCheckItem c) box.Checked = c.Checked;
                if (!(item is BarStaticItem))
                    view.Width = Math.Max(large ? 72 : 60, TextRenderer.MeasureText(item.Caption, view.Font).Width + 20);
            };
            item.Changed += update;
            view.Disposed += (s, e) => item.Changed -= update;
            update(null, EventArgs.Empty);
            return view;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonPageGroup : Component
    {
        public string Name { get; set; }
        public string Text { get; set; } = "";
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup> { }

    public class RibbonPage : Component
    {
        public string Name { get; set; }
        public string Text { get; set; } = "";
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageCollection : List<RibbonPage> { }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    /// <summary>
    /// The page captions on a strip at the top, and below them the selected page's groups, each a
    /// row of buttons over the group's caption. Item shortcuts are run from the form's keys.
    /// </summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private const int StripHeight = 22, GroupsHeight = 78;
        private readonly FlowLayoutPanel _strip = new FlowLayoutPanel { Dock = DockStyle.Top, Height = StripHeight, WrapContents = false };
        private readonly FlowLayoutPanel _groups = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private RibbonPage _page;
        private Form _form;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = StripHeight + GroupsHeight;
            Controls.Add(_groups);
            Controls.Add(_strip);
            _groups.BackColor = SystemColors.ControlLightLight;
        }

        public BarItems Items { get; } = new BarItems();
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public int MaxItemId { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public RibbonStatusBar StatusBar { get; set; }

        public void BeginInit() { }
        public void EndInit() { Build(); }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, StripHeight + GroupsHeight, specified);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Build();
            var form = FindForm();
            if (form != null && form != _form)
            {
                _form = form;
                form.KeyPreview = true;
                form.KeyDown += Form_KeyDown;
            }
        }

        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            var item = Items.FirstOrDefault(i => i.ItemShortcut != null && i.ItemShortcut.Key == e.KeyData);
            if (item == null) return;
            e.Handled = true;
            item.PerformClick();
        }

        private void Build()
        {
            foreach (Control c in _strip.Controls.Cast<Control>().Concat(_groups.Controls.Cast<Control>()).ToList())
                c.Dispose();
            _strip.Controls.Clear();
            _groups.Controls.Clear();
            var selected = _page ?? Pages.FirstOrDefault();
            foreach (var page in Pages)
            {
                var tab = new Label
                {
                    Text = page.Text,
                    AutoSize = true,
                    Padding = new Padding(10, 4, 10, 3),
                    Margin = new Padding(0),
                    BackColor = page == selected ? SystemColors.ControlLightLight : SystemColors.Control,
                    Font = page == selected ? new Font(Font, FontStyle.Bold) : Font
                };
                var p = page;
                tab.Click += (s, e) => { _page = p; Build(); };
                _strip.Controls.Add(tab);
            }
            if (selected == null) return;
            foreach (var group in selected.Groups)
            {
                var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(2) };
                foreach (var item in group.ItemLinks)
                    buttons.Controls.Add(BarItemViews.Create(item, true));
                var caption = new Label { Text = group.Text, Dock = DockStyle.Bottom, Height = 16, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.GrayText };
                var box = new Panel { Height = GroupsHeight - 8, Margin = new Padding(2, 2, 0, 2), BorderStyle = BorderStyle.FixedSingle };
                box.Controls.Add(buttons);
                box.Controls.Add(caption);
                int width = buttons.Controls.Cast<Control>().Sum(c => c.Width + c.Margin.Horizontal) + 8;
                box.Width = Math.Max(width, TextRenderer.MeasureText(group.Text, Font).Width + 16);
                _groups.Controls.Add(box);
            }
        }
    }

    /// <summary>The form's status bar: the captions of its item links, left to right.</summary>
    public class RibbonStatusBar : Control
    {
        private readonly FlowLayoutPanel _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };

        public RibbonStatusBar()
        {
            Dock = DockStyle.Bottom;
            Height = 24;
            Controls.Add(_panel);
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            foreach (Control c in _panel.Controls.Cast<Control>().ToList()) c.Dispose();
            _panel.Controls.Clear();
            foreach (var item in ItemLinks)
                _panel.Controls.Add(BarItemViews.Create(item, false));
        }
    }

    /// <summary>A form with a ribbon at the top and a status bar at the bottom.</summary>
    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
    }
}
