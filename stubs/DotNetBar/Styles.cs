// Stand-in for the DevComponents DotNetBar library: the style enums and the plain holders of the
// style settings that the forms set (style manager, tooltips, colour tables, combo items). They
// keep what is set; the controls of this stand-in draw with Windows Forms' own look.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevComponents.DotNetBar
{
    public enum eBarType { Toolbar, MenuBar, StatusBar }
    public enum eBorderType { None, SingleLine, Raised }
    public enum eButtonColor { Office2007WithBackground, BlueWithBackground }
    public enum eColorSchemePart { None, PanelBackground, PanelBackground2, PanelBorder, PanelText }
    public enum eCornerType { Inherit, Square, Rounded }
    public enum eDotNetBarStyle { Office2010, StyleManagerControlled }
    public enum eItemAlignment { Near, Center, Far }
    public enum eProgressBarItemColor { Normal, Paused, Error }
    public enum eStyle { Windows7Blue }
    public enum eStyleBackgroundImage { Stretch, TopMarginCenter }
    public enum eStyleBorderType { None, Solid }
    public enum eStyleTextAlignment { Near, Center, Far }
    public enum eSuperTabStyle { Office2007, Office2010BackstageBlue }
    public enum eTabStripAlignment { Top, Bottom }
    public enum eWizardButtonState { Auto, True, False }
    public enum eWizardStyle { Default, VistaAero }
    public enum eWizardTitleImageAlignment { Left, Right }
    public enum ImageAlignment { NotSet, TopLeft }
    public enum eShortcut { None = 0, AltF4 = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4 }

    public class ElementStyle
    {
        public eCornerType CornerType { get; set; }
        public Color BackColor { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public Color BorderBottomColor { get; set; }
        public int BorderBottomWidth { get; set; }
        public Color BorderColor { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
        public Image BackgroundImage { get; set; }
        public eStyleBackgroundImage BackgroundImagePosition { get; set; }
    }

    public class ColorEx
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    public class ItemStyle
    {
        public StringAlignment Alignment { get; set; }
        public ColorEx BackColor1 { get; } = new ColorEx();
        public ColorEx BackColor2 { get; } = new ColorEx();
        public ColorEx BorderColor { get; } = new ColorEx();
        public ColorEx ForeColor { get; } = new ColorEx();
        public eBorderType Border { get; set; }
        public int GradientAngle { get; set; }
    }

    public class StyleManager : Component
    {
        public StyleManager(IContainer container)
        {
            container.Add(this);
        }

        public Color ManagerColorTint { get; set; }
        public eStyle ManagerStyle { get; set; }
        public Metro.ColorTables.MetroColorGeneratorParameters MetroColorParameters { get; set; }
    }

    public class SuperTooltipInfo
    {
        public string HeaderText { get; set; }
        public string BodyText { get; set; }
    }

    /// <summary>
    /// Keeps the tooltip given to each component; a control's tooltip text shows on hover.
    /// </summary>
    public class SuperTooltip : Component
    {
        private readonly Dictionary<IComponent, SuperTooltipInfo> infos = new Dictionary<IComponent, SuperTooltipInfo>();
        private readonly System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();

        public string LicenseKey { get; set; }

        public void SetSuperTooltip(IComponent component, SuperTooltipInfo info)
        {
            infos[component] = info;
            System.Windows.Forms.Control control = component as System.Windows.Forms.Control;
            if (control != null && info != null)
                toolTip.SetToolTip(control, info.BodyText);
        }

    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    public struct MetroColorGeneratorParameters
    {
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor)
        {
            CanvasColor = canvasColor;
            BaseColor = baseColor;
        }

        public Color CanvasColor { get; private set; }
        public Color BaseColor { get; private set; }
    }
}

namespace DevComponents.Editors
{
    public class ComboItem : Component
    {
        public string Text { get; set; }
    }
}
