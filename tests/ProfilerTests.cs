/*
 * Tests the MSBuild profiler and its console logger by driving a hand-made event source that
 * raises build, project, target and task events in nested order. The profiler turns start and
 * finish pairs into a tree of timed items under a Build root and hands it over through
 * ProfilerFinished once the build ends; the logger prints that tree. Other tests check the
 * consuming rule on a hand-built tree and the constructor's null check.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using GarvoNor.MSBuildProfiler;
using Microsoft.Build.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Stands in for MSBuild in the tests: it raises the started and finished events it is told
    /// to, in order.
    /// </summary>
    public class TestEventSource : IEventSource
    {
#pragma warning disable 0067 // the events that the profiler does not use are never raised
        public event BuildMessageEventHandler MessageRaised;
        public event BuildErrorEventHandler ErrorRaised;
        public event BuildWarningEventHandler WarningRaised;
        public event BuildStartedEventHandler BuildStarted;
        public event BuildFinishedEventHandler BuildFinished;
        public event ProjectStartedEventHandler ProjectStarted;
        public event ProjectFinishedEventHandler ProjectFinished;
        public event TargetStartedEventHandler TargetStarted;
        public event TargetFinishedEventHandler TargetFinished;
        public event TaskStartedEventHandler TaskStarted;
        public event TaskFinishedEventHandler TaskFinished;
        public event CustomBuildEventHandler CustomEventRaised;
        public event BuildStatusEventHandler StatusEventRaised;
        public event AnyEventHandler AnyEventRaised;
#pragma warning restore 0067

        /// <summary>
        /// Each method raises its event directly, so it throws NullReferenceException unless
        /// something subscribed first, which is why a profiler or logger is attached before any
        /// call.
        /// </summary>
        public void StartBuild() { BuildStarted(this, new BuildStartedEventArgs("", null)); }
        public void FinishBuild() { BuildFinished(this, new BuildFinishedEventArgs("", null, true)); }
        /// <summary>
        /// Properties are passed through as given, null included; the profiler turns them into
        /// Project.Properties.
        /// </summary>
        public void StartProject(string file, IEnumerable properties) { ProjectStarted(this, new ProjectStartedEventArgs("", null, file, "", properties, null)); }
        public void FinishProject(string file) { ProjectFinished(this, new ProjectFinishedEventArgs("", null, file, true)); }
        /// <summary>
        /// The same file is passed as both the project file and the target's file; tasks get it
        /// likewise.
        /// </summary>
        public void StartTarget(string name, string file) { TargetStarted(this, new TargetStartedEventArgs("", null, name, file, file)); }
        public void FinishTarget(string name, string file) { TargetFinished(this, new TargetFinishedEventArgs("", null, name, file, file, true)); }
        public void StartTask(string name, string file) { TaskStarted(this, new TaskStartedEventArgs("", null, file, file, name)); }
        public void FinishTask(string name, string file) { TaskFinished(this, new TaskFinishedEventArgs("", null, file, file, name, true)); }

        /// <summary>
        /// One project with the targets Compile, holding the task Csc, and Pack.
        /// </summary>
        public void RunBuild()
        {
            // Every start is finished before its parent, giving build, project, Compile holding
            // Csc, then Pack.
            StartBuild();
            StartProject("a.proj", new Hashtable { { "Configuration", "Debug" } });
            StartTarget("Compile", "a.proj");
            StartTask("Csc", "a.proj");
            FinishTask("Csc", "a.proj");
            FinishTarget("Compile", "a.proj");
            StartTarget("Pack", "a.proj");
            FinishTarget("Pack", "a.proj");
            FinishProject("a.proj");
            FinishBuild();
        }
    }

    public class ProfilerTests
    {
        private readonly TestEventSource source = new TestEventSource();

        [Fact]
        public void EventsBecomeATimedTree()
        {
            Build build = null;
            // The handler captures the finished tree; if ProfilerFinished never fired, build stays
            // null and the next cast throws.
            new MSBuildProfiler(source).ProfilerFinished += finished => build = finished;

            source.RunBuild();
            var project = (Project)build.Children.Single();
            Assert.Equal("a.proj", project.ProjectFile);
            Assert.Equal("Debug", project.Properties["Configuration"]);
            // A target's ItemName is its name followed by ":Target", and a task's by ":Task",
            // while a project is named by its file.
            Assert.Equal(new[] { "Compile:Target", "Pack:Target" }, project.Children.Select(t => t.ItemName));
            var compile = (GarvoNor.MSBuildProfiler.Target)project.Children[0];
            Assert.Equal("Compile", compile.TargetName);
            var csc = (GarvoNor.MSBuildProfiler.Task)compile.Children.Single();
            Assert.Equal("Csc:Task", csc.ItemName);
            Assert.Equal("Csc", csc.TaskName);
            // Only the order of each item's times is checked, not any duration.
            foreach (Item item in new Item[] { build, project, compile, project.Children[1], csc })
            {
                Assert.True(item.FinishTime >= item.StartTime, item.ItemName);
            }

            // With MSBuild's 17.12 changes turned off, a project started without properties
            // hands the logger null for them.
            Environment.SetEnvironmentVariable("MSBUILDDISABLEFEATURESFROMVERSION", "17.12");
            // The same profiler handles a second build, and build is replaced by the new tree,
            // whose project has an empty property collection rather than null.
            source.StartBuild();
            source.StartProject("b.proj", null);
            source.FinishProject("b.proj");
            source.FinishBuild();
            Assert.Empty(((Project)build.Children.Single()).Properties);
        }

        [Fact]
        public void LoggerWritesOneIndentedLinePerItem()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The logger makes its own profiler on this source; the console is swapped before
                // the build runs and restored even if it throws.
                new ProfilerLogger().Initialize(source);
                source.RunBuild();
            }
            finally
            {
                Console.SetOut(console);
            }

            // Blank entries are dropped; the five lines follow the tree depth-first, indented two
            // spaces per level, with whole milliseconds.
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(5, lines.Length);
            Assert.Matches(@"^MSBuild \d+ ms, consuming: (True|False)$", lines[0]);
            Assert.Matches(@"^  a\.proj \d+ ms, consuming: (True|False)$", lines[1]);
            Assert.Matches(@"^    Compile:Target \d+ ms, consuming: (True|False)$", lines[2]);
            Assert.Matches(@"^      Csc:Task \d+ ms, consuming: (True|False)$", lines[3]);
            Assert.Matches(@"^    Pack:Target \d+ ms, consuming: (True|False)$", lines[4]);
        }

        [Fact]
        public void ItemIsConsumingOnlyWithSelfTime()
        {
            // Build stands for all three items because only their times and children matter here;
            // the times are set by hand.
            var build = new Build("MSBuild", null, null, null, 0, DateTime.Now) { StartTime = 0, FinishTime = 100 };
            build.Children.Add(new Build("a", null, null, null, 0, DateTime.Now) { StartTime = 0, FinishTime = 30 });
            build.Children.Add(new Build("b", null, null, null, 0, DateTime.Now) { StartTime = 30, FinishTime = 80 });
            // The children cover 0 to 30 and 30 to 80 of 0 to 100, leaving 20 units spent in no
            // child, so the parent counts as consuming.
            Assert.True(build.IsConsuming());

            // With b stretched to 100 the children cover the whole span, the parent has no time of
            // its own and is no longer consuming.
            build.Children[1].FinishTime = 100;
            Assert.False(build.IsConsuming());
        }

        [Fact]
        public void ProfilerNeedsAnEventSource()
        {
            // The constructor rejects a null source before subscribing to anything.
            Assert.Throws<ArgumentNullException>(() => new MSBuildProfiler(null));
        }
    }
}
