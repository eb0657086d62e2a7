// Stand-in for the DevComponents DotNetBar wizard: it shows one page at a time under a header
// with the page's title, and Back, Next, Finish and Cancel buttons in its footer. Each button
// first raises the page's event, whose handler can cancel the step.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class WizardPage : Panel, IButtonControl
    {
        private eWizardButtonState finishButtonEnabled;

        public bool AntiAlias { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public eWizardButtonState HelpButtonVisible { get; set; }
        public bool InteriorPage { get; set; } = true;
        /// <summary>
        /// PageHeaderImage is stored but never drawn, while DotNetBar shows it in the page header.
        /// </summary>
        public Image PageHeaderImage { get; set; }
        public string PageTitle { get; set; }
        /// <summary>
        /// PageDescription is kept but never shown, because the header here gives only PageTitle,
        /// while DotNetBar shows the description beneath the title.
        /// </summary>
        public string PageDescription { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// True enables Finish on this page, False disables it, Auto enables it on the last page.
        /// </summary>
        public eWizardButtonState FinishButtonEnabled
        {
            get { return finishButtonEnabled; }
            set
            {
                finishButtonEnabled = value;
                Wizard wizard = Parent as Wizard;
                if (wizard != null)
                    wizard.UpdateButtons();
            }
        }

        public event CancelEventHandler BackButtonClick;
        public event CancelEventHandler NextButtonClick;
        public event CancelEventHandler FinishButtonClick;
        public event CancelEventHandler CancelButtonClick;

        internal bool Raise(CancelEventHandler handler)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (handler != null)
                handler(this, e);
            return !e.Cancel;
        }

        internal bool OnBack() { return Raise(BackButtonClick); }
        internal bool OnNext() { return Raise(NextButtonClick); }
        internal bool OnFinish() { return Raise(FinishButtonClick); }
        internal bool OnCancel() { return Raise(CancelButtonClick); }

        public void NotifyDefault(bool value)
        {
        }

        /// <summary>
        /// As the form's accept button, Enter finishes the wizard when Finish is enabled.
        /// </summary>
        public void PerformClick()
        {
            Wizard wizard = Parent as Wizard;
            if (wizard != null && wizard.FinishButton.Enabled)
                wizard.FinishButton.PerformClick();
        }
    }

    public class Wizard : Control
    {
        private readonly Label header = new Label();
        private readonly Panel footer = new Panel();
        private int selectedIndex = -1;

        internal readonly Button BackButton = new Button { Text = "< Back" };
        internal readonly Button NextButton = new Button { Text = "Next >" };
        internal readonly Button FinishButton = new Button { Text = "Finish" };
        internal readonly Button CancelButton = new Button { Text = "Cancel" };

        public Wizard()
        {
            WizardPages = new WizardPageCollection(this);
            header.Dock = DockStyle.Top;
            header.Padding = new Padding(12, 0, 0, 0);
            header.TextAlign = ContentAlignment.MiddleLeft;
            footer.Dock = DockStyle.Bottom;
            footer.Height = 40;
            int x = 8;
            foreach (Button button in new[] { BackButton, NextButton, FinishButton, CancelButton })
            {
                button.SetBounds(x, 8, 80, 24);
                x += 88;
                footer.Controls.Add(button);
            }
            BackButton.Click += (sender, e) => { if (SelectedPage.OnBack()) SelectedPageIndex--; };
            NextButton.Click += (sender, e) => { if (SelectedPage.OnNext()) SelectedPageIndex++; };
            FinishButton.Click += (sender, e) => Close(SelectedPage.OnFinish(), SelectedPage.DialogResult);
            CancelButton.Click += (sender, e) => Close(SelectedPage.OnCancel(), DialogResult.Cancel);
            Controls.Add(header);
            Controls.Add(footer);
        }

        public WizardPageCollection WizardPages { get; private set; }
        public eWizardStyle ButtonStyle { get; set; }
        public int FinishButtonTabIndex { get; set; }
        public ElementStyle FooterStyle { get; } = new ElementStyle();
        public ElementStyle HeaderStyle { get; } = new ElementStyle();
        public Font HeaderCaptionFont { get { return header.Font; } set { header.Font = value; } }
        public Font HeaderDescriptionFont { get; set; }
        public int HeaderDescriptionIndent { get; set; }
        public bool HeaderDescriptionVisible { get; set; }
        public int HeaderHeight { get { return header.Height; } set { header.Height = value; } }
        public eWizardTitleImageAlignment HeaderImageAlignment { get; set; }
        public int HeaderTitleIndent { get; set; }
        /// <summary>
        /// HelpButtonVisible is only stored, because this stub has no Help button at all, while
        /// DotNetBar shows one in the footer when it is set.
        /// </summary>
        public bool HelpButtonVisible { get; set; }
        public string LicenseKey { get; set; }

        public WizardPage SelectedPage
        {
            get { return selectedIndex >= 0 && selectedIndex < WizardPages.Count ? WizardPages[selectedIndex] : null; }
        }

        public int SelectedPageIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = Math.Max(0, Math.Min(WizardPages.Count - 1, value));
                foreach (WizardPage page in WizardPages)
                    page.Visible = page == SelectedPage;
                header.Visible = SelectedPage.InteriorPage;
                header.Text = SelectedPage.PageTitle;
                UpdateButtons();
            }
        }

        /// <summary>
        /// A step that its handler did not cancel closes the form with the given result.
        /// </summary>
        private void Close(bool go, DialogResult result)
        {
            Form form = FindForm();
            if (go && form != null && result != DialogResult.None)
                form.DialogResult = result;
        }

        internal void UpdateButtons()
        {
            WizardPage page = SelectedPage;
            if (page == null)
                return;
            bool last = selectedIndex == WizardPages.Count - 1;
            BackButton.Enabled = selectedIndex > 0;
            NextButton.Enabled = !last;
            FinishButton.Enabled = page.FinishButtonEnabled == eWizardButtonState.True
                                   || (page.FinishButtonEnabled == eWizardButtonState.Auto && last);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            SelectedPageIndex = selectedIndex;
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            foreach (WizardPage page in WizardPages)
            {
                int top = page.InteriorPage ? header.Height : 0;
                page.SetBounds(0, top, Width, Height - footer.Height - top);
            }
        }

        public class WizardPageCollection : Collection<WizardPage>
        {
            private readonly Wizard owner;

            internal WizardPageCollection(Wizard owner)
            {
                this.owner = owner;
            }

            public void AddRange(WizardPage[] pages)
            {
                foreach (WizardPage page in pages)
                    Add(page);
            }

            protected override void InsertItem(int index, WizardPage item)
            {
                base.InsertItem(index, item);
                owner.Controls.Add(item);
                owner.SelectedPageIndex = Math.Max(0, owner.selectedIndex);
            }
        }
    }
}
