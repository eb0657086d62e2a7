// Stand-in for the DevComponents DotNetBar library: the plain controls the forms use, on their
// Windows Forms counterparts.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public string Symbol { get; set; }
    }

    public class LabelX : Label
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public eDotNetBarStyle Style { get; set; }
    }

    /// <summary>
    /// A panel that also shows its Text, inside its Padding.
    /// </summary>
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            ResizeRedraw = true;
        }

        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public bool MarkupUsesStyleAlignment { get; set; }
        public ItemStyle Style { get; } = new ItemStyle();

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle area = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            TextRenderer.DrawText(e.Graphics, Text, Font, area, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter);
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>
    /// A progress bar from 0 to 100 that shows its Text and takes its colour from ColorTable.
    /// </summary>
    public class ProgressBarX : Control
    {
        private int value;
        private eProgressBarItemColor colorTable;

        public ProgressBarX()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public eDotNetBarStyle Style { get; set; }
        public bool TextVisible { get; set; }

        public int Value
        {
            get { return value; }
            set { this.value = System.Math.Max(0, System.Math.Min(100, value)); Invalidate(); }
        }

        public eProgressBarItemColor ColorTable
        {
            get { return colorTable; }
            set { colorTable = value; Invalidate(); }
        }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color color = colorTable == eProgressBarItemColor.Error ? Color.IndianRed
                        : colorTable == eProgressBarItemColor.Paused ? Color.Gold : Color.LimeGreen;
            e.Graphics.Clear(SystemColors.Window);
            using (Brush brush = new SolidBrush(color))
                e.Graphics.FillRectangle(brush, 0, 0, Width * value / 100, Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            if (TextVisible)
                TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
