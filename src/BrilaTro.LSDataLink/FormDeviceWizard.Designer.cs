namespace BrilaTro.LSDataLink
{
    partial class FormDeviceWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDeviceWizard));
            this.wizard1 = new DevComponents.DotNetBar.Wizard();
            this.wizardPageWelcome = new DevComponents.DotNetBar.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.wizardPagePreparation = new DevComponents.DotNetBar.WizardPage();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.wizardPageSearching = new DevComponents.DotNetBar.WizardPage();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelXState = new DevComponents.DotNetBar.LabelX();
            this.wizard1.SuspendLayout();
            this.wizardPageWelcome.SuspendLayout();
            this.wizardPagePreparation.SuspendLayout();
            this.wizardPageSearching.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            resources.ApplyResources(this.wizard1, "wizard1");
            this.wizard1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(229)))), ((int)(((byte)(253)))));
            this.wizard1.ButtonStyle = DevComponents.DotNetBar.eWizardStyle.VistaAero;
            this.wizard1.Cursor = System.Windows.Forms.Cursors.Default;
            this.wizard1.FinishButtonTabIndex = 3;
            // 
            // 
            // 
            this.wizard1.FooterStyle.BackColor = System.Drawing.Color.Transparent;
            this.wizard1.FooterStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.wizard1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(15)))), ((int)(((byte)(57)))), ((int)(((byte)(129)))));
            this.wizard1.HeaderCaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.wizard1.HeaderDescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.wizard1.HeaderDescriptionIndent = 62;
            this.wizard1.HeaderDescriptionVisible = false;
            this.wizard1.HeaderHeight = 90;
            this.wizard1.HeaderImageAlignment = DevComponents.DotNetBar.eWizardTitleImageAlignment.Left;
            // 
            // 
            // 
            this.wizard1.HeaderStyle.BackColor = System.Drawing.Color.Transparent;
            this.wizard1.HeaderStyle.BackColorGradientAngle = 90;
            this.wizard1.HeaderStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.wizard1.HeaderStyle.BorderBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(121)))), ((int)(((byte)(157)))), ((int)(((byte)(182)))));
            this.wizard1.HeaderStyle.BorderBottomWidth = 1;
            this.wizard1.HeaderStyle.BorderColor = System.Drawing.SystemColors.Control;
            this.wizard1.HeaderStyle.BorderLeftWidth = 1;
            this.wizard1.HeaderStyle.BorderRightWidth = 1;
            this.wizard1.HeaderStyle.BorderTopWidth = 1;
            this.wizard1.HeaderStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.wizard1.HeaderStyle.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.wizard1.HeaderStyle.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.wizard1.HeaderTitleIndent = 62;
            this.wizard1.HelpButtonVisible = false;
            this.wizard1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.wizard1.Name = "wizard1";
            this.wizard1.WizardPages.AddRange(new DevComponents.DotNetBar.WizardPage[] {
            this.wizardPageWelcome,
            this.wizardPagePreparation,
            this.wizardPageSearching});
            // 
            // wizardPageWelcome
            // 
            resources.ApplyResources(this.wizardPageWelcome, "wizardPageWelcome");
            this.wizardPageWelcome.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.wizardPageWelcome.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.wizardPageWelcome.Controls.Add(this.label1);
            this.wizardPageWelcome.Controls.Add(this.label2);
            this.wizardPageWelcome.Controls.Add(this.label3);
            this.wizardPageWelcome.HelpButtonVisible = DevComponents.DotNetBar.eWizardButtonState.True;
            this.wizardPageWelcome.InteriorPage = false;
            this.wizardPageWelcome.Name = "wizardPageWelcome";
            // 
            // 
            // 
            this.wizardPageWelcome.Style.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wizardPageWelcome.Style.BackgroundImage")));
            this.wizardPageWelcome.Style.BackgroundImagePosition = DevComponents.DotNetBar.eStyleBackgroundImage.TopMarginCenter;
            this.wizardPageWelcome.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPageWelcome.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPageWelcome.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.wizardPageWelcome.CancelButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPageWelcome_CancelButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // wizardPagePreparation
            // 
            resources.ApplyResources(this.wizardPagePreparation, "wizardPagePreparation");
            // 
            // 
            // 
            this.wizardPagePreparation.AntiAlias = false;
            this.wizardPagePreparation.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.wizardPagePreparation.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.wizardPagePreparation.Controls.Add(this.labelX1);
            this.wizardPagePreparation.Name = "wizardPagePreparation";
            this.wizardPagePreparation.PageHeaderImage = ((System.Drawing.Image)(resources.GetObject("wizardPagePreparation.PageHeaderImage")));
            // 
            // 
            // 
            this.wizardPagePreparation.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPagePreparation.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPagePreparation.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.wizardPagePreparation.BackButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPagePreparation_BackButtonClick);
            this.wizardPagePreparation.NextButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPagePreparation_NextButtonClick);
            this.wizardPagePreparation.CancelButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPagePreparation_CancelButtonClick);
            // 
            // labelX1
            // 
            resources.ApplyResources(this.labelX1, "labelX1");
            // 
            // 
            // 
            this.labelX1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelX1.Name = "labelX1";
            // 
            // wizardPageSearching
            // 
            resources.ApplyResources(this.wizardPageSearching, "wizardPageSearching");
            // 
            // 
            // 
            this.wizardPageSearching.AntiAlias = false;
            this.wizardPageSearching.BackColor = System.Drawing.Color.Transparent;
            // 
            // 
            // 
            this.wizardPageSearching.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.wizardPageSearching.Controls.Add(this.progressBar1);
            this.wizardPageSearching.Controls.Add(this.labelXState);
            this.wizardPageSearching.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.wizardPageSearching.Name = "wizardPageSearching";
            this.wizardPageSearching.PageHeaderImage = ((System.Drawing.Image)(resources.GetObject("wizardPageSearching.PageHeaderImage")));
            // 
            // 
            // 
            this.wizardPageSearching.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPageSearching.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // 
            // 
            this.wizardPageSearching.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.wizardPageSearching.BackButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPageSearching_BackButtonClick);
            this.wizardPageSearching.FinishButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPageSearching_FinishButtonClick);
            this.wizardPageSearching.CancelButtonClick += new System.ComponentModel.CancelEventHandler(this.wizardPageSearching_CancelButtonClick);
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // labelXState
            // 
            resources.ApplyResources(this.labelXState, "labelXState");
            // 
            // 
            // 
            this.labelXState.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.labelXState.Name = "labelXState";
            // 
            // FormDeviceWizard
            // 
            this.AcceptButton = this.wizardPageSearching;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wizard1);
            this.Name = "FormDeviceWizard";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormDeviceWizard_FormClosed);
            this.wizard1.ResumeLayout(false);
            this.wizardPageWelcome.ResumeLayout(false);
            this.wizardPagePreparation.ResumeLayout(false);
            this.wizardPageSearching.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.Wizard wizard1;
        private DevComponents.DotNetBar.WizardPage wizardPageWelcome;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private DevComponents.DotNetBar.WizardPage wizardPagePreparation;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.WizardPage wizardPageSearching;
        private DevComponents.DotNetBar.LabelX labelXState;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
