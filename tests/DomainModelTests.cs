/*
 * Tests the domain model facade directly against the registry: targets, extensions and editors are
 * added or changed in memory, flagged Modified or Deleted, saved, and read back either as raw
 * registry values and shell commands or through a fresh facade from NewFacade. The helpers set
 * Modified on each object they add before Save. The last test checks the verbosity and
 * configuration code conversions, including a private one reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Valnorex.MSBuildShellExtension.DomainModel;
using Xunit;

namespace Tests
{
    public class DomainModelTests : RegistryTest
    {
        /// <summary>
        /// Returns the target already flagged Modified.
        /// </summary>
        private static Target AddTarget(string title, string msbuildTarget, Verbosity verbosity, Configuration configuration, bool showErrorList)
        {
            Target target = DomainModelFacade.Instance.AddTarget(title, msbuildTarget, verbosity, configuration, showErrorList);
            target.Modified = true;
            return target;
        }

        /// <summary>
        /// Loads the lists, adds the targets "build" (Build, Normal, Debug, no error list) and
        /// "pack" (Pack, Diagnostic, Release, error list) and the extension "proj" listing both
        /// with no .NET version, and saves.
        /// </summary>
        private static Extension SaveProjExtension()
        {
            DomainModelFacade facade = DomainModelFacade.Instance;
            Assert.Empty(facade.Extensions);
            var targets = new List<Target>
            {
                AddTarget("build", "Build", Verbosity.Normal, Configuration.Debug, false),
                AddTarget("pack", "Pack", Verbosity.Diagnostic, Configuration.Release, true),
            };
            // The empty .NET version is stored as v2.0.50727, as the next test checks.
            Extension proj = facade.AddExtension("proj", "", targets);
            proj.Modified = true;
            facade.Save();
            return proj;
        }

        [Fact]
        public void TargetsAreSavedChangedAndDeleted()
        {
            Assert.Empty(DomainModelFacade.Instance.Targets);
            AddTarget("build", "Build", Verbosity.Minimal, Configuration.Debug, false);
            AddTarget("pack", "Pack", Verbosity.Diagnostic, Configuration.Release, true);
            DomainModelFacade.Instance.Save();

            // A new facade reads the saved targets back from the registry, so these checks go
            // through loading rather than the objects still in memory.
            DomainModelFacade facade = NewFacade();
            Target build = facade.FindTargetByTitle("build");
            // Comparing object arrays checks all four values in one assertion, each by its own
            // Equals.
            Assert.Equal(new object[] { "Build", Verbosity.Minimal, Configuration.Debug, false },
                new object[] { build.MSBuildTarget, build.Verbosity, build.Configuration, build.ShowErrorList });
            Target pack = facade.FindTargetByTitle("pack");
            Assert.Equal(new object[] { "Pack", Verbosity.Diagnostic, Configuration.Release, true },
                new object[] { pack.MSBuildTarget, pack.Verbosity, pack.Configuration, pack.ShowErrorList });
            Assert.Null(facade.FindTargetByTitle("clean"));

            // Only the property is set, with no Modified flag, and the reload still shows Quiet.
            build.Verbosity = Verbosity.Quiet;
            // Deleted removes pack on Save, leaving build as the single target.
            pack.Deleted = true;
            facade.Save();
            facade = NewFacade();
            Assert.Equal("build", facade.Targets.Single().Title);
            Assert.Equal(Verbosity.Quiet, facade.Targets.Single().Verbosity);

            // Deleted and added again under the same title, saved with the extensions not read.
            Registry.SetValue(Root + @"\Extensions\proj", "Targets", "build");
            facade.Targets.Single().Deleted = true;
            AddTarget("build", "Compile", Verbosity.Quiet, Configuration.Debug, false);
            facade.Save();
            Assert.Equal("Compile", Value(Root + @"\Targets\build", "MSBuildTarget"));
            Assert.Contains("/t:Compile ", Command("proj", "build"));
            Assert.Equal("build", Value(Root + @"\Extensions\proj", "Targets"));
        }

        [Fact]
        public void ExtensionIsSavedWithAMenuCommandPerTarget()
        {
            Extension proj = SaveProjExtension();

            // Targets are joined with ';' in list order.
            Assert.Equal("build;pack", Value(Root + @"\Extensions\proj", "Targets"));
            Assert.Equal("v2.0.50727", Value(Root + @"\Extensions\proj", "DotNetVersion"));
            // build has no error list, so its command ends without /l:; pack's ends with the
            // logger from the DomainModel assembly's folder.
            Assert.Equal("cmd.exe /k \"\"%%windir%%\\Microsoft.NET\\Framework\\v2.0.50727\\MSBuild.exe\" \"%1\" /t:Build /v:n /p:Configuration=Debug\" & exit",
                Command("proj", "build"));
            string folder = Path.GetDirectoryName(typeof(DomainModelFacade).Assembly.Location);
            Assert.EndsWith("/t:Pack /v:diag /p:Configuration=Release /l:MSBuildErrorListLogger,\"" + folder + "\\MSBuildShellExtension.dll\"\" & exit",
                Command("proj", "pack"));
            // Save clears Modified on the extension.
            Assert.False(proj.Modified);
        }

        [Fact]
        public void TargetToDeleteLosesItsMenuEntry()
        {
            Extension proj = SaveProjExtension();
            // Index 1 is pack, the second target in the saved list.
            Target pack = proj.Targets[1];

            proj.Targets.Remove(pack);
            // The target is moved from Targets to ToDeleteTargets; after Save its command is gone,
            // build's remains, the stored list names only build and the to-delete list is empty.
            proj.ToDeleteTargets.Add(pack);
            DomainModelFacade.Instance.Save();
            Assert.Null(Command("proj", "pack"));
            Assert.NotNull(Command("proj", "build"));
            Assert.Equal("build", Value(Root + @"\Extensions\proj", "Targets"));
            Assert.Empty(proj.ToDeleteTargets);
        }

        [Fact]
        public void ReadExtensionsKeepOnlyKnownTargets()
        {
            Assert.Empty(DomainModelFacade.Instance.Targets);
            AddTarget("build", "Build", Verbosity.Normal, Configuration.Debug, false);
            DomainModelFacade.Instance.Save();
            // "gone" names no saved target and is dropped on load; sln has an empty list, which
            // reads as no targets rather than one empty title.
            Registry.SetValue(Root + @"\Extensions\proj", "Targets", "gone;build");
            // A stored version is kept as written instead of the default.
            Registry.SetValue(Root + @"\Extensions\proj", "DotNetVersion", "v3.5");
            Registry.SetValue(Root + @"\Extensions\sln", "Targets", "");

            IList<Extension> extensions = NewFacade().Extensions;
            Extension proj = extensions.Single(e => e.FileExtension == "proj");
            Assert.Equal("build", proj.Targets.Single().Title);
            Assert.Equal("v3.5", proj.DotNetVersion);
            Assert.Empty(extensions.Single(e => e.FileExtension == "sln").Targets);
        }

        [Fact]
        public void EditorsAreSavedWithTheDefaultAndDeleted()
        {
            Assert.Empty(DomainModelFacade.Instance.Editors);
            // The third argument makes notepad the default editor, stored by title as
            // SelectedTemplate under the root key.
            DomainModelFacade.Instance.AddEditor("notepad", "notepad.exe %1", true).Modified = true;
            DomainModelFacade.Instance.Save();
            Assert.Equal("notepad.exe %1", Value(Root + @"\Templates", "notepad"));
            Assert.Equal("notepad", Value(Root, "SelectedTemplate"));

            // NewFacade replaces Instance, so the Save calls below work on the reloaded facade
            // that notepad belongs to.
            Editor notepad = NewFacade().Editors.Single();
            Assert.Equal("notepad", notepad.Title);
            Assert.True(notepad.DefaultEditor);
            // Saving again with nothing changed keeps SelectedTemplate.
            DomainModelFacade.Instance.Save();
            Assert.Equal("notepad", Value(Root, "SelectedTemplate"));
            notepad.Deleted = true;
            DomainModelFacade.Instance.Save();
            Assert.Null(Value(Root + @"\Templates", "notepad"));
            Assert.Empty(NewFacade().Editors);
        }

        [Fact]
        public void ConversionsMapStoredCodesBothWays()
        {
            // ConfigurationStringToEnum is private, so it is reached by reflection; the lambda
            // rethrows the inner exception so Assert.Throws sees the ArgumentException itself.
            MethodInfo configurationOf = typeof(MSBuildConvertions).GetMethod("ConfigurationStringToEnum", BindingFlags.NonPublic | BindingFlags.Static);
            Func<string, Configuration> toConfiguration = code =>
            {
                try
                {
                    return (Configuration)configurationOf.Invoke(null, new object[] { code });
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            };
            // The codes are listed in the order GetAllVerbosities returns, so the next two lines
            // prove the mapping one-to-one in both directions.
            string[] codes = { "q", "m", "n", "d", "diag" };
            Assert.Equal(MSBuildConvertions.GetAllVerbosities(), codes.Select(c => (object)MSBuildConvertions.VerbosityStringToEnum(c)));
            Assert.Equal(codes, MSBuildConvertions.GetAllVerbosities().Select(v => MSBuildConvertions.VerbosityEnumToString((Verbosity)v)));
            Assert.Equal(new[] { "Debug", "Release" }, MSBuildConvertions.GetAllConfigurations().Select(c => MSBuildConvertions.ConfigurationEnumToString((Configuration)c)));
            Assert.Equal(Configuration.Release, toConfiguration("Release"));
            Assert.Equal(Configuration.Debug, toConfiguration("Debug"));

            // Null falls back to a default, Normal for verbosity and Debug for configuration,
            // while unknown codes throw; matching is case-sensitive, so "debug" is refused.
            Assert.Equal(Verbosity.Normal, MSBuildConvertions.VerbosityStringToEnum(null));
            Assert.Equal(Configuration.Debug, toConfiguration(null));
            Assert.Throws<ArgumentException>(() => MSBuildConvertions.VerbosityStringToEnum("x"));
            Assert.Throws<ArgumentException>(() => toConfiguration("debug"));
        }
    }
}
