/*
 * Shows the facade's targets in a list box and edits the selected one in a side panel, writing
 * each field back to that target when focus leaves it. The field currentSelected links the two:
 * SelectedIndexChanged fills the panel and then sets it, and the Validated handlers write only
 * while it is non-null. Three nested states switch the panel between editing, entering a new
 * target and an empty list. New clears currentSelected and blanks the form, and Add builds the
 * target through the facade and selects it. Remove flags the target Deleted, drops it from every
 * extension that lists it and reselects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valnorex.MSBuildShellExtension.DomainModel;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Lists and edits the build targets held by DomainModelFacade. The target, verbosity,
    /// configuration and error-list fields write to the selected target when focus leaves them.
    /// </summary>
    public class TargetControl : UserControl
    {
        /// <summary>
        /// The target the Validated handlers write to. Only SelectedIndexChanged sets it to a
        /// target and only newButton_Click sets it to null, so it stays null from New until Add
        /// selects the new item.
        /// </summary>
        private DomainModel.Target currentSelected;

        /// <summary>
        /// InitializeComponent runs first so the list box and combo boxes exist before they are
        /// filled.
        /// </summary>
        public TargetControl()
        {
            InitializeComponent();

            // The list box holds the Target objects from Targets, so every handler casts
            // SelectedItem back to Target.
            foreach (var item in DomainModelFacade.Instance.Targets)
            {
                this.targetsListBox.Items.Add(item);
            }

            // The combo boxes are filled before any item is selected. The selection handler sets
            // SelectedItem, and a value that is not in the list matches nothing.
            this.verbosityComboBox.Items.AddRange(DomainModel.MSBuildConvertions.GetAllVerbosities());
            this.configurationComboBox.Items.AddRange(DomainModel.MSBuildConvertions.GetAllConfigurations());

            this.targetsListBox.Focus();

            // Selecting index 0 raises SelectedIndexChanged, which fills the editor. With an empty
            // list the editor keeps its designer state, with Title and Add disabled.
            if (targetsListBox.Items.Count > 0)
                targetsListBox.SelectedIndex = 0;
        }

        #region Event Handling

        private void targetsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var target = (DomainModel.Target)targetsListBox.SelectedItem;
            // SelectedItem is null after the selection is cleared, either by index -1 in new mode
            // or by a removal. The fields and currentSelected are then left as they were.
            if (target != null)
            {
                titleTextBox.Text = target.Title;
                targetTextBox.Text = target.MSBuildTarget;
                showErrorListCheckBox.Checked = target.ShowErrorList;

                verbosityComboBox.SelectedItem = target.Verbosity;
                configurationComboBox.SelectedItem = target.Configuration;

                // This is switched only after the fields show the new target, so the Validated
                // handlers write to the target whose values are on screen.
                currentSelected = target;
            }
        }

        private void targetTextBox_Validated(object sender, EventArgs e)
        {
            if (currentSelected != null && !targetTextBox.Text.Equals(currentSelected.MSBuildTarget))
                currentSelected.MSBuildTarget = targetTextBox.Text;
        }

        private void showErrorListCheckBox_Validated(object sender, EventArgs e)
        {
            if (currentSelected != null && showErrorListCheckBox.Checked != currentSelected.ShowErrorList)
                currentSelected.ShowErrorList = showErrorListCheckBox.Checked;
        }

        /// <summary>
        /// Cancelling keeps focus in the combo box, and Validated is not raised, so the Validated
        /// handler's cast never sees a null item. Typed text that matches no list entry leaves
        /// SelectedItem null and fails this check.
        /// </summary>
        private void verbosityComboBox_Validating(object sender, CancelEventArgs e)
        {
            if (verbosityComboBox.SelectedItem == null)
            {
                MessageBox.Show("Not a valid verbosity level.");
                e.Cancel = true;
            }
        }

        private void verbosityComboBox_Validated(object sender, EventArgs e)
        {
            if (currentSelected != null && !verbosityComboBox.SelectedItem.Equals(currentSelected.Verbosity))
                currentSelected.Verbosity = (DomainModel.Verbosity)verbosityComboBox.SelectedItem;
        }

        private void configurationComboBox_Validated(object sender, EventArgs e)
        {
            if (currentSelected != null && !configurationComboBox.SelectedItem.Equals(currentSelected.Configuration))
                currentSelected.Configuration = (DomainModel.Configuration)configurationComboBox.SelectedItem;
        }

        /// <summary>
        /// Same rule as the verbosity check, applied to the configuration list.
        /// </summary>
        private void configurationComboBox_Validating(object sender, CancelEventArgs e)
        {
            if (configurationComboBox.SelectedItem == null)
            {
                MessageBox.Show("Not a valid configuration.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Does nothing when no item is selected, as after New has cleared the selection.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            if (targetsListBox.SelectedIndex != -1)
            {
                var target = (DomainModel.Target)targetsListBox.Items[targetsListBox.SelectedIndex];
                // The Deleted flag is set on the object itself, so it still carries the removal
                // after the list box drops it.
                target.Deleted = true;
                targetsListBox.Items.Remove(target);

                // Each extension that lists the target moves it to ToDeleteTargets. The removal
                // stays recorded on that extension after the target leaves Targets.
                foreach (var extension in DomainModelFacade.Instance.Extensions)
                {
                    // Example: a target listed by two extensions ends up in both ToDeleteTargets
                    // lists and in neither Targets list.
                    if (extension.Targets.Contains(target))
                    {
                        extension.ToDeleteTargets.Add(target);
                        extension.Targets.Remove(target);
                    }
                }

                // Removing the item clears the selection. This state selects the first remaining
                // target, or blanks and disables the editor when none is left.
                StateController.ChangeState(new RemoveTargetState(this));
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // Cleared before the blank form is shown. The Validated handlers then find no target,
            // so the empty fields are not written back onto the target that was selected before.
            currentSelected = null;
            StateController.ChangeState(new NewContextMenuItemState(this));
        }

        /// <summary>
        /// Example: Title "Rebuild" with an empty Target clears the title error, marks the target
        /// box with "Target cannot be empty." and focuses it. Nothing is added and the state stays
        /// as it was.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            // Fields are checked in tab order, and the first empty one gets the error and the
            // focus. Each check that passes clears its earlier error.
            if (string.IsNullOrEmpty(titleTextBox.Text))
            {
                errorProvider1.SetError(titleTextBox, "Title cannot be empty.");
                titleTextBox.Focus();
                return;
            }
            errorProvider1.SetError(titleTextBox, "");

            if (string.IsNullOrEmpty(targetTextBox.Text))
            {
                errorProvider1.SetError(targetTextBox, "Target cannot be empty.");
                targetTextBox.Focus();
                return;
            }
            errorProvider1.SetError(targetTextBox, "");

            // The combo boxes are checked by their SelectedItem, which the casts below need; text
            // that is no entry of the list leaves none.
            if (verbosityComboBox.SelectedItem == null)
            {
                errorProvider1.SetError(verbosityComboBox, "Verbosity cannot be empty.");
                verbosityComboBox.Focus();
                return;
            }
            errorProvider1.SetError(verbosityComboBox, "");

            if (configurationComboBox.SelectedItem == null)
            {
                errorProvider1.SetError(configurationComboBox, "Configuration cannot be empty.");
                configurationComboBox.Focus();
                return;
            }
            errorProvider1.SetError(configurationComboBox, "");

            // The state is switched before the target is created, which disables Title and Add and
            // enables New and Remove again.
            StateController.ChangeState(new AddContextMenuItemState(this));
            // AddTarget takes the title, MSBuild target, verbosity, configuration and error-list
            // flag in that order. The casts see non-null items because the checks above return
            // otherwise.
            DomainModel.Target newTarget = DomainModelFacade.Instance.AddTarget(titleTextBox.Text, targetTextBox.Text, (DomainModel.Verbosity)verbosityComboBox.SelectedItem, (DomainModel.Configuration)configurationComboBox.SelectedItem, showErrorListCheckBox.Checked);
            // The new target is flagged Modified as soon as it is created.
            newTarget.Modified = true;
            targetsListBox.Items.Add(newTarget);
            // Selecting the new item raises SelectedIndexChanged, which makes it currentSelected
            // so later edits go to it.
            targetsListBox.SelectedItem = newTarget;
        }

        /// <summary>
        /// This is the handler wired to the combo box's Validated event. It writes the choice to
        /// currentSelected each time focus leaves, with no check for a change.
        /// </summary>
        private void verbosityComboBox_Validated_1(object sender, EventArgs e)
        {
            // This runs only after verbosityComboBox_Validating has passed, so SelectedItem is
            // non-null here. It does nothing in new mode, where currentSelected is null.
            if (currentSelected != null)
                currentSelected.Verbosity = (DomainModel.Verbosity)verbosityComboBox.SelectedItem;
        }

        /// <summary>
        /// Wired to the configuration combo box's Validated event. configurationComboBox_Validating
        /// has already rejected a null item, and nothing is written while currentSelected is null.
        /// </summary>
        private void configurationComboBox_Validated_1(object sender, EventArgs e)
        {
            if (currentSelected != null)
                currentSelected.Configuration = (DomainModel.Configuration)configurationComboBox.SelectedItem;
        }

        /// <summary>
        /// Wired to the target text box's Validated event. Unlike Add, it has no emptiness check,
        /// so an emptied target text is written to the selected target.
        /// </summary>
        private void targetTextBox_Validated_1(object sender, EventArgs e)
        {
            if (currentSelected != null)
                currentSelected.MSBuildTarget = targetTextBox.Text;
        }

        /// <summary>
        /// Wired to the check box's Validated event, which runs when focus leaves the box, not on
        /// each click.
        /// </summary>
        private void showErrorListCheckBox_Validated_1(object sender, EventArgs e)
        {
            if (currentSelected != null)
                currentSelected.ShowErrorList = showErrorListCheckBox.Checked;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Holds the ErrorProvider, which is created with this container, so Dispose releases the
        /// provider through it.
        /// </summary>
        private IContainer components;
        private Button newButton;
        private Button removeButton;
        private ListBox targetsListBox;
        private Label label2;
        private ErrorProvider errorProvider1;
        private GroupBox targetGroupBox;
        private ComboBox configurationComboBox;
        private Label label6;
        private Button addButton;
        private CheckBox showErrorListCheckBox;
        private ComboBox verbosityComboBox;
        private Label label5;
        private TextBox targetTextBox;
        private Label label4;
        private TextBox titleTextBox;
        private Label label3;

        /// <summary>
        /// The designer container is disposed only when disposing is true, not on the finalizer
        /// path. UserControl then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab order runs Title, Target, Verbosity, Configuration, the error-list check box and
        /// Add, which matches the order addButton_Click checks its fields. Title and Add start
        /// disabled. Every editable field except Title has a Validated handler, so title edits
        /// reach no target.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.newButton = new Button();
            this.removeButton = new Button();
            this.targetsListBox = new ListBox();
            this.label2 = new Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.targetGroupBox = new GroupBox();
            this.configurationComboBox = new ComboBox();
            this.label6 = new Label();
            this.addButton = new Button();
            this.showErrorListCheckBox = new CheckBox();
            this.verbosityComboBox = new ComboBox();
            this.label5 = new Label();
            this.targetTextBox = new TextBox();
            this.label4 = new Label();
            this.titleTextBox = new TextBox();
            this.label3 = new Label();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.targetGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // newButton
            // 
            this.newButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.newButton.Location = new Point(7, 289);
            this.newButton.Name = "newButton";
            this.newButton.Size = new Size(55, 23);
            this.newButton.TabIndex = 1;
            this.newButton.Text = "&New";
            this.newButton.UseVisualStyleBackColor = true;
            this.newButton.Click += new EventHandler(this.newButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.removeButton.Location = new Point(68, 289);
            this.removeButton.Name = "removeButton";
            this.removeButton.Size = new Size(55, 23);
            this.removeButton.TabIndex = 2;
            this.removeButton.Text = "&Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            // 
            // targetsListBox
            // 
            this.targetsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.targetsListBox.FormattingEnabled = true;
            this.targetsListBox.Location = new Point(7, 19);
            this.targetsListBox.Name = "targetsListBox";
            this.targetsListBox.Size = new Size(116, 264);
            this.targetsListBox.TabIndex = 0;
            this.targetsListBox.SelectedIndexChanged += new EventHandler(this.targetsListBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(4, 3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(46, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Targets:";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // targetGroupBox
            // 
            this.targetGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.targetGroupBox.Controls.Add(this.configurationComboBox);
            this.targetGroupBox.Controls.Add(this.label6);
            this.targetGroupBox.Controls.Add(this.addButton);
            this.targetGroupBox.Controls.Add(this.showErrorListCheckBox);
            this.targetGroupBox.Controls.Add(this.verbosityComboBox);
            this.targetGroupBox.Controls.Add(this.label5);
            this.targetGroupBox.Controls.Add(this.targetTextBox);
            this.targetGroupBox.Controls.Add(this.label4);
            this.targetGroupBox.Controls.Add(this.titleTextBox);
            this.targetGroupBox.Controls.Add(this.label3);
            this.targetGroupBox.Location = new Point(130, 4);
            this.targetGroupBox.Name = "targetGroupBox";
            this.targetGroupBox.Size = new Size(271, 251);
            this.targetGroupBox.TabIndex = 6;
            this.targetGroupBox.TabStop = false;
            this.targetGroupBox.Text = "Target";
            // 
            // configurationComboBox
            // 
            this.configurationComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.configurationComboBox.FormattingEnabled = true;
            this.configurationComboBox.Location = new Point(7, 171);
            this.configurationComboBox.Name = "configurationComboBox";
            this.configurationComboBox.Size = new Size(244, 21);
            this.configurationComboBox.TabIndex = 6;
            this.configurationComboBox.Validated += new EventHandler(this.configurationComboBox_Validated_1);
            this.configurationComboBox.Validating += new CancelEventHandler(this.configurationComboBox_Validating);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(5, 155);
            this.label6.Name = "label6";
            this.label6.Size = new Size(72, 13);
            this.label6.TabIndex = 24;
            this.label6.Text = "Configuration:";
            // 
            // addButton
            // 
            this.addButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.addButton.Enabled = false;
            this.addButton.Location = new Point(204, 222);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(47, 23);
            this.addButton.TabIndex = 8;
            this.addButton.Text = "&Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // showErrorListCheckBox
            // 
            this.showErrorListCheckBox.AutoSize = true;
            this.showErrorListCheckBox.Location = new Point(6, 199);
            this.showErrorListCheckBox.Name = "showErrorListCheckBox";
            this.showErrorListCheckBox.Size = new Size(92, 17);
            this.showErrorListCheckBox.TabIndex = 7;
            this.showErrorListCheckBox.Text = "Show error list";
            this.showErrorListCheckBox.UseVisualStyleBackColor = true;
            this.showErrorListCheckBox.Validated += new EventHandler(this.showErrorListCheckBox_Validated_1);
            // 
            // verbosityComboBox
            // 
            this.verbosityComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.verbosityComboBox.FormattingEnabled = true;
            this.verbosityComboBox.Location = new Point(7, 124);
            this.verbosityComboBox.Name = "verbosityComboBox";
            this.verbosityComboBox.Size = new Size(244, 21);
            this.verbosityComboBox.TabIndex = 5;
            this.verbosityComboBox.Validated += new EventHandler(this.verbosityComboBox_Validated_1);
            this.verbosityComboBox.Validating += new CancelEventHandler(this.verbosityComboBox_Validating);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(6, 107);
            this.label5.Name = "label5";
            this.label5.Size = new Size(53, 13);
            this.label5.TabIndex = 20;
            this.label5.Text = "Verbosity:";
            // 
            // targetTextBox
            // 
            this.targetTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.targetTextBox.Location = new Point(7, 80);
            this.targetTextBox.Name = "targetTextBox";
            this.targetTextBox.Size = new Size(244, 20);
            this.targetTextBox.TabIndex = 4;
            this.targetTextBox.Validated += new EventHandler(this.targetTextBox_Validated_1);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 64);
            this.label4.Name = "label4";
            this.label4.Size = new Size(41, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Target:";
            // 
            // titleTextBox
            // 
            this.titleTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.titleTextBox.Enabled = false;
            this.titleTextBox.Location = new Point(6, 36);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new Size(245, 20);
            this.titleTextBox.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 20);
            this.label3.Name = "label3";
            this.label3.Size = new Size(30, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "Title:";
            // 
            // TargetControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.targetGroupBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.targetsListBox);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.newButton);
            this.Name = "TargetControl";
            this.Size = new Size(404, 317);
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.targetGroupBox.ResumeLayout(false);
            this.targetGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Restores the panel after a removal. It holds the control so Activate can reach its
        /// private fields.
        /// </summary>
        private class RemoveTargetState : IState
        {
            private readonly TargetControl targetControl;

            public RemoveTargetState(TargetControl targetControl)
            {
                this.targetControl = targetControl;
            }

            public void Activate()
            {
                // Every field is cleared and disabled only when no target is left, including Add
                // and Remove; New stays enabled.
                if (targetControl.targetsListBox.Items.Count > 0)
                {
                    // Setting SelectedItem raises SelectedIndexChanged, which refills the fields
                    // and points currentSelected at the first target. The fields keep their
                    // enabled state in this branch.
                    targetControl.targetsListBox.SelectedItem = targetControl.targetsListBox.Items[0];
                }
                else
                {
                    targetControl.titleTextBox.Text = "";
                    targetControl.titleTextBox.Enabled = false;

                    targetControl.targetTextBox.Text = "";
                    targetControl.targetTextBox.Enabled = false;

                    targetControl.verbosityComboBox.Text = "";
                    targetControl.verbosityComboBox.Enabled = false;

                    targetControl.configurationComboBox.Text = "";
                    targetControl.configurationComboBox.Enabled = false;

                    targetControl.showErrorListCheckBox.Checked = false;
                    targetControl.showErrorListCheckBox.Enabled = false;

                    targetControl.addButton.Enabled = false;
                    targetControl.removeButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Ends new-target entry once Add has passed its checks.
        /// </summary>
        private class AddContextMenuItemState : IState
        {
            private readonly TargetControl targetControl;

            public AddContextMenuItemState(TargetControl targetControl)
            {
                this.targetControl = targetControl;
            }

            public void Activate()
            {
                // Title is editable only while a new target is being entered, so an existing
                // target's title is never changed here.
                targetControl.titleTextBox.Enabled = false;
                // New and Remove, which NewContextMenuItemState disabled, are enabled again here.
                targetControl.newButton.Enabled = true;
                targetControl.removeButton.Enabled = true;
                targetControl.addButton.Enabled = false;
            }
        }

        /// <summary>
        /// Puts the panel into new-target entry, with blank text and default choices.
        /// </summary>
        private class NewContextMenuItemState : IState
        {
            private readonly TargetControl targetControl;

            public NewContextMenuItemState(TargetControl targetControl)
            {
                this.targetControl = targetControl;
            }

            public void Activate()
            {
                // Clearing the selection raises SelectedIndexChanged with no item, which the
                // handler ignores.
                targetControl.targetsListBox.SelectedIndex = -1;

                // Title is enabled only here, because new-target entry is the one place a title is
                // typed.
                targetControl.titleTextBox.Text = "";
                targetControl.titleTextBox.Enabled = true;

                targetControl.targetTextBox.Text = "";
                targetControl.targetTextBox.Enabled = true;

                // Defaults for a new target are Normal verbosity, Release configuration and the
                // error list shown. These values must be in the combo box lists to be selected.
                targetControl.verbosityComboBox.SelectedItem = DomainModel.Verbosity.Normal;
                targetControl.verbosityComboBox.Enabled = true;

                // The error list defaults to shown. This value stays on the form until Add reads
                // it, because the Validated handler writes nothing while currentSelected is null.
                targetControl.showErrorListCheckBox.Checked = true;
                targetControl.showErrorListCheckBox.Enabled = true;

                // New and Remove stay disabled while the form is blank, so Add is the button that
                // leaves this mode.
                targetControl.newButton.Enabled = false;
                targetControl.removeButton.Enabled = false;

                targetControl.addButton.Enabled = true;

                // Focus goes to Title, the first field addButton_Click checks.
                targetControl.titleTextBox.Focus();

                targetControl.configurationComboBox.Enabled = true;
                targetControl.configurationComboBox.SelectedItem = DomainModel.Configuration.Release;
            }
        }
    }
}
