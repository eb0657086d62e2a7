// Stand-in for the DevComponents DotNetBar library: bar items and the bars that show them. Each
// item keeps a Windows Forms ToolStripItem that shows its text, image and sub-items and raises its
// Click; a bar shows its items on a ToolStrip.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Items in order; each added item is handed to the owner, which shows it.
    /// </summary>
    public class SubItemsCollection : Collection<BaseItem>
    {
        private readonly Action<BaseItem> added;

        public SubItemsCollection(Action<BaseItem> added)
        {
            this.added = added;
        }

        public void AddRange(BaseItem[] items)
        {
            foreach (BaseItem item in items)
                Add(item);
        }

        protected override void InsertItem(int index, BaseItem item)
        {
            base.InsertItem(index, item);
            added(item);
        }
    }

    public class BaseItem : Component
    {
        private bool visible = true;

        public BaseItem() : this(new ToolStripMenuItem())
        {
        }

        protected BaseItem(ToolStripItem item)
        {
            Item = item;
            Item.Click += (sender, e) => OnClick(e);
            SubItems = new SubItemsCollection(sub =>
            {
                ToolStripMenuItem menu = Item as ToolStripMenuItem;
                if (menu == null)
                    return;
                if (sub.BeginGroup && menu.DropDownItems.Count > 0)
                    menu.DropDownItems.Add(new ToolStripSeparator());
                menu.DropDownItems.Add(sub.Item);
            });
        }

        /// <summary>
        /// What shows the item on a bar or in a menu.
        /// </summary>
        public ToolStripItem Item { get; private set; }

        public SubItemsCollection SubItems { get; private set; }

        public string Name { get; set; }
        public object Tag { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public object CommandParameter { get; set; }
        public string Tooltip { get; set; }
        public bool BeginGroup { get; set; }
        public bool GlobalItem { get; set; }
        public eItemAlignment ItemAlignment { get; set; }

        public string Text
        {
            get { return Item.Text; }
            set { Item.Text = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; Item.Available = value; }
        }

        public bool Enabled
        {
            get { return Item.Enabled; }
            set { Item.Enabled = value; }
        }

        /// <summary>
        /// True on a thread other than that of the bar or menu that shows the item.
        /// </summary>
        public bool InvokeRequired
        {
            get { return Item.Owner != null && Item.Owner.InvokeRequired; }
        }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }
    }

    public class ButtonItem : BaseItem
    {
        public ButtonItem()
        {
            Shortcuts = new ShortcutsCollection(this);
        }

        public ShortcutsCollection Shortcuts { get; private set; }
        public bool SplitButton { get; set; }
        public string Symbol { get; set; }
        public float SymbolSize { get; set; }

        public class ShortcutsCollection : Collection<eShortcut>
        {
            private readonly ButtonItem owner;

            public ShortcutsCollection(ButtonItem owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, eShortcut item)
            {
                base.InsertItem(index, item);
                ((ToolStripMenuItem)owner.Item).ShortcutKeys = (Keys)item;
            }
        }
    }

    public class LabelItem : BaseItem
    {
        private Icon icon;

        public LabelItem() : base(new ToolStripStatusLabel())
        {
        }

        public eBorderType BorderType
        {
            get { return ((ToolStripStatusLabel)Item).BorderSides == ToolStripStatusLabelBorderSides.None ? eBorderType.None : eBorderType.Raised; }
            set
            {
                ToolStripStatusLabel label = (ToolStripStatusLabel)Item;
                label.BorderSides = value == eBorderType.None ? ToolStripStatusLabelBorderSides.None : ToolStripStatusLabelBorderSides.All;
                label.BorderStyle = Border3DStyle.Raised;
            }
        }

        public Color BackColor
        {
            get { return Item.BackColor; }
            set { Item.BackColor = value; }
        }

        public Icon Icon
        {
            get { return icon; }
            set { icon = value; Item.Image = value == null ? null : value.ToBitmap(); }
        }
    }

    /// <summary>
    /// A menu or status bar: its items stand on a ToolStrip that fills the bar.
    /// </summary>
    public class Bar : Control, ISupportInitialize
    {
        private readonly ToolStrip strip = new ToolStrip();

        public Bar()
        {
            strip.Dock = DockStyle.Fill;
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.RenderMode = ToolStripRenderMode.System;
            Controls.Add(strip);
            Items = new SubItemsCollection(item =>
            {
                if (item.BeginGroup && strip.Items.Count > 0)
                    strip.Items.Add(new ToolStripSeparator());
                strip.Items.Add(item.Item);
            });
        }

        public SubItemsCollection Items { get; private set; }
        public bool AntiAlias { get; set; }
        public eBarType BarType { get; set; }
        public bool FadeEffect { get; set; }
        public int ItemSpacing { get; set; }
        public bool Stretch { get; set; }
        public bool MenuBar { get; set; }
        public eDotNetBarStyle Style { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
