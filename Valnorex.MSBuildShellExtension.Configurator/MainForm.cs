/*
 * Builds the configurator window: a tab control with a targets editor and an extensions editor,
 * each docked to fill its page, and a Save button under it. The button's handler hands off to the
 * facade singleton, the same instance the editors add their targets and extensions to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valnorex.MSBuildShellExtension.DomainModel;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// The main window: the targets and extensions editors on two pages, and Save.
    /// </summary>
    public class MainForm : Form
    {
        private TabControl tabControl;
        private TabPage targetsTabPage;
        private TabPage extensionsTabPage;
        private TargetControl targetControl;
        private ExtensionsControl extensionsControl;
        private Button saveButton;

        public MainForm()
        {
            InitializeComponent();
        }

        #region Event Handling

        /// <summary>
        /// The click moves the focus here first, so the field being edited is validated and
        /// written to its target or extension before everything is saved.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            DomainModelFacade.Instance.Save();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout is suspended on each container while children are added and sized, then resumed
        /// without forcing a pass; the anchors let the tabs grow with the window and keep Save at
        /// the bottom right.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.targetsTabPage = new TabPage();
            this.extensionsTabPage = new TabPage();
            this.targetControl = new TargetControl();
            this.extensionsControl = new ExtensionsControl();
            this.saveButton = new Button();
            this.tabControl.SuspendLayout();
            this.targetsTabPage.SuspendLayout();
            this.extensionsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl.Controls.Add(this.targetsTabPage);
            this.tabControl.Controls.Add(this.extensionsTabPage);
            this.tabControl.Location = new Point(6, 6);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(424, 422);
            this.tabControl.TabIndex = 0;
            // 
            // targetsTabPage
            // 
            this.targetsTabPage.Controls.Add(this.targetControl);
            this.targetsTabPage.Name = "targetsTabPage";
            this.targetsTabPage.TabIndex = 0;
            this.targetsTabPage.Text = "Targets";
            // 
            // extensionsTabPage
            // 
            this.extensionsTabPage.Controls.Add(this.extensionsControl);
            this.extensionsTabPage.Name = "extensionsTabPage";
            this.extensionsTabPage.TabIndex = 1;
            this.extensionsTabPage.Text = "Extensions";
            // 
            // targetControl
            // 
            this.targetControl.Dock = DockStyle.Fill;
            this.targetControl.Name = "targetControl";
            this.targetControl.TabIndex = 0;
            // 
            // extensionsControl
            // 
            this.extensionsControl.Dock = DockStyle.Fill;
            this.extensionsControl.Name = "extensionsControl";
            this.extensionsControl.TabIndex = 0;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.saveButton.Location = new Point(355, 434);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new Size(75, 23);
            this.saveButton.TabIndex = 1;
            this.saveButton.Text = "&Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(436, 463);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.saveButton);
            this.Name = "MainForm";
            this.Text = "MSBuild Shell Extension Configurator";
            this.tabControl.ResumeLayout(false);
            this.targetsTabPage.ResumeLayout(false);
            this.extensionsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
