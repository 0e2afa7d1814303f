/*
 * Tests the configurator window by reaching its private controls and handlers through reflection
 * and invoking them as clicks would, over the empty registry the base class prepares. Helpers
 * enter targets and extensions through each editor's New, text boxes and Add, then read back
 * either the error provider's message or the registry values and shell commands that Save
 * produces. Some tests replace the window mid-test, so a fresh editor works on the same facade and
 * its saved state.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ExtensionsControl = Valnorex.MSBuildShellExtension.Configurator.ExtensionsControl;
using MainForm = Valnorex.MSBuildShellExtension.Configurator.MainForm;
using TargetControl = Valnorex.MSBuildShellExtension.Configurator.TargetControl;
using Valnorex.MSBuildShellExtension.DomainModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the main window's controls as a user does, through their own handlers.
    /// </summary>
    public class ConfiguratorTests : RegistryTest
    {
        private MainForm form;

        public ConfiguratorTests()
        {
            // The base constructor runs before this body, so the registry is already emptied and
            // the facade reset when the window is built.
            form = new MainForm();
        }

        private static T Field<T>(object control, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null and
            // this line throw, and a wrong T throws InvalidCastException.
            return (T)control.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        private static void Raise(object control, string handler)
        {
            // Invokes a private handler with a null sender and empty EventArgs, the EventHandler
            // shape; Static is in the flags so static handlers are found too. An exception inside
            // the handler arrives wrapped in TargetInvocationException.
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .Invoke(control, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// Typed as object because these only feed Field and Raise, which look members up on the
        /// runtime type.
        /// </summary>
        private object Targets { get { return Field<TargetControl>(form, "targetControl"); } }

        private object Extensions { get { return Field<ExtensionsControl>(form, "extensionsControl"); } }

        private void Save()
        {
            Raise(form, "saveButton_Click");
        }

        private void AddTarget(string title, string msbuildTarget)
        {
            // Follows the user's order of New, fill both boxes, then Add; Add's validation decides
            // whether the target reaches the facade.
            Raise(Targets, "newButton_Click");
            Field<TextBox>(Targets, "titleTextBox").Text = title;
            Field<TextBox>(Targets, "targetTextBox").Text = msbuildTarget;
            Raise(Targets, "addButton_Click");
        }

        /// <summary>
        /// Enters a new extension with the given targets checked and clicks Add; returns the error
        /// left on the file extension box.
        /// </summary>
        private string AddExtension(string fileExtension, params string[] titles)
        {
            Raise(Extensions, "newButton_Click");
            var box = Field<TextBox>(Extensions, "fileExtensionTextBox");
            box.Text = fileExtension;
            foreach (ListViewItem item in Field<ListView>(Extensions, "targetsListView").Items)
            {
                // Sets every row, checking exactly the listed titles, so a row checked in an
                // earlier call does not carry over.
                item.Checked = Array.IndexOf(titles, item.Text) >= 0;
            }
            Raise(Extensions, "addButton_Click");
            // An empty string means no error is set on the box.
            return Field<ErrorProvider>(Extensions, "errorProvider1").GetError(box);
        }

        [Fact]
        public void NewTargetIsAddedAndSaved()
        {
            AddTarget("build", "Build");

            // The target is in the facade before Save. The values checked after it were never
            // typed, so they are what the editor filled in itself: n, Release and True.
            Assert.NotNull(DomainModelFacade.Instance.FindTargetByTitle("build"));
            Save();
            Assert.Equal("Build", Value(Root + @"\Targets\build", "MSBuildTarget"));
            Assert.Equal("n", Value(Root + @"\Targets\build", "Verbosity"));
            Assert.Equal("Release", Value(Root + @"\Targets\build", "Configuration"));
            Assert.Equal("True", Value(Root + @"\Targets\build", "ShowLogger"));
        }

        [Fact]
        public void TargetWithoutTitleIsRefused()
        {
            AddTarget("", "Build");

            // The refusal is shown on the title box, and nothing reaches the facade.
            Assert.Equal("Title cannot be empty.", Field<ErrorProvider>(Targets, "errorProvider1").GetError(Field<TextBox>(Targets, "titleTextBox")));
            Assert.Empty(DomainModelFacade.Instance.Targets);
        }

        /// <summary>
        /// Adds and saves the target "build", restarts the window, then adds and saves the
        /// extension "proj" listing it.
        /// </summary>
        private void SaveTargetAndExtension()
        {
            AddTarget("build", "Build");
            Save();
            // A fresh window over the same facade, built after "build" exists; its extension
            // editor has a row "build" for AddExtension to check.
            form = new MainForm();
            Assert.Equal("", AddExtension("proj", "build"));
            Save();
        }

        [Fact]
        public void RemovedTargetLeavesRegistryAndExtensionMenu()
        {
            SaveTargetAndExtension();

            Raise(Targets, "removeButton_Click");
            Save();
            // After Save the target's value is gone, proj has no menu command for it and its
            // stored target list is empty, so removing a target also updates the extensions that
            // listed it.
            Assert.Null(Value(Root + @"\Targets\build", "MSBuildTarget"));
            Assert.Null(Command("proj", "build"));
            Assert.Equal("", Value(Root + @"\Extensions\proj", "Targets"));
        }

        [Fact]
        public void NewExtensionIsSavedWithItsMenuCommand()
        {
            SaveTargetAndExtension();

            Assert.Equal("build", Value(Root + @"\Extensions\proj", "Targets"));
            // No .NET version was entered, and v2.0.50727 is stored and used in the MSBuild path.
            Assert.Equal("v2.0.50727", Value(Root + @"\Extensions\proj", "DotNetVersion"));
            // StartsWith because the command goes on after /l: with the logger's location; the
            // logger switch is there because ShowLogger defaulted to true.
            Assert.StartsWith("cmd.exe /k \"\"%%windir%%\\Microsoft.NET\\Framework\\v2.0.50727\\MSBuild.exe\" \"%1\" /t:Build /v:n /p:Configuration=Release /l:", Command("proj", "build"));
        }

        [Fact]
        public void InvalidExtensionsAreRefused()
        {
            SaveTargetAndExtension();

            Assert.Equal("File extension cannot be empty.", AddExtension("", "build"));
            Assert.Equal("File extension cannot contain ';'.", AddExtension("a;b", "build"));
            Assert.Equal("Do not start with '.'. Examples: 'targets' or 'csproj'.", AddExtension(".csproj", "build"));
            Assert.Equal("File extension already added to the extensions list.", AddExtension("proj", "build"));
            // An empty result here only means the box passed; with no row checked, the refusal
            // sits on the list view instead.
            Assert.Equal("", AddExtension("targets"));
            Assert.Equal("Select at least one target for the new extension.",
                Field<ErrorProvider>(Extensions, "errorProvider1").GetError(Field<ListView>(Extensions, "targetsListView")));
            // Only proj survives, as every other Add was refused.
            Assert.Single(DomainModelFacade.Instance.Extensions);
        }

        [Theory]
        [InlineData("verbosityComboBox")]
        [InlineData("configurationComboBox")]
        public void TypedValueThatIsNoEntryIsRefused(string comboBox)
        {
            AddTarget("build", "Build");
            Target build = DomainModelFacade.Instance.FindTargetByTitle("build");
            // Cleared so the last check shows the refused value did not mark the target modified.
            build.Modified = false;
            form.Show();
            Field<ListBox>(Targets, "targetsListBox").SelectedItem = build;
            // Typing a word that is no entry leaves no item selected.
            var combo = Field<ComboBox>(Targets, comboBox);
            combo.SelectedIndex = -1;
            combo.Text = "loud";

            // The refusal shows a modal message box; a timer running in its loop closes it.
            int shown = 0;
            // A WinForms timer ticks on this thread, which the message box's loop keeps pumping
            // while ValidateChildren waits; each tick closes at most one modal form and counts it,
            // so the test can require exactly one message.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.Modal)
                    {
                        shown++;
                        open.Close();
                        return;
                    }
                }
            };
            closer.Start();
            // Raises validation on the children; the combo's refusal makes the result false.
            bool valid = form.ValidateChildren();
            // Timer and window are disposed before asserting, so a failing assertion leaves
            // neither running.
            closer.Dispose();
            form.Dispose();
            Assert.False(valid);
            Assert.Equal(1, shown);
            // The target keeps Normal and Release, the values it had before the refused text was
            // typed.
            Assert.Equal(Verbosity.Normal, build.Verbosity);
            Assert.Equal(Configuration.Release, build.Configuration);
            Assert.False(build.Modified);
        }

        [Fact]
        public void EditedTargetAloneIsModifiedAndSaved()
        {
            AddTarget("build", "Build");
            AddTarget("clean", "Clean");
            Save();
            form = new MainForm();
            Target build = DomainModelFacade.Instance.FindTargetByTitle("build");

            Field<ListBox>(Targets, "targetsListBox").SelectedItem = build;
            Field<ComboBox>(Targets, "verbosityComboBox").SelectedItem = Verbosity.Detailed;
            // Raised by hand because setting SelectedItem moves no focus, so no Validated event
            // would come.
            Raise(Targets, "verbosityComboBox_Validated_1");
            Assert.True(build.Modified);
            // Only the edited target is marked; after Save its Verbosity value reads d for
            // Detailed.
            Assert.False(DomainModelFacade.Instance.FindTargetByTitle("clean").Modified);
            Save();
            Assert.Equal("d", Value(Root + @"\Targets\build", "Verbosity"));
        }
    }
}
