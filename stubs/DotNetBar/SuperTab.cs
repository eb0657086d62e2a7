// Stand-in for the DevComponents DotNetBar library: the tab control. Its tabs are buttons on a
// strip along the top; the selected tab's panel fills the rest and the others are hidden.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class SuperTabStripSelectedTabChangedEventArgs : EventArgs
    {
        public SuperTabStripSelectedTabChangedEventArgs(BaseItem oldValue, BaseItem newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public BaseItem OldValue { get; private set; }
        public BaseItem NewValue { get; private set; }
    }

    public class SuperTabItem : BaseItem
    {
        private Icon icon;

        public SuperTabItem() : base(new ToolStripButton())
        {
        }

        public Control AttachedControl { get; set; }
        public bool EnableImageAnimation { get; set; }

        public Image Image
        {
            get { return Item.Image; }
            set { Item.Image = value; }
        }

        public Icon Icon
        {
            get { return icon; }
            set { icon = value; Item.Image = value == null ? null : value.ToBitmap(); }
        }
    }

    public class SuperTabControlPanel : Panel
    {
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public SuperTabItem TabItem { get; set; }
    }

    public class SuperTabControlBox : BaseItem
    {
        public BaseItem MenuBox { get; } = new BaseItem();
        public BaseItem CloseBox { get; } = new BaseItem();
    }

    public class SuperTabControl : Control, ISupportInitialize
    {
        private readonly ToolStrip strip = new ToolStrip();
        private int selectedTabIndex = -1;

        public SuperTabControl()
        {
            strip.GripStyle = ToolStripGripStyle.Hidden;
            strip.RenderMode = ToolStripRenderMode.System;
            strip.Dock = DockStyle.None;
            Controls.Add(strip);
            Tabs = new SubItemsCollection(tab =>
            {
                SuperTabItem tabItem = (SuperTabItem)tab;
                strip.Items.Add(tab.Item);
                tab.Click += (sender, e) => SelectedTab = tabItem;
                ShowSelectedPanel();
            });
        }

        public SubItemsCollection Tabs { get; private set; }
        public SuperTabControlBox ControlBox { get; } = new SuperTabControlBox();
        public Size FixedTabSize { get; set; }
        public ImageAlignment ImageAlignment { get; set; }
        /// <summary>
        /// ReorderTabsEnabled is only stored, and this stub gives no way to drag tabs into a new
        /// order, which DotNetBar allows when it is set.
        /// </summary>
        public bool ReorderTabsEnabled { get; set; }
        /// <summary>
        /// TabAlignment is only stored here, and the strip always sits along the top, whereas in
        /// DotNetBar this property moves the tabs to the chosen side.
        /// </summary>
        public eTabStripAlignment TabAlignment { get; set; }
        public eSuperTabStyle TabStyle { get; set; }
        public eItemAlignment TextAlignment { get; set; }

        public event EventHandler<SuperTabStripSelectedTabChangedEventArgs> SelectedTabChanged;

        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                SuperTabItem old = SelectedTab;
                selectedTabIndex = value;
                ShowSelectedPanel();
                if (old != SelectedTab && SelectedTabChanged != null)
                    SelectedTabChanged(this, new SuperTabStripSelectedTabChangedEventArgs(old, SelectedTab));
            }
        }

        public SuperTabItem SelectedTab
        {
            get { return selectedTabIndex >= 0 && selectedTabIndex < Tabs.Count ? (SuperTabItem)Tabs[selectedTabIndex] : null; }
            set { SelectedTabIndex = Tabs.IndexOf(value); }
        }

        private void ShowSelectedPanel()
        {
            foreach (SuperTabItem tab in Tabs)
            {
                ((ToolStripButton)tab.Item).Checked = tab == SelectedTab;
                if (tab.AttachedControl != null)
                    tab.AttachedControl.Visible = tab == SelectedTab;
            }
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            strip.SetBounds(0, 0, Width, strip.PreferredSize.Height);
            foreach (Control control in Controls)
                if (control != strip)
                    control.SetBounds(0, strip.Height, Width, Height - strip.Height);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            ShowSelectedPanel();
        }
    }
}
