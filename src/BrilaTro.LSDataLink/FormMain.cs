/*
 * Runs the main window: it keeps the list of known Bluetooth meters, lets the user pick one, and
 * downloads its readings into one CSV file per device. Known devices live in the BTDeviceList
 * setting as comma-separated "address,id,type,firmware,last connection" entries, and
 * RecentBTDeviceAddress picks the one that slBluetoothDevice wraps; the grid, the status bar and
 * InitBTDevice all rebuild from these settings. A download starts in ReceiveMData and continues
 * through state events in slBluetoothDevice_BTStateChanged. actionAfterConnect carries the request
 * between those events, and connectError links a failed connect to the later completion event.
 * WriteCSVFile appends only records whose ID the file does not yet hold.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrilaTro.LSDataLink.Communication;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using System.IO;
using System.Diagnostics;
using BrilaTro.LSDataLink.Resources;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using BrilaTro.Tools;
using BrilaTro.LSDataLink.Data;

namespace BrilaTro.LSDataLink
{
    /// <summary>
    /// Hauptprogramm
    /// </summary>
    public class FormMain : System.Windows.Forms.Form
    {
        // Variablendeklaration
        #region Variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.StyleManager styleManager1;
        private DevComponents.DotNetBar.ButtonX buttonXBTDeviceSearch;
        private DevComponents.DotNetBar.ButtonX buttonXClearList;
        private DevComponents.DotNetBar.SuperTabControl superTabControl1;
        private DevComponents.DotNetBar.SuperTabControlPanel superTabControlPanel1;
        private DevComponents.DotNetBar.SuperTabItem superTabItemDeviceManagement;
        private DevComponents.DotNetBar.SuperTabControlPanel superTabControlPanel2;
        private DevComponents.DotNetBar.SuperTabItem superTabItemDataManagement;
        /// <summary>
        /// The code reads this grid's cells by index, in the order UpdateSuperGrid fills its rows:
        /// column 1 holds the address string, column 4 the last-connection text and column 5 the
        /// virtual-port checkbox.
        /// </summary>
        private DevComponents.DotNetBar.SuperGrid.SuperGridControl superGridControlDeviceList;
        private DevComponents.DotNetBar.Bar bar1;
        private DevComponents.DotNetBar.ButtonX buttonXSelectExportDirectory;
        private DevComponents.DotNetBar.ButtonX buttonXReceiveMData;
        private DevComponents.DotNetBar.LabelItem labelItem1;
        private DevComponents.DotNetBar.LabelItem labelItem2;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.Controls.ProgressBarX progressBarX1;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.ButtonX buttonXOpenExportFile;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevComponents.DotNetBar.Bar bar2;
        private DevComponents.DotNetBar.ButtonItem buttonItemFile;
        private DevComponents.DotNetBar.ButtonItem buttonItemExit;
        private DevComponents.DotNetBar.ButtonItem buttonItemHelp;
        private DevComponents.DotNetBar.ButtonItem buttonItem2;
        private DevComponents.DotNetBar.ButtonItem buttonItemWebSite;
        private DevComponents.DotNetBar.ButtonItem buttonItemAbout;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.ButtonItem buttonItemExtras;
        private DevComponents.DotNetBar.ButtonItem buttonItemResetPairingList;
        private DevComponents.DotNetBar.LabelX labelXExportPath;
        private DevComponents.DotNetBar.SuperTooltip superTooltip1;
        private DevComponents.Editors.ComboItem comboItemGerman;
        private DevComponents.Editors.ComboItem comboItemEnglisch;
        /// <summary>
        /// Bluetoothdeviceinstanz 
        /// </summary>
        internal BrilaTroBluetoothDevice slBluetoothDevice { get; set; }
        /// <summary>
        /// Flag für Bluetoothdeviceerkennung
        /// </summary>
        internal bool isBluetoothDeviceAvailable = false;
        /// <summary>
        /// Connectionfehler
        /// </summary>
        internal bool connectError = false;
        internal System.Resources.ResourceManager LocRM;
        private Queue<BrilaTroDeviceInfo> checkList = new Queue<BrilaTroDeviceInfo>();
        #endregion Variables

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; slBluetoothDevice is stopped in
            // FormMain_FormClosed instead.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a device-list tab and a data-transfer tab, a status bar and a menu
        /// bar. In the status bar, labelItem1 shows the device and its connection colour and
        /// labelItem2 the interface icon. Every Click and tab-change handler below is wired here,
        /// and the Extras menu starts hidden until the constructor decides otherwise.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn1 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn2 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn3 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn4 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn5 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            DevComponents.DotNetBar.SuperGrid.GridColumn gridColumn6 = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            this.styleManager1 = new DevComponents.DotNetBar.StyleManager(this.components);
            this.buttonXBTDeviceSearch = new DevComponents.DotNetBar.ButtonX();
            this.buttonXClearList = new DevComponents.DotNetBar.ButtonX();
            this.superTabControl1 = new DevComponents.DotNetBar.SuperTabControl();
            this.superTabControlPanel1 = new DevComponents.DotNetBar.SuperTabControlPanel();
            this.superGridControlDeviceList = new DevComponents.DotNetBar.SuperGrid.SuperGridControl();
            this.superTabItemDeviceManagement = new DevComponents.DotNetBar.SuperTabItem();
            this.superTabControlPanel2 = new DevComponents.DotNetBar.SuperTabControlPanel();
            this.labelXExportPath = new DevComponents.DotNetBar.LabelX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.progressBarX1 = new DevComponents.DotNetBar.Controls.ProgressBarX();
            this.buttonXOpenExportFile = new DevComponents.DotNetBar.ButtonX();
            this.buttonXSelectExportDirectory = new DevComponents.DotNetBar.ButtonX();
            this.buttonXReceiveMData = new DevComponents.DotNetBar.ButtonX();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.superTabItemDataManagement = new DevComponents.DotNetBar.SuperTabItem();
            this.bar1 = new DevComponents.DotNetBar.Bar();
            this.labelItem1 = new DevComponents.DotNetBar.LabelItem();
            this.labelItem2 = new DevComponents.DotNetBar.LabelItem();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.bar2 = new DevComponents.DotNetBar.Bar();
            this.buttonItemFile = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemExit = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemExtras = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemResetPairingList = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemHelp = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemWebSite = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItemAbout = new DevComponents.DotNetBar.ButtonItem();
            this.comboItemGerman = new DevComponents.Editors.ComboItem();
            this.comboItemEnglisch = new DevComponents.Editors.ComboItem();
            this.superTooltip1 = new DevComponents.DotNetBar.SuperTooltip();
            ((System.ComponentModel.ISupportInitialize)(this.superTabControl1)).BeginInit();
            this.superTabControl1.SuspendLayout();
            this.superTabControlPanel1.SuspendLayout();
            this.superTabControlPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).BeginInit();
            this.panelEx1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar2)).BeginInit();
            this.SuspendLayout();
            // 
            // styleManager1
            // 
            this.styleManager1.ManagerColorTint = System.Drawing.Color.Gainsboro;
            this.styleManager1.ManagerStyle = DevComponents.DotNetBar.eStyle.Windows7Blue;
            this.styleManager1.MetroColorParameters = new DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.FromArgb(43, 87, 154));
            // 
            // buttonXBTDeviceSearch
            // 
            resources.ApplyResources(this.buttonXBTDeviceSearch, "buttonXBTDeviceSearch");
            this.buttonXBTDeviceSearch.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXBTDeviceSearch.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.buttonXBTDeviceSearch.Name = "buttonXBTDeviceSearch";
            this.buttonXBTDeviceSearch.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.buttonXBTDeviceSearch, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonXBTDeviceSearch.SuperTooltip"))));
            this.buttonXBTDeviceSearch.Symbol = "\uF055";
            this.buttonXBTDeviceSearch.Click += new System.EventHandler(this.buttonXBTDeviceSearch_Click);
            // 
            // buttonXClearList
            // 
            resources.ApplyResources(this.buttonXClearList, "buttonXClearList");
            this.buttonXClearList.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXClearList.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.buttonXClearList.Name = "buttonXClearList";
            this.buttonXClearList.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.buttonXClearList, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonXClearList.SuperTooltip"))));
            this.buttonXClearList.Symbol = "\uF014";
            this.buttonXClearList.Click += new System.EventHandler(this.buttonXClearList_Click);
            // 
            // superTabControl1
            // 
            resources.ApplyResources(this.superTabControl1, "superTabControl1");
            this.superTabControl1.ControlBox.Category = resources.GetString("superTabControl1.ControlBox.Category");
            this.superTabControl1.ControlBox.CloseBox.Category = resources.GetString("superTabControl1.ControlBox.CloseBox.Category");
            this.superTabControl1.ControlBox.CloseBox.CommandParameter = resources.GetObject("superTabControl1.ControlBox.CloseBox.CommandParameter");
            this.superTabControl1.ControlBox.CloseBox.Description = resources.GetString("superTabControl1.ControlBox.CloseBox.Description");
            this.superTabControl1.ControlBox.CloseBox.Name = "";
            this.superTabControl1.ControlBox.CloseBox.Tag = resources.GetString("superTabControl1.ControlBox.CloseBox.Tag");
            this.superTabControl1.ControlBox.CloseBox.Text = resources.GetString("superTabControl1.ControlBox.CloseBox.Text");
            this.superTabControl1.ControlBox.CloseBox.Tooltip = resources.GetString("superTabControl1.ControlBox.CloseBox.Tooltip");
            this.superTabControl1.ControlBox.CommandParameter = resources.GetObject("superTabControl1.ControlBox.CommandParameter");
            this.superTabControl1.ControlBox.Description = resources.GetString("superTabControl1.ControlBox.Description");
            this.superTabControl1.ControlBox.MenuBox.Category = resources.GetString("superTabControl1.ControlBox.MenuBox.Category");
            this.superTabControl1.ControlBox.MenuBox.CommandParameter = resources.GetObject("superTabControl1.ControlBox.MenuBox.CommandParameter");
            this.superTabControl1.ControlBox.MenuBox.Description = resources.GetString("superTabControl1.ControlBox.MenuBox.Description");
            this.superTabControl1.ControlBox.MenuBox.Name = "";
            this.superTabControl1.ControlBox.MenuBox.Tag = resources.GetString("superTabControl1.ControlBox.MenuBox.Tag");
            this.superTabControl1.ControlBox.MenuBox.Text = resources.GetString("superTabControl1.ControlBox.MenuBox.Text");
            this.superTabControl1.ControlBox.MenuBox.Tooltip = resources.GetString("superTabControl1.ControlBox.MenuBox.Tooltip");
            this.superTabControl1.ControlBox.Name = "";
            this.superTabControl1.ControlBox.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.superTabControl1.ControlBox.MenuBox,
            this.superTabControl1.ControlBox.CloseBox});
            this.superTabControl1.ControlBox.Tag = resources.GetString("superTabControl1.ControlBox.Tag");
            this.superTabControl1.ControlBox.Text = resources.GetString("superTabControl1.ControlBox.Text");
            this.superTabControl1.ControlBox.Tooltip = resources.GetString("superTabControl1.ControlBox.Tooltip");
            this.superTabControl1.ControlBox.Visible = false;
            this.superTabControl1.Controls.Add(this.superTabControlPanel1);
            this.superTabControl1.Controls.Add(this.superTabControlPanel2);
            this.superTabControl1.FixedTabSize = new System.Drawing.Size(110, 0);
            this.superTabControl1.ImageAlignment = DevComponents.DotNetBar.ImageAlignment.TopLeft;
            this.superTabControl1.Name = "superTabControl1";
            this.superTabControl1.ReorderTabsEnabled = false;
            this.superTabControl1.SelectedTabIndex = 0;
            this.superTooltip1.SetSuperTooltip(this.superTabControl1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superTabControl1.SuperTooltip"))));
            this.superTabControl1.TabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
            this.superTabControl1.Tabs.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.superTabItemDeviceManagement,
            this.superTabItemDataManagement});
            this.superTabControl1.TabStyle = DevComponents.DotNetBar.eSuperTabStyle.Office2010BackstageBlue;
            this.superTabControl1.TextAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.superTabControl1.SelectedTabChanged += new System.EventHandler<DevComponents.DotNetBar.SuperTabStripSelectedTabChangedEventArgs>(this.superTabControl1_SelectedTabChanged);
            // 
            // superTabControlPanel1
            // 
            resources.ApplyResources(this.superTabControlPanel1, "superTabControlPanel1");
            this.superTabControlPanel1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTabControlPanel1.Controls.Add(this.superGridControlDeviceList);
            this.superTabControlPanel1.Controls.Add(this.buttonXClearList);
            this.superTabControlPanel1.Controls.Add(this.buttonXBTDeviceSearch);
            this.superTabControlPanel1.Name = "superTabControlPanel1";
            this.superTooltip1.SetSuperTooltip(this.superTabControlPanel1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superTabControlPanel1.SuperTooltip"))));
            this.superTabControlPanel1.TabItem = this.superTabItemDeviceManagement;
            // 
            // superGridControlDeviceList
            // 
            resources.ApplyResources(this.superGridControlDeviceList, "superGridControlDeviceList");
            this.superGridControlDeviceList.DefaultVisualStyles.ColumnHeaderStyles.Default.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.superGridControlDeviceList.FilterExprColors.SysFunction = System.Drawing.Color.DarkRed;
            this.superGridControlDeviceList.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            this.superGridControlDeviceList.Name = "superGridControlDeviceList";
            this.superGridControlDeviceList.PrimaryGrid.Caption.Text = "Geräteliste";
            this.superGridControlDeviceList.PrimaryGrid.ColumnAutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn1.AllowEdit = false;
            gridColumn1.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn1.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            gridColumn1.FillWeight = 75;
            resources.ApplyResources(gridColumn1, "gridColumn1");
            gridColumn1.Name = "";
            gridColumn1.ReadOnly = true;
            gridColumn2.AllowEdit = false;
            gridColumn2.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn2.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            gridColumn2.FillWeight = 75;
            resources.ApplyResources(gridColumn2, "gridColumn2");
            gridColumn2.Name = "";
            gridColumn2.ReadOnly = true;
            gridColumn3.AllowEdit = false;
            gridColumn3.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn3.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            resources.ApplyResources(gridColumn3, "gridColumn3");
            gridColumn3.Name = "";
            gridColumn3.ReadOnly = true;
            gridColumn4.AllowEdit = false;
            gridColumn4.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn4.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            gridColumn4.FillWeight = 50;
            resources.ApplyResources(gridColumn4, "gridColumn4");
            gridColumn4.Name = "";
            gridColumn4.ReadOnly = true;
            gridColumn5.AllowEdit = false;
            gridColumn5.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn5.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            resources.ApplyResources(gridColumn5, "gridColumn5");
            gridColumn5.Name = "";
            gridColumn5.ReadOnly = true;
            gridColumn6.AutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
            gridColumn6.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;
            gridColumn6.EditorType = typeof(DevComponents.DotNetBar.SuperGrid.GridCheckBoxXEditControl);
            resources.ApplyResources(gridColumn6, "gridColumn6");
            gridColumn6.Name = "";
            gridColumn6.RenderType = typeof(DevComponents.DotNetBar.SuperGrid.GridCheckBoxXEditControl);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn1);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn2);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn3);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn4);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn5);
            this.superGridControlDeviceList.PrimaryGrid.Columns.Add(gridColumn6);
            this.superGridControlDeviceList.PrimaryGrid.InitialActiveRow = DevComponents.DotNetBar.SuperGrid.RelativeRow.None;
            this.superGridControlDeviceList.PrimaryGrid.InitialSelection = DevComponents.DotNetBar.SuperGrid.RelativeSelection.Row;
            this.superGridControlDeviceList.PrimaryGrid.MultiSelect = false;
            this.superGridControlDeviceList.PrimaryGrid.SelectionGranularity = DevComponents.DotNetBar.SuperGrid.SelectionGranularity.Row;
            this.superGridControlDeviceList.PrimaryGrid.ShowRowHeaders = false;
            this.superGridControlDeviceList.PrimaryGrid.Title.Text = "Gefundene Geräte";
            this.superGridControlDeviceList.PrimaryGrid.Title.Visible = false;
            this.superTooltip1.SetSuperTooltip(this.superGridControlDeviceList, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superGridControlDeviceList.SuperTooltip"))));
            this.superGridControlDeviceList.CellMouseUp += new System.EventHandler<DevComponents.DotNetBar.SuperGrid.GridCellMouseEventArgs>(this.superGridControlDeviceList_CellMouseUp);
            this.superGridControlDeviceList.Click += new System.EventHandler(this.superGridControlDeviceList_Click);
            // 
            // superTabItemDeviceManagement
            // 
            this.superTabItemDeviceManagement.AttachedControl = this.superTabControlPanel1;
            resources.ApplyResources(this.superTabItemDeviceManagement, "superTabItemDeviceManagement");
            this.superTabItemDeviceManagement.EnableImageAnimation = true;
            this.superTabItemDeviceManagement.GlobalItem = false;
            this.superTabItemDeviceManagement.Icon = ((System.Drawing.Icon)(resources.GetObject("superTabItemDeviceManagement.Icon")));
            this.superTabItemDeviceManagement.Name = "superTabItemDeviceManagement";
            this.superTooltip1.SetSuperTooltip(this.superTabItemDeviceManagement, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superTabItemDeviceManagement.SuperTooltip"))));
            // 
            // superTabControlPanel2
            // 
            resources.ApplyResources(this.superTabControlPanel2, "superTabControlPanel2");
            this.superTabControlPanel2.Controls.Add(this.labelXExportPath);
            this.superTabControlPanel2.Controls.Add(this.labelX2);
            this.superTabControlPanel2.Controls.Add(this.progressBarX1);
            this.superTabControlPanel2.Controls.Add(this.buttonXOpenExportFile);
            this.superTabControlPanel2.Controls.Add(this.buttonXSelectExportDirectory);
            this.superTabControlPanel2.Controls.Add(this.buttonXReceiveMData);
            this.superTabControlPanel2.Controls.Add(this.labelX1);
            this.superTabControlPanel2.Name = "superTabControlPanel2";
            this.superTooltip1.SetSuperTooltip(this.superTabControlPanel2, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superTabControlPanel2.SuperTooltip"))));
            this.superTabControlPanel2.TabItem = this.superTabItemDataManagement;
            // 
            // labelXExportPath
            // 
            resources.ApplyResources(this.labelXExportPath, "labelXExportPath");
            this.labelXExportPath.BackColor = System.Drawing.SystemColors.Control;
            this.labelXExportPath.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelXExportPath.Name = "labelXExportPath";
            this.labelXExportPath.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.labelXExportPath, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("labelXExportPath.SuperTooltip"))));
            // 
            // labelX2
            // 
            resources.ApplyResources(this.labelX2, "labelX2");
            this.labelX2.BackColor = System.Drawing.Color.Transparent;
            this.labelX2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelX2.Name = "labelX2";
            this.labelX2.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.labelX2, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("labelX2.SuperTooltip"))));
            // 
            // progressBarX1
            // 
            resources.ApplyResources(this.progressBarX1, "progressBarX1");
            this.progressBarX1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.progressBarX1.Name = "progressBarX1";
            this.progressBarX1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.progressBarX1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("progressBarX1.SuperTooltip"))));
            this.progressBarX1.TextVisible = true;
            // 
            // buttonXOpenExportFile
            // 
            resources.ApplyResources(this.buttonXOpenExportFile, "buttonXOpenExportFile");
            this.buttonXOpenExportFile.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXOpenExportFile.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.buttonXOpenExportFile.Name = "buttonXOpenExportFile";
            this.buttonXOpenExportFile.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.buttonXOpenExportFile, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonXOpenExportFile.SuperTooltip"))));
            this.buttonXOpenExportFile.Symbol = "\uF0CE";
            this.buttonXOpenExportFile.Click += new System.EventHandler(this.buttonXOpenExportFile_Click);
            // 
            // buttonXSelectExportDirectory
            // 
            resources.ApplyResources(this.buttonXSelectExportDirectory, "buttonXSelectExportDirectory");
            this.buttonXSelectExportDirectory.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXSelectExportDirectory.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.buttonXSelectExportDirectory.Name = "buttonXSelectExportDirectory";
            this.buttonXSelectExportDirectory.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.buttonXSelectExportDirectory, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonXSelectExportDirectory.SuperTooltip"))));
            this.buttonXSelectExportDirectory.Symbol = "\uF07B";
            this.buttonXSelectExportDirectory.Click += new System.EventHandler(this.buttonXSelectExportDirectory_Click);
            // 
            // buttonXReceiveMData
            // 
            resources.ApplyResources(this.buttonXReceiveMData, "buttonXReceiveMData");
            this.buttonXReceiveMData.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXReceiveMData.ColorTable = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
            this.buttonXReceiveMData.Name = "buttonXReceiveMData";
            this.buttonXReceiveMData.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.buttonXReceiveMData, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonXReceiveMData.SuperTooltip"))));
            this.buttonXReceiveMData.Symbol = "\uF019";
            this.buttonXReceiveMData.Click += new System.EventHandler(this.buttonXReceiveMData_Click);
            // 
            // labelX1
            // 
            resources.ApplyResources(this.labelX1, "labelX1");
            this.labelX1.BackColor = System.Drawing.Color.Transparent;
            this.labelX1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelX1.Name = "labelX1";
            this.labelX1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.labelX1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("labelX1.SuperTooltip"))));
            // 
            // superTabItemDataManagement
            // 
            this.superTabItemDataManagement.AttachedControl = this.superTabControlPanel2;
            resources.ApplyResources(this.superTabItemDataManagement, "superTabItemDataManagement");
            this.superTabItemDataManagement.GlobalItem = false;
            this.superTabItemDataManagement.Image = global::BrilaTro.LSDataLink.Properties.Resources.Table_32;
            this.superTabItemDataManagement.Name = "superTabItemDataManagement";
            this.superTooltip1.SetSuperTooltip(this.superTabItemDataManagement, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("superTabItemDataManagement.SuperTooltip"))));
            // 
            // bar1
            // 
            resources.ApplyResources(this.bar1, "bar1");
            this.bar1.AntiAlias = true;
            this.bar1.BarType = DevComponents.DotNetBar.eBarType.StatusBar;
            this.bar1.FadeEffect = true;
            this.bar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labelItem1,
            this.labelItem2});
            this.bar1.ItemSpacing = 1;
            this.bar1.Name = "bar1";
            this.bar1.Stretch = true;
            this.bar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.bar1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("bar1.SuperTooltip"))));
            this.bar1.TabStop = false;
            // 
            // labelItem1
            // 
            this.labelItem1.BorderType = DevComponents.DotNetBar.eBorderType.Raised;
            resources.ApplyResources(this.labelItem1, "labelItem1");
            this.labelItem1.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.labelItem1.Name = "labelItem1";
            this.superTooltip1.SetSuperTooltip(this.labelItem1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("labelItem1.SuperTooltip"))));
            // 
            // labelItem2
            // 
            resources.ApplyResources(this.labelItem2, "labelItem2");
            this.labelItem2.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.labelItem2.Name = "labelItem2";
            this.superTooltip1.SetSuperTooltip(this.labelItem2, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("labelItem2.SuperTooltip"))));
            // 
            // folderBrowserDialog1
            // 
            resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
            // 
            // panelEx1
            // 
            resources.ApplyResources(this.panelEx1, "panelEx1");
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.panelEx1.Controls.Add(this.pictureBox1);
            this.panelEx1.MarkupUsesStyleAlignment = true;
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx1.Style.GradientAngle = 90;
            this.superTooltip1.SetSuperTooltip(this.panelEx1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("panelEx1.SuperTooltip"))));
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Name = "pictureBox1";
            this.superTooltip1.SetSuperTooltip(this.pictureBox1, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("pictureBox1.SuperTooltip"))));
            this.pictureBox1.TabStop = false;
            // 
            // bar2
            // 
            resources.ApplyResources(this.bar2, "bar2");
            this.bar2.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
            this.bar2.AntiAlias = true;
            this.bar2.BarType = DevComponents.DotNetBar.eBarType.MenuBar;
            this.bar2.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItemFile,
            this.buttonItemExtras,
            this.buttonItemHelp});
            this.bar2.MenuBar = true;
            this.bar2.Name = "bar2";
            this.bar2.Stretch = true;
            this.bar2.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.superTooltip1.SetSuperTooltip(this.bar2, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("bar2.SuperTooltip"))));
            this.bar2.TabStop = false;
            // 
            // buttonItemFile
            // 
            resources.ApplyResources(this.buttonItemFile, "buttonItemFile");
            this.buttonItemFile.Name = "buttonItemFile";
            this.buttonItemFile.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItemExit});
            this.superTooltip1.SetSuperTooltip(this.buttonItemFile, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemFile.SuperTooltip"))));
            // 
            // buttonItemExit
            // 
            resources.ApplyResources(this.buttonItemExit, "buttonItemExit");
            this.buttonItemExit.Name = "buttonItemExit";
            this.buttonItemExit.Shortcuts.Add(DevComponents.DotNetBar.eShortcut.AltF4);
            this.superTooltip1.SetSuperTooltip(this.buttonItemExit, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemExit.SuperTooltip"))));
            this.buttonItemExit.Click += new System.EventHandler(this.buttonItemExit_Click);
            // 
            // buttonItemExtras
            // 
            resources.ApplyResources(this.buttonItemExtras, "buttonItemExtras");
            this.buttonItemExtras.Name = "buttonItemExtras";
            this.buttonItemExtras.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItemResetPairingList});
            this.superTooltip1.SetSuperTooltip(this.buttonItemExtras, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemExtras.SuperTooltip"))));
            this.buttonItemExtras.Visible = false;
            // 
            // buttonItemResetPairingList
            // 
            resources.ApplyResources(this.buttonItemResetPairingList, "buttonItemResetPairingList");
            this.buttonItemResetPairingList.BeginGroup = true;
            this.buttonItemResetPairingList.Name = "buttonItemResetPairingList";
            this.superTooltip1.SetSuperTooltip(this.buttonItemResetPairingList, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemResetPairingList.SuperTooltip"))));
            this.buttonItemResetPairingList.Click += new System.EventHandler(this.buttonItemResetPairingList_Click);
            // 
            // buttonItemHelp
            // 
            resources.ApplyResources(this.buttonItemHelp, "buttonItemHelp");
            this.buttonItemHelp.Name = "buttonItemHelp";
            this.buttonItemHelp.SplitButton = true;
            this.buttonItemHelp.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem2,
            this.buttonItemWebSite,
            this.buttonItemAbout});
            this.superTooltip1.SetSuperTooltip(this.buttonItemHelp, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemHelp.SuperTooltip"))));
            // 
            // buttonItem2
            // 
            resources.ApplyResources(this.buttonItem2, "buttonItem2");
            this.buttonItem2.Enabled = false;
            this.buttonItem2.Name = "buttonItem2";
            this.superTooltip1.SetSuperTooltip(this.buttonItem2, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItem2.SuperTooltip"))));
            this.buttonItem2.Symbol = "\uF059";
            this.buttonItem2.SymbolSize = 16F;
            this.buttonItem2.Visible = false;
            // 
            // buttonItemWebSite
            // 
            resources.ApplyResources(this.buttonItemWebSite, "buttonItemWebSite");
            this.buttonItemWebSite.Name = "buttonItemWebSite";
            this.superTooltip1.SetSuperTooltip(this.buttonItemWebSite, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemWebSite.SuperTooltip"))));
            this.buttonItemWebSite.Symbol = "\uF0AC";
            this.buttonItemWebSite.SymbolSize = 16F;
            this.buttonItemWebSite.Click += new System.EventHandler(this.buttonItemWebSite_Click);
            // 
            // buttonItemAbout
            // 
            resources.ApplyResources(this.buttonItemAbout, "buttonItemAbout");
            this.buttonItemAbout.BeginGroup = true;
            this.buttonItemAbout.Name = "buttonItemAbout";
            this.superTooltip1.SetSuperTooltip(this.buttonItemAbout, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("buttonItemAbout.SuperTooltip"))));
            this.buttonItemAbout.Symbol = "\uF05A";
            this.buttonItemAbout.SymbolSize = 16F;
            this.buttonItemAbout.Click += new System.EventHandler(this.buttonItemAbout_Click);
            // 
            // comboItemGerman
            // 
            resources.ApplyResources(this.comboItemGerman, "comboItemGerman");
            // 
            // comboItemEnglisch
            // 
            resources.ApplyResources(this.comboItemEnglisch, "comboItemEnglisch");
            // 
            // superTooltip1
            // 
            this.superTooltip1.LicenseKey = "YOUR-DOTNETBAR-LICENSE-KEY";
            // 
            // FormMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.superTabControl1);
            this.Controls.Add(this.bar2);
            this.Controls.Add(this.panelEx1);
            this.Controls.Add(this.bar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.superTooltip1.SetSuperTooltip(this, ((DevComponents.DotNetBar.SuperTooltipInfo)(resources.GetObject("$this.SuperTooltip"))));
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.superTabControl1)).EndInit();
            this.superTabControl1.ResumeLayout(false);
            this.superTabControlPanel1.ResumeLayout(false);
            this.superTabControlPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bar1)).EndInit();
            this.panelEx1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bar2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Konstruktor

        /// <summary>
        /// Initialsiert die Controls etc.
        /// </summary>
        public FormMain()
        {
            // Header texts are set after InitializeComponent because the designer applies its
            // resources first; these localized strings then overwrite them.
            InitializeComponent();

            superGridControlDeviceList.PrimaryGrid.Columns[0].HeaderText = Strings.Header_Device_ID;
            superGridControlDeviceList.PrimaryGrid.Columns[1].HeaderText = Strings.Header_BT_Address;
            superGridControlDeviceList.PrimaryGrid.Columns[2].HeaderText = Strings.Header_Device_Type;
            superGridControlDeviceList.PrimaryGrid.Columns[3].HeaderText = Strings.Header_Firmware;
            superGridControlDeviceList.PrimaryGrid.Columns[4].HeaderText = Strings.Header_LastConnection;
            superGridControlDeviceList.PrimaryGrid.Columns[5].HeaderText = Strings.Header_Virtual_Comport;
            superGridControlDeviceList.PrimaryGrid.Caption.Text = Strings.Header_title;
            // The title joins fixed text with the assembly's product version;
            // Program.IsLaborVersion adds a suffix.
            this.Text = "Lactate Scout Data Link v" + Application.ProductVersion;
            if (Program.IsLaborVersion)
            {
                this.Text = this.Text + " - Laborversion";
            }

            // A fresh settings file may hold no list, and creating an empty collection here lets
            // every later foreach and Count on it run without a null check.
            if (Properties.Settings.Default.BTDeviceList == null)
            {
                Properties.Settings.Default.BTDeviceList = new System.Collections.Specialized.StringCollection();
            }

            // Without a Bluetooth radio, CommunicationType 99 sends UpdateCommunicationState into
            // its fallback branch, which shows the no-interface icon and text. The search button
            // is disabled and the grid made read-only, so the port checkboxes cannot be toggled.
            if (!BrilaTroBluetoothDevice.CheckRadio())
            {
                MessageBox.Show(Strings.No_BT_dongle_found, Strings.Attention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Properties.Settings.Default.CommunicationType = 99;
                EnableBTSearchButton(false);
                superGridControlDeviceList.PrimaryGrid.ReadOnly = true;
            }
            else
            {
                superGridControlDeviceList.PrimaryGrid.ReadOnly = false;
                // With a radio, type 1 selects the Bluetooth branch of UpdateCommunicationState,
                // and InitBTDevice tries to wrap the last used device.
                Properties.Settings.Default.CommunicationType = 1;
                InitBTDevice();

                // The Extras menu, which opens the pairing clean-up dialog, is shown only when the
                // Bluetooth stack reports Microsoft as its manufacturer.
                if (BrilaTroBluetoothDevice.GetSoftwareManufacturer() == Manufacturer.Microsoft)
                {
                    buttonItemExtras.Visible = true;
                }
                else
                {
                    buttonItemExtras.Visible = false;
                }
            }
            // Runs after the radio check so the status bar reflects the CommunicationType that was
            // just set.
            UpdateCommunicationState();

            if (Properties.Settings.Default.BTDeviceList != null)
            {
                // The grid is filled from settings. The opening tab depends on whether
                // InitBTDevice found a recent device: data transfer if so, device management
                // otherwise.
                UpdateSuperGrid();
                if (isBluetoothDeviceAvailable)
                {
                    superTabControl1.SelectedTab = superTabItemDataManagement;
                    panelEx1.Text = Strings.HelpTextDataManagement;
                }
                else
                {
                    superTabControl1.SelectedTab = superTabItemDeviceManagement;
                    panelEx1.Text = Strings.HelpTextDeviceManagement;
                }
            }
        }

        private void EnableBTSearchButton(bool enable)
        {
            this.buttonXBTDeviceSearch.InvokeIfRequired(new MethodInvoker(() =>
            {
                this.buttonXBTDeviceSearch.Enabled = enable;
            }));
        }

        /// <summary>
        /// The device event handler calls this, so the Enabled change goes through InvokeIfRequired
        /// on the button rather than being set directly.
        /// </summary>
        private void EnableReceiveButton(bool enable)
        {
            this.buttonXReceiveMData.InvokeIfRequired(new MethodInvoker(() =>
            {
                this.buttonXReceiveMData.Enabled = enable;
            }));
        }

        /// <summary>
        /// Rebuilds the grid from BTDeviceList, one row per stored entry, then selects the row
        /// whose address equals RecentBTDeviceAddress. An exception that reaches this method's
        /// catch is dropped without a message. A malformed entry therefore leaves only the rows
        /// added before it and no selection.
        /// </summary>
        private void UpdateSuperGrid()
        {
            try
            {
                this.superGridControlDeviceList.InvokeIfRequired(new MethodInvoker(() =>
                {

                    superGridControlDeviceList.PrimaryGrid.Rows.Clear();

                    foreach (string element in Properties.Settings.Default.BTDeviceList)
                    {
                        // splitten des gespeicherten Devices in BT Adresse, Device ID, Gerätetyp, Datum
                        string[] deviceInfoField = element.Split(',');

                        // NOTE: The following conversion procedure is based on the assumption that 
                        //       always a Bluetooth Device is meant in the registry. Serial Ports
                        //       are no longer supported this way.
                        string bTAddress = deviceInfoField[0];        // e.g. "001054993687" for Bluetooth
                        // converting string to byte[]
                        // Turns the 12 hex digits into six bytes in reverse order. For
                        // "001054993687" the first pair "00" goes to b[5] and the last pair "87"
                        // to b[0]. A string shorter than 12 characters throws in Substring.
                        byte[] b = new byte[6];
                        for (int i = 0; i < 6; i++)
                            b[6 - i - 1] = byte.Parse(bTAddress.Substring(i * 2, 2),
                                                        System.Globalization.NumberStyles.HexNumber);


                        // check if comport installed
                        bool serialPortInstalled = false;
                        // The checkbox shows whether the serial-port service GUID is among the
                        // device's installed services. Without a radio the query is skipped and
                        // the box stays unchecked.
                        if (BrilaTroBluetoothDevice.CheckRadio())
                        {
                            BrilaTroDeviceInfo slDevInfo = new BrilaTroDeviceInfo(new BluetoothAddress(b));
                            foreach (Guid serviceGuid in slDevInfo.BtDeviceInfo.InstalledServices)
                            {
                                if (serviceGuid == BluetoothService.SerialPort)
                                {
                                    serialPortInstalled = true;
                                }
                            }
                        }
                        // The cells follow the column order: device ID, address, type display name
                        // (looked up by the number in field 2), firmware, last-connection text and
                        // the port flag. An entry with fewer than five fields throws on the index.
                        DevComponents.DotNetBar.SuperGrid.GridRow newRow =
                            new DevComponents.DotNetBar.SuperGrid.GridRow(deviceInfoField[1], deviceInfoField[0],
                                                                            BrilaTroDeviceInfo.brilaTroDeviceTypeDisplayNames[int.Parse(deviceInfoField[2])],
                                                                            deviceInfoField[3],
                                                                            deviceInfoField[4], serialPortInstalled);

                        superGridControlDeviceList.PrimaryGrid.Rows.Add(newRow);
                    }

                    // check if device is connected
                    string Address = Properties.Settings.Default.RecentBTDeviceAddress;
                    // If the recent address appears in several rows, the last match wins; no match
                    // leaves nothing selected.
                    int rowNumber = -1;
                    for (int i = 0; i < superGridControlDeviceList.PrimaryGrid.Rows.Count; i++)
                    {
                        DevComponents.DotNetBar.SuperGrid.GridCell addressCell = superGridControlDeviceList.PrimaryGrid.GetCell(i, 1);
                        if ((string)addressCell.Value == Address)
                        {
                            rowNumber = i;
                        }
                    }
                    if (rowNumber > -1) // allow no connection/address
                    {
                        if (Properties.Settings.Default.BTDeviceList.Count > 0)
                            superGridControlDeviceList.PrimaryGrid.SetSelectedRows(rowNumber, 1, true);
                    }

                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This method indicates the fcurrent state in every event.
        /// </summary>
        /// <param name="state">fcurrent state of the event.</param>
        public void SetBTStateLabel(BluetoothPCEventState state)
        {
            // A call from another thread re-enters this method through Invoke on the form, so the
            // label is only touched on the UI thread.
            if (this.labelItem1.InvokeRequired)
            {
                SetBTStateLabelDelegate sg = new SetBTStateLabelDelegate(this.SetBTStateLabel);
                this.Invoke(sg, new object[] { state });
            }
            else
            {
                // The text is updated for every state, but only the six listed states change the
                // colour; states such as ReceivingMData keep the previous background.
                this.labelItem1.Text = BrilaTroDeviceInfo.brilaTroDeviceTypeDisplayNames[(byte)state.DeviceInfo.SlDeviceType] + "  -  " + state.DeviceInfo.DeviceID;
                switch (state.PcState)
                {
                    case BrilaTroBluetoothDevice.BluetoothPCState.Connecting:
                        labelItem1.BackColor = Color.Yellow;
                        break;
                    case BrilaTroBluetoothDevice.BluetoothPCState.Connected:
                        labelItem1.BackColor = Color.Lime;
                        break;
                    case BrilaTroBluetoothDevice.BluetoothPCState.ConnectError:
                        labelItem1.BackColor = Color.Red;
                        break;
                    case BrilaTroBluetoothDevice.BluetoothPCState.AlreadyConnected:
                        labelItem1.BackColor = Color.Lime;
                        break;
                    case BrilaTroBluetoothDevice.BluetoothPCState.Disconnecting:
                        labelItem1.BackColor = Color.Yellow;
                        break;
                    case BrilaTroBluetoothDevice.BluetoothPCState.Disconnected:
                        labelItem1.BackColor = Color.White;
                        break;
                }
            }
        }

        /// <summary>
        /// This methods updates the connect progressbar from measure data
        /// </summary>
        /// <param name="value">New Value to set</param>
        /// <param name="text">Text to indicate</param>
        /// <param name="state">0 = OK, 1 = Normal, 2 = Error</param>
        public void SetProgressBar(int value, string text, int state)
        {
            // Uses the same marshalling as SetBTStateLabel, with the three arguments passed
            // through Invoke.
            if (progressBarX1.InvokeRequired)
            {
                SetProgressBarDelegate sg = new SetProgressBarDelegate(this.SetProgressBar);
                this.Invoke(sg, new object[] { value, text, state });
            }
            else
            {
                progressBarX1.Text = text;
                progressBarX1.Value =  value;
                // State 0 sets the normal colour, 1 the paused colour table used while connecting,
                // and 2 the error colour; any other value leaves the colour as it was.
                switch (state)
                {
                    case 0:
                        progressBarX1.ColorTable = DevComponents.DotNetBar.eProgressBarItemColor.Normal;
                        break;
                    case 1:
                        progressBarX1.ColorTable = DevComponents.DotNetBar.eProgressBarItemColor.Paused;
                        break;
                    case 2:
                        progressBarX1.ColorTable = DevComponents.DotNetBar.eProgressBarItemColor.Error;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the status bar from CommunicationType: 0 shows the cable icon, 1 the Bluetooth icon
        /// plus the device or "no device", and anything else the no-interface state. Controls are
        /// changed directly with no Invoke, so this must run on the UI thread. With type 1,
        /// isBluetoothDeviceAvailable also decides whether the receive button is enabled.
        /// </summary>
        public void UpdateCommunicationState()
        {
            if (Properties.Settings.Default.CommunicationType == 0)
            {
                this.labelItem2.Icon = Properties.Resources.Kabel_Icon;
            }
            else if (Properties.Settings.Default.CommunicationType == 1)
            {
                this.labelItem2.Icon = Properties.Resources.BT_Icon;
                if (!isBluetoothDeviceAvailable)
                {
                    labelItem1.BackColor = System.Drawing.Color.Red;
                    this.labelItem1.Text = Resources.Strings.No_device;
                    this.buttonXReceiveMData.Enabled = false;
                }
                else
                {
                    labelItem1.BackColor = System.Drawing.Color.White;
                    // Reads slBluetoothDevice, so isBluetoothDeviceAvailable may only be true
                    // while that field holds a device; InitBTDevice and the clear-list handler set
                    // the two together.
                    this.labelItem1.Text = BrilaTroDeviceInfo.brilaTroDeviceTypeDisplayNames[(byte)slBluetoothDevice.SLDeviceInfo.SlDeviceType] + "  -  " + slBluetoothDevice.SLDeviceInfo.DeviceID;
                    this.buttonXReceiveMData.Enabled = true;
                }
            }
            else
            {
                this.labelItem2.Icon = Properties.Resources.No_BT;
                labelItem1.BackColor = System.Drawing.Color.Red;
                this.labelItem1.Text = Resources.Strings.No_interface;
                this.buttonXReceiveMData.Enabled = false;
            }
        }

        /// <summary>
        /// Replaces slBluetoothDevice with a wrapper for RecentBTDeviceAddress and copies type, ID
        /// and last connection from the matching BTDeviceList entry. It returns true and marks a
        /// device available only when both the list and the recent address are non-empty; otherwise
        /// it returns false and clears the flag. On an exception, such as bad hex or an unparsable
        /// date, it also returns false but leaves isBluetoothDeviceAvailable unchanged.
        /// slBluetoothDevice may already hold the new wrapper by then.
        /// </summary>
        public bool InitBTDevice()
        {
            string address = "";
            try
            {
                if (Properties.Settings.Default.BTDeviceList != null && Properties.Settings.Default.BTDeviceList.Count > 0
                    && Properties.Settings.Default.RecentBTDeviceAddress.Length > 0)
                {
					address = Properties.Settings.Default.RecentBTDeviceAddress;
                    // BT-Adresse im Format 0000000 auslesen
                    byte[] b = new byte[6];
                    for (int i = 0; i < 6; i++)
                        b[6 - i - 1] = byte.Parse(address.Substring(i * 2, 2),
                                                    System.Globalization.NumberStyles.HexNumber);

                    // BT-Device starten
                    slBluetoothDevice =
                        new BrilaTroBluetoothDevice(new BrilaTroDeviceInfo(new BluetoothAddress(b)));
                    // Removing before adding keeps the form's handler registered exactly once on
                    // this instance.
                    slBluetoothDevice.BTStateChanged -=
                        new BrilaTroBluetoothDevice.MyEventDelegate(slBluetoothDevice_BTStateChanged);
                    slBluetoothDevice.BTStateChanged +=
                        new BrilaTroBluetoothDevice.MyEventDelegate(slBluetoothDevice_BTStateChanged);

                    // BT Deviceliste anhand gespeichertem Device auslesen
                    // splitten des gespeicherten Devices in BT Adresse, Device ID, Gerätetyp, Datum
                    string[] deviceInfoFields = null;
                    char[] separator = { ',' };
                    // If the address is not in the list, the wrapper is kept with its type set to
                    // Undefined, and the status bar still treats the device as available.
                    bool boolDeviceFound = false;
                    foreach (string element in Properties.Settings.Default.BTDeviceList)
                    {
                        deviceInfoFields = element.Split(separator);
                        if (deviceInfoFields[0] == address)
                        {
                            boolDeviceFound = true;
                            slBluetoothDevice.SLDeviceInfo.SlDeviceType = (BrilaTroDeviceType)int.Parse(deviceInfoFields[2]);
                            slBluetoothDevice.SLDeviceInfo.DeviceID = deviceInfoFields[1];
                            // DateTime.Parse uses the current culture, matching how
                            // UpdateDeviceState wrote the text. Text written under another culture
                            // can fail here and end in the catch.
                            slBluetoothDevice.SLDeviceInfo.LastConnection = DateTime.Parse(deviceInfoFields[4]);
                        }
                    }

                    if (boolDeviceFound == false)
                    {
                        slBluetoothDevice.SLDeviceInfo.SlDeviceType = BrilaTroDeviceType.Undefined;
                    }
                    isBluetoothDeviceAvailable = true;
                    UpdateCommunicationState();
                }
                else
                {
                    isBluetoothDeviceAvailable = false;
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
      }

      /// <summary>
      /// Finds the BTDeviceList entry whose address equals the device's and replaces it with a new
      /// entry built from the device's ID, type, firmware version and the given date, then saves
      /// settings. The new entry is appended, so the refreshed device moves to the end of the list
      /// and becomes the last grid row. Returns false when no entry matches.
      /// </summary>
      private bool UpdateDeviceState(BrilaTroDeviceInfo deviceInfo, DateTime connectionDate)
      {
          string[] deviceInfoFields;
          char[] separator = { ',' };
          foreach (string element in Properties.Settings.Default.BTDeviceList)
          {
              deviceInfoFields = element.Split(separator);
              string newEntry = "";
              byte[] b = new byte[6];
              // Uses the same reversed hex parse as UpdateSuperGrid, so the comparison is made on
              // BluetoothAddress values and not on how the string is spelled.
              for (int i = 0; i < 6; i++)
                  b[6 - i - 1] = byte.Parse(deviceInfoFields[0].Substring(i * 2, 2),
                                              System.Globalization.NumberStyles.HexNumber);
              BluetoothAddress BtAddr = new BluetoothAddress(b);
              if (BtAddr == deviceInfo.BtDeviceInfo.DeviceAddress)
              {
                  deviceInfoFields[deviceInfoFields.Length - 1] = connectionDate.ToShortDateString() + " " +
                                                                  connectionDate.ToShortTimeString();
                  // The return directly after Remove and Add ends the foreach before its
                  // enumerator advances again, which would throw once the collection has changed.
                  Properties.Settings.Default.BTDeviceList.Remove(element);

                  // The date and time use the current culture's short formats, so the stored text
                  // keeps only minutes and is parsed back by InitBTDevice with DateTime.Parse.
                  newEntry = deviceInfo.BtDeviceInfo.DeviceAddress + "," + deviceInfo.DeviceID + "," +
                                                ((byte)deviceInfo.SlDeviceType) + "," + deviceInfo.DeviceSWVersion + "," +
                                                connectionDate.ToShortDateString() +
                                                " " + connectionDate.ToShortTimeString();

                  Properties.Settings.Default.BTDeviceList.Add(newEntry);

                  Properties.Settings.Default.Save();

                  return true;
              }
          }

          return false;
      }


        /// <summary>
        /// Every communication events are handled here.
        /// </summary>
        /// <param name="eventState">Object to get the information of the current event.</param>
        private void slBluetoothDevice_BTStateChanged(BluetoothPCEventState eventState)
        {
            // The label is updated first for every state. The cases below then drive a download:
            // ConnectionThreadCompleted starts the transfer, ReceivingMData reports progress,
            // MDataReceived writes the CSV and ThreadCompleted disconnects.
            SetBTStateLabel(eventState);
            switch (eventState.PcState)
            {
                case BrilaTroBluetoothDevice.BluetoothPCState.Connecting:
                    // While connecting, the bar is shown full in the paused colour as a busy
                    // indicator, since no progress figure is known yet.
                    SetProgressBar(100, Strings.Connecting, 1);
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.Connected:
                    SetProgressBar(0, Strings.Connected, 0);
                    connectError = false;
                    break;
                // The ConnectionThreadCompleted case reads connectError and then skips the ID
                // check and the transfer. The modal box blocks the thread that raised the event
                // until it is closed.
                case BrilaTroBluetoothDevice.BluetoothPCState.ConnectError:
                    MessageBox.Show(Strings.Connection_failed_please_turn_on_1 + eventState.DeviceInfo.DeviceID + Strings.Connection_failed_please_turn_on_2, Strings.Attention, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    SetProgressBar(100, Strings.Connection_failed, 2);
                    connectError = true;
                    break;
                // Disconnected re-enables the receive button that ReceiveMData disabled.
                case BrilaTroBluetoothDevice.BluetoothPCState.Disconnected:
                    EnableReceiveButton(true);
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ReceivingMData:
                    // NValue goes straight to the bar as its value, and DoEvents processes pending
                    // window messages so the bar repaints during the download.
                    SetProgressBar(eventState.NValue, Strings.Receiving_measuring_data, 0);
                    Application.DoEvents();
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.MDataReceived:
                    Application.DoEvents();

                    // Clearing the request before writing stops a later ConnectionThreadCompleted
                    // from starting another transfer.
                    actionAfterConnect = ActionAfterConnect.Nothing;
                    
                    // WriteCSVFile returns how many rows it appended. Counts of 0, 1 and more get
                    // separate texts; for example, 7 gives "7" followed by the plural string.
                    int newCount = WriteCSVFile();
                    string resultText = "";
                    if (newCount == 0)
                    {
                        resultText = Strings.No_new_measuring_values;
                    }
                    else if (newCount == 1)
                    {
                        resultText = Strings.One_new_measuring_value;
                    }
                    else
                    {
                        resultText = newCount.ToString() + Strings.N_new_measuring_values;
                    }
                    SetProgressBar(100, resultText, 0);
                    break;
                // Ends a session: the device is disconnected, any pending request cleared and the
                // receive button enabled again.
                case BrilaTroBluetoothDevice.BluetoothPCState.ThreadCompleted:
                    slBluetoothDevice.Disconnect();
                    actionAfterConnect = ActionAfterConnect.Nothing;

                    EnableReceiveButton(true);
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.ConnectionThreadCompleted:
                    // Runs only after a connect without error. The ID query must succeed before
                    // the stored entry gets the current date and the grid is rebuilt.
                    // GetMeasuringData then starts the download if ReceiveMData asked for it. A
                    // failed ID query reports a transfer error and offers a retry.
                    if (!connectError)
                    {
                        if (slBluetoothDevice.GetDeviceID(true, BrilaTroDeviceType.SensorDevice))
                        {
                            UpdateDeviceState(slBluetoothDevice.SLDeviceInfo, DateTime.Now);
                            UpdateSuperGrid(); // Liste aktualisieren
                            switch (actionAfterConnect)
                            {
                                case ActionAfterConnect.Nothing:
                                    break;
                                case ActionAfterConnect.AskUserForAction:
                                    break;
                                case ActionAfterConnect.MDataTransfer:
                                    slBluetoothDevice.GetMeasuringData();
                                    SetProgressBar(0, Strings.Receiving_measuring_data, 0);
                                    break;
                                case ActionAfterConnect.SDataTransfer:
                                    break;
                            }
                        }
                        else
                        {
                            SetProgressBar(0, Strings.Transfer_Error, 2);
                            EnableReceiveButton(true);
                            if (MessageBox.Show(Strings.Transfer_Error_text, Strings.Data_transmission, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                            {
                                // Yes calls ReceiveMData again, which either asks a device that is
                                // still connected for data or starts a new connect.
                                ReceiveMData();
                            }
                        }
                    }
                    break;
                // CRC and transfer errors both reset the bar to 0 in the error colour, re-enable
                // the button and offer the same retry path.
                case BrilaTroBluetoothDevice.BluetoothPCState.CRCError:
                    SetProgressBar(0, Strings.CRC_Error, 2);
                    EnableReceiveButton(true);
                    if (MessageBox.Show(Strings.CRC_Error_text, Strings.Data_transmission, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        ReceiveMData();
                    }
                    break;
                case BrilaTroBluetoothDevice.BluetoothPCState.TransferError:
                    SetProgressBar(0, Strings.Transfer_Error, 2);
                    EnableReceiveButton(true);
                    if (MessageBox.Show(Strings.Transfer_Error_text, Strings.Data_transmission, MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                    {
                        ReceiveMData();
                    }
                    break;
            }
        }

      /// <summary>
      /// Appends the records just downloaded to "&lt;DeviceID&gt;.csv" in the export folder, or in
      /// the user's Documents folder when no folder is set, and returns how many rows it wrote.
      /// Existing IDs are taken from the first field of every line after the header. Only records
      /// missing from the file are appended, in ascending Id order. Any exception is shown in a
      /// message box and the count reached so far is returned.
      /// </summary>
      private int WriteCSVFile()
      {
          int imported = 0;
          try
          {

              List<int> ids = new List<int>();
              
              string directory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
              if (Properties.Settings.Default.ExportFolder.Length > 0)
              {
                  directory = Properties.Settings.Default.ExportFolder;
              }

              // The name comes from the device ID set by InitBTDevice or by the ID query, so each
              // meter writes to its own file.
              string filename = slBluetoothDevice.SLDeviceInfo.DeviceID + ".csv";

              // A new file gets only the header line and is closed before it is reopened for
              // appending below.
              if (!File.Exists(directory + @"\" + filename))
              {
                  // write csv file header
                  StreamWriter sw = File.CreateText(directory + @"\" + filename);
                  sw.WriteLine("MID;Mem Pos;Date;Time;Lactate value[mmol/L];Measurement type");
                  sw.Close();
              }
              else
              {
                  using (StreamReader sr = File.OpenText(directory + @"\" + filename))
                  {
                      // The first ReadLine consumes the header, so the loop sees only data lines.
                      // Because int.Parse reads the first field, a blank or hand-edited line
                      // throws, and nothing is appended for this download.
                      string s = sr.ReadLine();
                      while ((s = sr.ReadLine()) != null)
                      {
                          string[] fields = s.Split(';');
                          if (fields.Count() > 0)
                          {
                              ids.Add(int.Parse(fields[0]));
                          }
                      }
                  }
              }

              // data analysis
              LSData data = null;

              // Opened only after the existing IDs are read, so the reader is closed before the
              // same file is appended to. The using closes the writer, and so keeps the rows
              // written, also when a record fails below.
              using (StreamWriter sw1 = File.AppendText(directory + @"\" + filename))
              {
                  // Get Data from device
                  List<LSData> tempList = new List<LSData>();
                  // Reads a fixed 250 records, each at offset i * LSData.BinLength in the data held by
                  // slBluetoothDevice; for example, record 3 starts at 3 * BinLength.
                  for (int i = 0; i < 250; i++)
                  {
                      data = new LSData();
                      data.BinData = slBluetoothDevice.LSGetBinMData(i * LSData.BinLength);
                      tempList.Add(data);
                  }

                  // Sorting by Id writes new rows in measurement-number order, whatever order the
                  // device stored them in.
                  var sortedList = tempList.OrderBy(a => a.Id).ToArray();

                  for (int i = 0; i < sortedList.Length; i++)
                  {
                      LSData tempData = sortedList[i];
                      // Empty records are skipped, so unused memory slots produce no row.
                      if (!tempData.IsEmpty)
                      {
                          // Folds the running Id into the range 1 to 250: Id 37 gives 37, Id 250 gives
                          // 250 (remainder 0 maps to 250), and Id 251 gives 1.
                          int position = tempData.Id%250 == 0 ? 250 : tempData.Id%250;
                          if (!ids.Contains(tempData.Id))
                          {
                              // MID,Memory Position,Date,Time,Lactate value,Measurement type
                              string output =
                                  tempData.Id.ToString("00000") + ";" +
                                  position.ToString("000") + ";" +
                                  tempData.TimeDate.Date.ToShortDateString() + ";" +
                                  tempData.TimeDate.ToString("HH:mm:ss") + ";" +
                                  tempData.LactateValue.ToString("0.0") + ";" +
                                  tempData.MeasurementType;

                              // Fields are joined with ';', so a comma decimal separator from the
                              // current culture stays inside the lactate field. The Id is padded to
                              // five digits (37 becomes 00037), which int.Parse reads back as 37 on
                              // the next run.
                              sw1.WriteLine(output);
                              imported++;
                          }
                      }
                  }

                  // Closing the writer flushes the appended rows to disk.
                  sw1.Close();
              }

          }
          catch (Exception e)
          {
              MessageBox.Show(e.Message);
          }

          return imported;
      }


      /// <summary>
      /// Builds a readable OS name from Environment.OSVersion. Major versions 5 and 6 map their
      /// minor numbers to names; for example, 6.1 gives "Windows 7" and 6.2 "Unknown Windows NT
      /// 6.2". The VersionString and any non-empty service pack follow in parentheses. For other
      /// major versions the name part stays empty and the result starts with " (".
      /// </summary>
      private string GetOSVersion()
        {
            string OSName = "";
            string OS = "";
            string SP = "";

            if (Environment.OSVersion.Version.Major == 5)
            {
                switch (Environment.OSVersion.Version.Minor)
                {
                    case 0:
                        OS = "Windows 2000";
                        break;
                    case 1:
                        OS = "Windows XP";
                        break;
                    case 2:
                        OS = "Windows Server 2003";
                        break;
                    default:
                        OS = "Unknown Windows NT 5." + Environment.OSVersion.Version.Minor;
                        break;
                }
                OSName = OS;
            }
            if (Environment.OSVersion.Version.Major == 6)
            {
                switch (Environment.OSVersion.Version.Minor)
                {
                    case 0:
                        OS = "Windows Vista";
                        break;
                    case 1:
                        OS = "Windows 7";
                        break;
                    default:
                        OS = "Unknown Windows NT 6." + Environment.OSVersion.Version.Minor;
                        break;
                }
                OSName = OS;
            }
            if (Environment.OSVersion.ServicePack != "")
            {
                SP = ", " + Environment.OSVersion.ServicePack;
            }
            OSName = OSName + " (" + Environment.OSVersion.VersionString + SP + ")";
            return OSName;
        }

        #endregion

        #region Events

        /// <summary>
        /// This events clears the Bluetoothdevicelist.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        private void buttonXClearList_Click(object sender, System.EventArgs e)
        {
            // The confirmation defaults to No, via Button2.
            if (MessageBox.Show(Resources.Strings.Are_you_sure, Resources.Strings.Clear_list, MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {

                string bTAddress = "";
                for (int i = 0; i < superGridControlDeviceList.PrimaryGrid.Rows.Count; i++)
                {
                    bTAddress = (string)superGridControlDeviceList.PrimaryGrid.GetCell(i, 1).Value;
                    byte[] b = new byte[6];
                    for (int j = 0; j < 6; j++)
                        b[6 - j - 1] = byte.Parse(bTAddress.Substring(j * 2, 2),
                                                    System.Globalization.NumberStyles.HexNumber);
                    BrilaTroBluetoothDevice slBTHandler =
                        new BrilaTroBluetoothDevice(new BrilaTroDeviceInfo(new BluetoothAddress(b)));
                }
                // With the list and the recent address cleared, InitBTDevice takes its empty
                // branch and sets isBluetoothDeviceAvailable to false. UpdateCommunicationState
                // then shows no device and disables receiving.
                if (Properties.Settings.Default.BTDeviceList != null)
                {
                    Properties.Settings.Default.BTDeviceList.Clear();
                }
                Properties.Settings.Default.RecentBTDeviceAddress = "";
                superGridControlDeviceList.PrimaryGrid.Rows.Clear();

                Properties.Settings.Default.Save();

                slBluetoothDevice = null;
                InitBTDevice();
                UpdateCommunicationState();

            }
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (slBluetoothDevice != null)
            {
                slBluetoothDevice.StoppAll(); // Backgroundworker für Commands beenden               
                // Detaching the handler means no further state event reaches the closed form.
                slBluetoothDevice.BTStateChanged -=
                    new BrilaTroBluetoothDevice.MyEventDelegate(slBluetoothDevice_BTStateChanged);
            }
        }

        //Device suchen
        private void buttonXBTDeviceSearch_Click(object sender, EventArgs e)
        {
            if (slBluetoothDevice != null)
            {
                // Any open connection is dropped and command processing stopped before the modal
                // wizard runs.
                slBluetoothDevice.DisconnectAsync();
                slBluetoothDevice.StoppAll(); // Backgroundworker für Commands beenden
            }

            FormDeviceWizard wizard = new FormDeviceWizard();
            wizard.ShowDialog();

            if (wizard.NewDevicesFound)
            {
                // After new devices are found, the grid is rebuilt, every row deselected, and the
                // row with the latest last-connection date selected, stored as recent and
                // initialised. Each cell's text must parse as a date in the current culture. The
                // comparison is strictly greater than tempDate, so the first row among equal dates
                // wins.
                UpdateSuperGrid();

                int tempPos = -1;
                DateTime tempDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
                for (int i = 0; i < superGridControlDeviceList.PrimaryGrid.Rows.Count; i++)
                {
                    superGridControlDeviceList.PrimaryGrid.SetSelectedRows(i, 1, false);
                    DevComponents.DotNetBar.SuperGrid.GridCell lastConnectionCell = superGridControlDeviceList.PrimaryGrid.GetCell(i, 4);
                    if (DateTime.Parse((string)lastConnectionCell.Value) > tempDate)
                    {
                        tempPos = i;
                        tempDate = DateTime.Parse((string)lastConnectionCell.Value);
                    }
                }

                // select most recent connected device
                if (tempPos > -1) // allow no connection / address
                {
                    if (Properties.Settings.Default.BTDeviceList.Count > 0)
                    {
                        superGridControlDeviceList.PrimaryGrid.SetSelectedRows(tempPos, 1, true);
                        string tempAddress = (string)superGridControlDeviceList.PrimaryGrid.GetCell(tempPos, 1).Value;
                        Properties.Settings.Default.RecentBTDeviceAddress = tempAddress;
                        Properties.Settings.Default.Save();
                        InitBTDevice();
                        UpdateCommunicationState();

                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// Disables the receive button first. A connected device whose ID query succeeds is asked
        /// for data at once. Otherwise a connect starts and MDataTransfer is recorded, so the
        /// ConnectionThreadCompleted event continues with the download. Requires slBluetoothDevice
        /// to be set; UpdateCommunicationState enables the button only when a device is available.
        /// </summary>
        private void ReceiveMData()
        {
            EnableReceiveButton(false);

            if (this.slBluetoothDevice.IsConnected)
            {
                if (this.slBluetoothDevice.GetDeviceID(true, BrilaTroDeviceType.SensorDevice))
                {
                    this.slBluetoothDevice.GetMeasuringData();
                }
            }
            else
            {
                this.slBluetoothDevice.Connect(false);
                this.SetProgressBar(100, Strings.Connecting, 1);
                this.actionAfterConnect = ActionAfterConnect.MDataTransfer;

            }
        }

        /// <summary>
        /// Carries the request from ReceiveMData to the ConnectionThreadCompleted event. It is set
        /// back to Nothing when the data arrives or the session ends, so it must already be
        /// MDataTransfer when that event is handled.
        /// </summary>
        ActionAfterConnect actionAfterConnect = ActionAfterConnect.Nothing;

        private void buttonXReceiveMData_Click(object sender, EventArgs e)
        {
            ReceiveMData();
        }

        /// <summary>
        /// The picker opens on the previous export folder when one is set, and the choice is saved
        /// at once before the path label is refreshed.
        /// </summary>
        private void buttonXSelectExportDirectory_Click(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.ExportFolder != "")
            {
                folderBrowserDialog1.SelectedPath = Properties.Settings.Default.ExportFolder;
            }
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                Properties.Settings.Default.ExportFolder = folderBrowserDialog1.SelectedPath;
                Properties.Settings.Default.Save();
                UpdateExportPathTextbox();
            }
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // Shows the export target as soon as the form loads.
            UpdateExportPathTextbox();
        }


        /// <summary>
        /// With a current device, the label shows the full CSV path that WriteCSVFile uses; without
        /// one, it shows only the folder.
        /// </summary>
        private void UpdateExportPathTextbox()
        {
            if (slBluetoothDevice != null)
            {
                if (Properties.Settings.Default.ExportFolder != "")
                {
                    this.labelXExportPath.Text = Properties.Settings.Default.ExportFolder + @"\" + slBluetoothDevice.SLDeviceInfo.DeviceID + ".csv";
                }
                else
                {
                    this.labelXExportPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + slBluetoothDevice.SLDeviceInfo.DeviceID + ".csv";
                }
            }
            else
            {
                if (Properties.Settings.Default.ExportFolder != "")
                {
                    labelXExportPath.Text = Properties.Settings.Default.ExportFolder;
                }
                else
                {
                    labelXExportPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
        }

        /// <summary>
        /// Opens the device's CSV through the shell, since Process.Start uses shell execution by
        /// default on .NET Framework, so the program associated with .csv shows it. A missing file
        /// or a missing association throws, and the message is shown. Nothing happens when there is
        /// no device.
        /// </summary>
        private void buttonXOpenExportFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (slBluetoothDevice != null)
                {
                    // Configure the process using the StartInfo properties.
                    Process process = new Process();
                    if (Properties.Settings.Default.ExportFolder != "")
                    {
                        process.StartInfo.FileName = Properties.Settings.Default.ExportFolder + @"\" + slBluetoothDevice.SLDeviceInfo.DeviceID + ".csv";

                        process.Start();
                    }
                    else
                    {
                        process.StartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + slBluetoothDevice.SLDeviceInfo.DeviceID + ".csv";

                        process.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void superTabControl1_SelectedTabChanged(object sender, DevComponents.DotNetBar.SuperTabStripSelectedTabChangedEventArgs e)
        {
            // Tab 0 refreshes the device grid and tab 1 the export path, and each sets its own
            // help text in panelEx1.
            switch (superTabControl1.SelectedTabIndex)
            {
                case 0:
                    panelEx1.Text = Strings.HelpTextDeviceManagement;
                    UpdateSuperGrid();
                    break;
                case 1:
                    panelEx1.Text = Strings.HelpTextDataManagement;
                    UpdateExportPathTextbox();
                    break;
            }
        }

        /// <summary>
        /// Stores the selected row's address (cell 1) as recent. The device is initialised again
        /// even when no row is selected, which wraps the previously stored address once more.
        /// </summary>
        private void superGridControlDeviceList_Click(object sender, EventArgs e)
        {
            if (superGridControlDeviceList.GetSelectedRows().Count > 0)
            {
                // store device as last active
                Properties.Settings.Default.RecentBTDeviceAddress =
                    (string)superGridControlDeviceList.GetSelectedRows().GetCells()[1].Value;
                Properties.Settings.Default.Save();
            }
            InitBTDevice();
            UpdateCommunicationState();
        }

        private void buttonItemExit_Click(object sender, EventArgs e)
        {
            // Application.Exit closes the open forms, so FormMain_FormClosed still stops the
            // device.
            Application.Exit();
        }

        private void buttonItemResetPairingList_Click(object sender, EventArgs e)
        {
            // The clean-up dialog can change pairings, so the grid is rebuilt afterwards to
            // refresh the port column.
            FormCleanUp formCleanUp = new FormCleanUp();
            formCleanUp.ShowDialog();
            UpdateSuperGrid();
        }

        private void buttonItemAbout_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        /// <summary>
        /// Handles toggles of the virtual-port checkbox in column 5; EditorDirty limits this to an
        /// edit the user just made, and the new value chooses between add and remove. After
        /// confirmation, the device's installed services are read, and SetServiceState is called
        /// only when the service state differs from the request. Its third argument makes it throw
        /// on failure, which shows an error and rebuilds the grid. Declining also rebuilds the
        /// grid, so the box ends up showing the installed state.
        /// </summary>
        private void superGridControlDeviceList_CellMouseUp(object sender, DevComponents.DotNetBar.SuperGrid.GridCellMouseEventArgs e)
        {
            bool installComPort = false;
            bool checkBoxValue = false;
            bool hasSerialPort = false;

            // Without a radio, no service can be read or set, so clicks are ignored.
            if (!BrilaTroBluetoothDevice.CheckRadio())
            {
                return;
            }

            // checkbox clicked
            // readonly = false: no edit option 
            if (e.GridCell.ColumnIndex == 5 && e.GridCell.EditorDirty && (bool)e.GridCell.Value)
            {
                if (System.Windows.Forms.MessageBox.Show(Strings.Add_serial_port, Strings.Serial_port, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // retrieve column entry (bt-address)
                    string bTAddress = (string)superGridControlDeviceList.GetCell(e.GridCell.RowIndex, 1).Value;
                    // converting string to byte
                    byte[] b = new byte[6];
                    for (int i = 0; i < 6; i++)
                        b[6 - i - 1] = byte.Parse(bTAddress.Substring(i * 2, 2),
                                                    System.Globalization.NumberStyles.HexNumber);
                    // get device and validate services installed
                    BrilaTroDeviceInfo slDevInfo = new BrilaTroDeviceInfo(new BluetoothAddress(b));
                    try
                    {
                        hasSerialPort = false;
                        foreach (Guid serviceGuid in slDevInfo.BtDeviceInfo.InstalledServices)
                        {
                            if (serviceGuid == BluetoothService.SerialPort)
                            {
                                hasSerialPort = true;
                            }
                        }
                        // install virtual comport if not already there
                        checkBoxValue = (bool)e.GridCell.Value;
                        if (checkBoxValue == true && hasSerialPort == false)
                        {
                            installComPort = checkBoxValue;
                            // Enabling the serial-port service is what gives the device its
                            // virtual COM port.
                            slDevInfo.BtDeviceInfo.SetServiceState(BluetoothService.SerialPort, installComPort, true);
                        }
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show(Strings.Virtual_ComPort_unable_to_set, Strings.Attention, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.GridCell.Value = !checkBoxValue;
                        UpdateSuperGrid();
                    }
                }
                else
                {
                    e.GridCell.Value = !checkBoxValue;
                    UpdateSuperGrid();
                }
                // remove checkbox if checked clicked 
            }
            else if (e.GridCell.ColumnIndex == 5 && e.GridCell.EditorDirty && !(bool)e.GridCell.Value)
            {
                if (System.Windows.Forms.MessageBox.Show(Strings.Remove_virtual_serial_port, Strings.Serial_port, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // retrieve column entry (bt-address)
                    string bTAddress = (string)superGridControlDeviceList.GetCell(e.GridCell.RowIndex, 1).Value;
                    // converting string to byte
                    byte[] b = new byte[6];
                    for (int i = 0; i < 6; i++)
                        b[6 - i - 1] = byte.Parse(bTAddress.Substring(i * 2, 2),
                                                    System.Globalization.NumberStyles.HexNumber);
                    // get device and validate services installed
                    BrilaTroDeviceInfo slDevInfo = new BrilaTroDeviceInfo(new BluetoothAddress(b));
                    try
                    {
                        hasSerialPort = false;
                        foreach (Guid serviceGuid in slDevInfo.BtDeviceInfo.InstalledServices)
                        {
                            if (serviceGuid == BluetoothService.SerialPort)
                            {
                                hasSerialPort = true;
                            }
                        }

                        checkBoxValue = (bool)e.GridCell.Value;
                        if (checkBoxValue == false && hasSerialPort == true)
                        {
                            installComPort = checkBoxValue;
                            // Disabling the serial-port service removes the device's virtual COM
                            // port.
                            slDevInfo.BtDeviceInfo.SetServiceState(BluetoothService.SerialPort, installComPort, true);
                        }
                    }
                    catch (Exception)
                    {
                        System.Windows.Forms.MessageBox.Show(Strings.Virtual_ComPort_unable_to_set, Strings.Attention, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.GridCell.Value = !checkBoxValue;
                        UpdateSuperGrid();
                    }
                }
                else
                {
                    e.GridCell.Value = !checkBoxValue;
                    UpdateSuperGrid();
                }
            }
        }

        private void buttonItemWebSite_Click(object sender, EventArgs e)
        {
            // Opens the fixed web address through the shell, so the default browser shows it.
            System.Diagnostics.Process.Start("http://www.product-site.example");
        }

        /// <summary>
        /// Signature used to run SetBTStateLabel again on the UI thread through Invoke.
        /// </summary>
        private delegate void SetBTStateLabelDelegate(BluetoothPCEventState state);

        /// <summary>
        /// Signature used to run SetProgressBar again on the UI thread through Invoke.
        /// </summary>
        private delegate void SetProgressBarDelegate(int value, string text, int state);
    }
}
