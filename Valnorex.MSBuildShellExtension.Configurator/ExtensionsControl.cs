/*
 * Lets the user browse and edit a shared list of file extensions, each with a .NET version and a
 * set of targets taken from the DomainModelFacade singleton. The constructor fills the list box
 * and the checkbox list of target titles from the facade. Selecting an entry loads it into the
 * editor and makes it currentSelected, and the Validated handlers of the version combo box and the
 * target list then write edits into that object. New, Add and Remove move the control between
 * browsing and entry mode by passing nested IState objects to StateController.ChangeState. Add
 * checks the inputs, creates the entry through the facade and selects it, while Remove only flags
 * the entry and drops it from the list box.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Valnorex.MSBuildShellExtension.DomainModel;

namespace Valnorex.MSBuildShellExtension.Configurator
{
    /// <summary>
    /// Editor for the shared extension list: the list box on the left picks an entry, and the group
    /// box edits its file extension, .NET version and targets. Edits to an existing entry are
    /// written back when a control is validated, not when it changes.
    /// </summary>
    public class ExtensionsControl : UserControl
    {
        /// <summary>
        /// The extension that the Validated handlers write into. Only SelectedIndexChanged sets it,
        /// and newButton_Click clears it to null for entry mode.
        /// </summary>
        private DomainModel.Extension currentSelected;
        /// <summary>
        /// The facade's list, fetched once in the constructor and appended to by addButton_Click.
        /// Removed entries stay in it with Deleted set.
        /// </summary>
        private readonly IList<DomainModel.Extension> extensions;
        private IContainer components;
        private ListBox extensionsListBox;
        private Button removeButton;
        private Button newButton;
        private Label label1;
        private GroupBox groupBox1;
        private TextBox fileExtensionTextBox;
        private Label label3;
        private Label label2;
        private ListView targetsListView;
        private Button addButton;
        private ErrorProvider errorProvider1;
        private ComboBox dotNetVersionComboBox;
        private Label label4;
		
		#region Constructor

        public ExtensionsControl()
        {
            InitializeComponent();
            extensions = DomainModelFacade.Instance.Extensions;
            foreach (DomainModel.Extension extension in extensions)
            {
                extensionsListBox.Items.Add(extension);
            }
            
            // Items carry only the title text, so every later match between an item and a Target
            // compares titles.
            foreach (DomainModel.Target target in DomainModelFacade.Instance.Targets)
            {
                targetsListView.Items.Add(target.Title);
            }

            extensionsListBox.Focus();
            // Selecting index 0 fills the editor through SelectedIndexChanged. An empty list has
            // no index 0, so it is skipped.
            if (extensionsListBox.Items.Count > 0)
            {
                extensionsListBox.SelectedIndex = 0;
            }
        }

		#endregion

        #region ExtensionsListBox Event handler

        /// <summary>
        /// A null selection, as after Remove or New, leaves the editor and currentSelected
        /// untouched.
        /// </summary>
        private void extensionsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var extension = (DomainModel.Extension)extensionsListBox.SelectedItem;
            if (extension != null)
            {
                // Checks left over from the previously shown extension are cleared first, so only
                // this extension's targets end up checked.
                clearChecked();
                fileExtensionTextBox.Text = extension.FileExtension;

                // An empty version falls back to the first combo item, "v2.0.50727".
                if (string.IsNullOrEmpty(extension.DotNetVersion))
                {
                    dotNetVersionComboBox.SelectedIndex = 0;
                }
                else
                {
                    dotNetVersionComboBox.SelectedItem = extension.DotNetVersion;
                }

                // Each target checks every item whose text equals its title, so duplicate titles
                // are all checked. A target with no matching item is skipped without any error.
                foreach (DomainModel.Target target in extension.Targets)
                {
                    foreach (ListViewItem lvi in targetsListView.Items)
                    {
                        if (lvi.Text.Equals(target.Title))
                        {
                            lvi.Checked = true;
                        }
                    }
                }

                currentSelected = extension;
            }
        }
        #endregion
        #region TargetsListView Event handler

        /// <summary>
        /// Items are rebuilt from the facade's targets each time visibility changes. Checks are
        /// then restored from currentSelected by title.
        /// </summary>
        private void targetsListView_VisibleChanged(object sender, EventArgs e)
        {
            // Clearing drops every check, so the list is rebuilt from the facade's current targets
            // and the checks are then reapplied.
            targetsListView.Items.Clear();
            foreach (DomainModel.Target target in DomainModelFacade.Instance.Targets)
            {
                targetsListView.Items.Add(target.Title);
            }

            // With no selection, as in entry mode, all the rebuilt items stay unchecked.
            if (currentSelected != null)
            {
                foreach (DomainModel.Target target in currentSelected.Targets)
                {
                    foreach (ListViewItem lvi in targetsListView.Items)
                    {
                        if (lvi.Text.Equals(target.Title))
                        {
                            lvi.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the checkbox state back into currentSelected, matching items to targets by title.
        /// Checking a target that is still present only takes it out of ToDeleteTargets. Checking
        /// an absent one adds the facade's target with that title. Unchecking moves it from Targets
        /// to ToDeleteTargets and sets Modified.
        /// </summary>
        private void targetsListView_Validated(object sender, EventArgs e)
        {
            // In entry mode currentSelected is null, so checks made for a new entry are read only
            // by addButton_Click.
            if (currentSelected != null)
            {
                foreach (ListViewItem listViewItem in targetsListView.Items)
                {
                    if (listViewItem.Checked)
                    {
                        var present = false;
                        foreach (DomainModel.Target target in currentSelected.Targets)
                        {
                            if (target.Title.Equals(listViewItem.Text))
                            {
                                present = true;
                                // For example, if currentSelected.Targets holds "Build" and
                                // ToDeleteTargets also holds it, keeping "Build" checked removes
                                // it from ToDeleteTargets. Modified is not set on this path.
                                if (currentSelected.ToDeleteTargets.Contains(target))
                                {
                                    currentSelected.ToDeleteTargets.Remove(target);
                                }
                            }
                        }

                        if (!present)
                        {
                            // If no facade target has the item's title, nothing is added and
                            // Modified is left unchanged.
                            foreach (DomainModel.Target target in DomainModelFacade.Instance.Targets)
                            {
                                if (target.Title.Equals(listViewItem.Text))
                                {
                                    currentSelected.Targets.Add(target);
                                    currentSelected.Modified = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Removals are collected first so Targets is not changed while it is being
                        // enumerated.
                        var targetsToRemove = new List<DomainModel.Target>();
                        foreach (DomainModel.Target target in currentSelected.Targets)
                        {
                            if (target.Title.Equals(listViewItem.Text))
                            {
                                targetsToRemove.Add(target);
                            }
                        }

                        foreach (DomainModel.Target target in targetsToRemove)
                        {
                            // Modified changes only when at least one target is removed. An
                            // unchecked item that matches none of the current targets leaves the
                            // extension as it was.
                            currentSelected.Targets.Remove(target);
                            currentSelected.Modified = true;
                            currentSelected.ToDeleteTargets.Add(target);
                        }
                    }
                }
            }
        }

        #endregion
		#region Buttons Event handler

        private void removeButton_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so a click with no selection does
            // nothing.
            if (extensionsListBox.SelectedIndex != -1)
            {
                var extension = (DomainModel.Extension)extensionsListBox.SelectedItem;
                // The extension is only flagged and stays in the shared list, so the deletion can
                // be saved later.
                extension.Deleted = true;
                extensionsListBox.Items.Remove(extension);
                // currentSelected is not cleared here, so it still refers to the removed extension
                // until another item is selected.
                StateController.ChangeState(new RemoveExtensionState(this));
            }
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // Cleared so the validated handlers do not write the new entry's inputs into the
            // previously selected extension.
            currentSelected = null;
            // The state's Activate also clears the list box selection. Because the handler ignores
            // a null item, currentSelected stays null.
            StateController.ChangeState(new NewExtensionState(this));
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, clearing the earlier error each time.
        /// For example, "csproj" passes, while ".csproj" and "a;b" fail. The duplicate test is
        /// case-sensitive, so "CSPROJ" is accepted beside "csproj". It only sees entries still in
        /// the list box, so a removed extension can be added again.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            // Only null or "" fail here. A value of spaces, such as " ", passes this check and the
            // ones that follow.
            if (string.IsNullOrEmpty(fileExtensionTextBox.Text))
            {
                errorProvider1.SetError(fileExtensionTextBox, "File extension cannot be empty.");
                fileExtensionTextBox.Focus();
                return;
            }

            errorProvider1.SetError(fileExtensionTextBox, "");
            if (fileExtensionTextBox.Text.Contains(";"))
            {
                errorProvider1.SetError(fileExtensionTextBox, "File extension cannot contain ';'.");
                fileExtensionTextBox.Focus();
                return;
            }
            errorProvider1.SetError(fileExtensionTextBox, "");
            if (fileExtensionTextBox.Text.StartsWith("."))
            {
                errorProvider1.SetError(fileExtensionTextBox, "Do not start with '.'. Examples: 'targets' or 'csproj'.");
                fileExtensionTextBox.Focus();
                return;
            }
            errorProvider1.SetError(fileExtensionTextBox, "");
            // The list box items are the Extension objects themselves, so each is cast back and
            // its FileExtension is compared with the typed text.
            foreach (DomainModel.Extension extension in extensionsListBox.Items)
            {
                if (extension.FileExtension.Equals(fileExtensionTextBox.Text))
                {
                    errorProvider1.SetError(fileExtensionTextBox, "File extension already added to the extensions list.");
                    fileExtensionTextBox.Focus();
                    return;
                }
            }
            errorProvider1.SetError(fileExtensionTextBox, "");

            // Text is checked rather than SelectedItem. The combo box keeps the default DropDown
            // style, so a typed value such as "v4.0" passes and is passed to AddExtension.
            if (string.IsNullOrEmpty(dotNetVersionComboBox.Text))
            {
                errorProvider1.SetError(dotNetVersionComboBox, "Select a .NET version.");
                dotNetVersionComboBox.Focus();
                return;
            }
            errorProvider1.SetError(dotNetVersionComboBox, "");

            IList<DomainModel.Target> targets = new List<DomainModel.Target>();
            foreach (ListViewItem lvi in targetsListView.Items)
            {
                if (lvi.Checked)
                {
                    // Each checked item's title is resolved to a facade Target through
                    // FindTargetByTitle.
                    targets.Add(DomainModelFacade.Instance.FindTargetByTitle(lvi.Text));
                }
            }

            // For example, a valid "csproj" with no target checked stops here with an error on the
            // list view.
            if (targets.Count == 0)
            {
                errorProvider1.SetError(targetsListView, "Select at least one target for the new extension.");
                targetsListView.Focus();
                return;
            }
            errorProvider1.SetError(targetsListView, "");

            // Switched before adding so the file extension box locks and New/Remove come back for
            // the new entry.
            StateController.ChangeState(new AddExtensionState(this));
            // The new entry is created from the raw text of the two inputs and the resolved
            // targets.
            var extToAdd =
                DomainModelFacade.Instance.AddExtension(fileExtensionTextBox.Text, dotNetVersionComboBox.Text, targets);
            extToAdd.Modified = true;
            extensionsListBox.Items.Add(extToAdd);
            // The entry is added both to the list box and to the shared list held since
            // construction.
            extensions.Add(extToAdd);
            // Selecting the new item raises SelectedIndexChanged, which reloads the editor and
            // makes it currentSelected.
            extensionsListBox.SelectedItem = extToAdd;
        }

        #endregion

        /// <summary>
        /// Only existing entries are updated here. A new entry's version goes through AddExtension
        /// instead.
        /// </summary>
        private void dotNetVersionComboBox_Validated(object sender, EventArgs e)
        {
            // SelectedItem is null when the typed text matches no item, and the version is then
            // left unchanged. Validated fires only after the combo box loses focus and passes
            // validation.
            if (currentSelected != null && dotNetVersionComboBox.SelectedItem != null)
            {
                currentSelected.DotNetVersion = dotNetVersionComboBox.SelectedItem.ToString();
            }
        }

		#region Windows Form Designer generated code

        /// <summary>
        /// The designer components container holds errorProvider1, so disposing it releases the
        /// error provider too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Sets the starting state as browsing mode: addButton and fileExtensionTextBox start
        /// disabled, so a new file extension can only be typed after New. The combo box gets two
        /// version items, and the target list shows checkboxes in List view.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            extensionsListBox = new ListBox();
            removeButton = new Button();
            newButton = new Button();
            label1 = new Label();
            groupBox1 = new GroupBox();
            dotNetVersionComboBox = new ComboBox();
            label4 = new Label();
            addButton = new Button();
            targetsListView = new ListView();
            label2 = new Label();
            fileExtensionTextBox = new TextBox();
            label3 = new Label();
            errorProvider1 = new ErrorProvider(components);
            groupBox1.SuspendLayout();
            ((ISupportInitialize)(errorProvider1)).BeginInit();
            SuspendLayout();
            // 
            // extensionsListBox
            // 
            extensionsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            extensionsListBox.FormattingEnabled = true;
            extensionsListBox.Location = new System.Drawing.Point(6, 20);
            extensionsListBox.Name = "extensionsListBox";
            extensionsListBox.Size = new System.Drawing.Size(116, 342);
            extensionsListBox.TabIndex = 0;
            extensionsListBox.SelectedIndexChanged += new EventHandler(extensionsListBox_SelectedIndexChanged);
            // 
            // removeButton
            // 
            removeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            removeButton.Location = new System.Drawing.Point(67, 364);
            removeButton.Name = "removeButton";
            removeButton.Size = new System.Drawing.Size(55, 23);
            removeButton.TabIndex = 2;
            removeButton.Text = "&Remove";
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += new EventHandler(removeButton_Click);
            // 
            // newButton
            // 
            newButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            newButton.Location = new System.Drawing.Point(6, 364);
            newButton.Name = "newButton";
            newButton.Size = new System.Drawing.Size(55, 23);
            newButton.TabIndex = 1;
            newButton.Text = "&New";
            newButton.UseVisualStyleBackColor = true;
            newButton.Click += new EventHandler(newButton_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(3, 4);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(61, 13);
            label1.TabIndex = 6;
            label1.Text = "Extensions:";
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(dotNetVersionComboBox);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(addButton);
            groupBox1.Controls.Add(targetsListView);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(fileExtensionTextBox);
            groupBox1.Controls.Add(label3);
            groupBox1.Location = new System.Drawing.Point(129, 4);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(276, 291);
            groupBox1.TabIndex = 7;
            groupBox1.TabStop = false;
            groupBox1.Text = "Extension";
            // 
            // dotNetVersionComboBox
            // 
            dotNetVersionComboBox.FormattingEnabled = true;
            dotNetVersionComboBox.Items.AddRange(new object[] {
            "v2.0.50727",
            "v3.5"});
            dotNetVersionComboBox.Location = new System.Drawing.Point(5, 73);
            dotNetVersionComboBox.Margin = new Padding(2, 2, 2, 2);
            dotNetVersionComboBox.Name = "dotNetVersionComboBox";
            dotNetVersionComboBox.Size = new System.Drawing.Size(92, 21);
            dotNetVersionComboBox.TabIndex = 4;
            dotNetVersionComboBox.Validated += new EventHandler(dotNetVersionComboBox_Validated);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(3, 57);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(72, 13);
            label4.TabIndex = 21;
            label4.Text = ".NET version:";
            // 
            // addButton
            // 
            addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            addButton.Enabled = false;
            addButton.Location = new System.Drawing.Point(202, 262);
            addButton.Name = "addButton";
            addButton.Size = new System.Drawing.Size(47, 23);
            addButton.TabIndex = 6;
            addButton.Text = "&Add";
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += new EventHandler(addButton_Click);
            // 
            // targetsListView
            // 
            targetsListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            targetsListView.CheckBoxes = true;
            targetsListView.Location = new System.Drawing.Point(5, 112);
            targetsListView.Name = "targetsListView";
            targetsListView.Size = new System.Drawing.Size(245, 143);
            targetsListView.TabIndex = 5;
            targetsListView.UseCompatibleStateImageBehavior = false;
            targetsListView.View = View.List;
            targetsListView.VisibleChanged += new EventHandler(targetsListView_VisibleChanged);
            targetsListView.Validated += new EventHandler(targetsListView_Validated);
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 95);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(56, 13);
            label2.TabIndex = 20;
            label2.Text = "Extension:";
            // 
            // fileExtensionTextBox
            // 
            fileExtensionTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            fileExtensionTextBox.Enabled = false;
            fileExtensionTextBox.Location = new System.Drawing.Point(5, 36);
            fileExtensionTextBox.Name = "fileExtensionTextBox";
            fileExtensionTextBox.Size = new System.Drawing.Size(245, 20);
            fileExtensionTextBox.TabIndex = 3;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(3, 20);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(74, 13);
            label3.TabIndex = 18;
            label3.Text = "File extension:";
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // ExtensionsControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(groupBox1);
            Controls.Add(label1);
            Controls.Add(removeButton);
            Controls.Add(newButton);
            Controls.Add(extensionsListBox);
            Name = "ExtensionsControl";
            Size = new System.Drawing.Size(408, 390);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ((ISupportInitialize)(errorProvider1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

		#endregion

        #region Private State classes
        /// <summary>
        /// Puts the editor into entry mode. Only Add stays active among the buttons, and the
        /// version defaults to the first combo item.
        /// </summary>
        private class NewExtensionState : IState
        {
            /// <summary>
            /// The control whose private fields this state changes. A nested class can reach them
            /// directly.
            /// </summary>
            private readonly ExtensionsControl control;

            public NewExtensionState(ExtensionsControl control)
            {
                this.control = control;
            }

            public void Activate()
            {
                // Clearing the selection raises SelectedIndexChanged with a null item, which the
                // handler ignores.
                control.extensionsListBox.SelectedIndex = -1;
                control.fileExtensionTextBox.Text = "";
                control.fileExtensionTextBox.Enabled = true;
                // Index 0 is always valid because InitializeComponent adds two items to the combo
                // box.
                control.dotNetVersionComboBox.SelectedIndex = 0;
                control.dotNetVersionComboBox.Enabled = true;
                control.clearChecked();
                // New and Remove stay disabled until AddExtensionState runs after a successful
                // Add.
                control.newButton.Enabled = false;
                control.removeButton.Enabled = false;
                control.addButton.Enabled = true;
                // Focus goes to the file extension box so the user can start typing at once.
                control.fileExtensionTextBox.Focus();
            }
        }

        /// <summary>
        /// Blanks the editor after a removal but leaves the button states as they were.
        /// </summary>
        private class RemoveExtensionState : IState
        {
            private readonly ExtensionsControl control;

            public RemoveExtensionState(ExtensionsControl control)
            {
                this.control = control;
            }

            public void Activate()
            {
                // The text and checks are cleared, but the version box is reset to index 0 instead
                // of being emptied.
                control.fileExtensionTextBox.Text = "";
                control.dotNetVersionComboBox.SelectedIndex = 0;
                control.clearChecked();
            }
        }

        /// <summary>
        /// Leaves entry mode: the file extension becomes read-only and New/Remove return.
        /// </summary>
        private class AddExtensionState : IState
        {
            private readonly ExtensionsControl control;

            public AddExtensionState(ExtensionsControl control)
            {
                this.control = control;
            }

            public void Activate()
            {
                // A saved entry's file extension can no longer be edited. Only its version and
                // targets remain editable through the Validated handlers.
                control.fileExtensionTextBox.Enabled = false;
                control.newButton.Enabled = true;
                control.removeButton.Enabled = true;
                control.addButton.Enabled = false;
            }
        }

        #endregion
        #region Other private methods

        /// <summary>
        /// Unchecks every target item without touching currentSelected's targets.
        /// </summary>
        private void clearChecked()
        {
            // Used by SelectedIndexChanged and by the New and Remove states, before any checks are
            // reapplied or after the editor is emptied.
            foreach (ListViewItem lvi in targetsListView.Items)
            {
                lvi.Checked = false;
            }
        }
        #endregion
    }
}
