/*
 * Turns MSBuild logger events into a timed tree of the build, its projects, targets and tasks.
 * Each start handler creates an Item, which stamps its own StartTime, and pushes it on a stack.
 * Each finish handler pops the top item, stamps FinishTime and attaches it to the item now on top,
 * so the tree's nesting comes from event order. The build-finished handler pops the root and hands
 * it to ProfilerFinished subscribers. The handlers rely on start and finish events arriving paired
 * and properly nested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Build.Framework;

namespace GarvoNor.MSBuildProfiler
{
    /// <summary>
    /// Handles the end of profiling; build is the root of the finished tree.
    /// </summary>
    public delegate void ProfilerFinishedEventHandler(Build build);

    /// <summary>
    /// A profiler for Ms Build
    /// </summary>
    public class MSBuildProfiler
    {
        /// <summary>
        /// Holds the root only after BuildFinished has been handled; until then it is null.
        /// </summary>
        private Build _build;
        /// <summary>
        /// Open items, innermost on top; once the build has started, the Build sits at the bottom
        /// until BuildFinished pops it.
        /// </summary>
        private readonly Stack<Item> itemStack = new Stack<Item>();

        /// <summary>
        /// Subscribes to eight start and finish events, so the profiler must be created before the
        /// build raises BuildStarted or the stack has no root.
        /// </summary>
        public MSBuildProfiler(IEventSource eventSource)
        {
            if (eventSource == null)
            {
                throw new ArgumentNullException("eventSource");
            }

            eventSource.BuildStarted += PerformanceOnBuildStarted;
            eventSource.BuildFinished += PerformanceOnBuildFinishes;
            eventSource.ProjectStarted += PerformanceOnProjectStarted;
            eventSource.ProjectFinished += PerformanceOnProjectFinishes;
            eventSource.TargetStarted += PerformanceOnTargetStarted;
            eventSource.TargetFinished += PerformanceOnTargetFinished;
            eventSource.TaskStarted += PerformanceOnTaskStarted;
            eventSource.TaskFinished += PerformanceOnTaskFinished;
        }

        /// <summary>
        /// Raised once for each BuildFinished, with the finished root Build.
        /// </summary>
        public event ProfilerFinishedEventHandler ProfilerFinished;

        private void PerformanceOnBuildStarted(object sender, BuildStartedEventArgs e)
        {
            var build = new Build("MSBuild", e.HelpKeyword, e.Message, e.SenderName, e.ThreadId, e.Timestamp);
            itemStack.Push(build);
        }

        private void PerformanceOnBuildFinishes(object sender, BuildFinishedEventArgs e)
        {
            // The cast holds only if every project, target and task pushed since BuildStarted has
            // already been popped, leaving the Build on top.
            _build = (Build)itemStack.Pop();
            // Uses the handler's clock rather than e.Timestamp, matching how Item sets StartTime,
            // so Duration measures when the handlers ran.
            _build.FinishTime = DateTime.UtcNow.Ticks;

            // With no subscribers the finished tree is still kept in _build.
            if (ProfilerFinished != null)
            {
                ProfilerFinished(_build);
            }
        }

        /// <summary>
        /// The project file path serves as both the item name and ProjectFile.
        /// </summary>
        private void PerformanceOnProjectStarted(object sender, ProjectStartedEventArgs e)
        {
            var project = new Project(e.ProjectFile, e.ProjectFile, e.Properties, e.TargetNames, e.HelpKeyword, e.Message, e.SenderName, e.ThreadId, e.Timestamp);
            itemStack.Push(project);
        }

        private void PerformanceOnProjectFinishes(object sender, ProjectFinishedEventArgs e)
        {
            Item child = itemStack.Pop();
            child.FinishTime = DateTime.UtcNow.Ticks;
            // The parent is the most recent item still open, and children are appended in the
            // order they finish, not the order they start.
            itemStack.Peek().Children.Add(child);
        }

        private void PerformanceOnTargetStarted(object sender, TargetStartedEventArgs e)
        {
            // A target named Build gets the item name "Build:Target".
            var target = new Target(e.TargetName + ":Target", e.ProjectFile, e.TargetFile, e.TargetName, e.HelpKeyword, e.Message, e.SenderName, e.ThreadId, e.Timestamp);
            itemStack.Push(target);
        }

        private void PerformanceOnTargetFinished(object sender, TargetFinishedEventArgs e)
        {
            Item child = itemStack.Pop();
            child.FinishTime = DateTime.UtcNow.Ticks;
            itemStack.Peek().Children.Add(child);
        }

        private void PerformanceOnTaskStarted(object sender, TaskStartedEventArgs e)
        {
            // A task named Csc gets the item name "Csc:Task".
            var task = new Task(e.TaskName + ":Task", e.ProjectFile, e.TaskFile, e.TaskName, e.HelpKeyword, e.Message, e.SenderName, e.ThreadId, e.Timestamp);
            itemStack.Push(task);
        }

        private void PerformanceOnTaskFinished(object sender, TaskFinishedEventArgs e)
        {
            Item child = itemStack.Pop();
            child.FinishTime = DateTime.UtcNow.Ticks;
            itemStack.Peek().Children.Add(child);
        }
    }

    [Serializable]
    public abstract class Item
    {
        public string ItemName;
        public long StartTime;
        public long FinishTime;
        public string HelpKeyword;
        public string Message;
        public string SenderName;
        public int ThreadId;
        public DateTime Timestamp;
        /// <summary>
        /// Filled only by the finish handlers of nested items; it starts empty.
        /// </summary>
        public IList<Item> Children;

        protected Item(string itemName, string helpKeyword, string message, string senderName, int threadId, DateTime timestamp)
        {
            ItemName = itemName;
            HelpKeyword = helpKeyword;
            Message = message;
            SenderName = senderName;
            ThreadId = threadId;
            Timestamp = timestamp;
            // StartTime is taken from UTC ticks at construction, in 100-nanosecond units, so it
            // marks when the start event was handled.
            StartTime = DateTime.UtcNow.Ticks;

            Children = new List<Item>();
        }

        /// <summary>
        /// Gets the time elapsed between the start and the end of the item, in ticks.
        /// </summary>
        public long Duration
        {
            get
            {
                // FinishTime stays 0 until a finish handler sets it, so Duration is meaningful
                // only for finished items.
                return FinishTime - StartTime;
            }
        }

        public bool IsConsuming()
        {
            // Subtracts every child's duration from the item's own and reports whether time is
            // left over, that is, time spent outside its children. With a Duration of 100 and
            // children of 30 and 50, 20 remains and the result is true. With children of 60 and 40
            // the remainder is 0 and the result is false.
            return Children.Aggregate(Duration, (current, item) => current - item.Duration) > 0;
        }
    }

    [Serializable]
    public class Build : Item
    {
        public Build(string buildName, string helpKeyword, string message, string senderName, int threadId, DateTime timestamp)
            : base(buildName, helpKeyword, message, senderName, threadId, timestamp)
        {
        }
    }

    [Serializable]
    public class Project : Item
    {
        public string ProjectFile;
        /// <summary>
        /// Keys and values are kept as the untyped objects of the DictionaryEntry items.
        /// </summary>
        public IDictionary<object, object> Properties;
        public string TargetNames;

        public Project(string projectName, string projectFile, System.Collections.IEnumerable properties, string targetNames, string helpKeyword, string message, string senderName, int threadId, DateTime timestamp)
            : base(projectName, helpKeyword, message, senderName, threadId, timestamp)
        {
            Properties = new Dictionary<object, object>();
            // Each element is cast to DictionaryEntry, so properties must yield only such entries;
            // a null sequence, sent when properties are not forwarded, adds none, and a repeated
            // key makes Add throw.
            foreach (System.Collections.DictionaryEntry property in properties ?? new System.Collections.DictionaryEntry[0])
            {
                Properties.Add(property.Key, property.Value);
            }

            ProjectFile = projectFile;
            TargetNames = targetNames;
        }
    }

    [Serializable]
    public class Target : Item
    {
        public string ProjectFile;
        public string TargetFile;
        public string TargetName;

        /// <summary>
        /// The name argument carries the ":Target" suffix, while targetName keeps the bare target
        /// name.
        /// </summary>
        public Target(string name, string projectFile, string targetFile, string targetName, string helpKeyword, string message, string senderName, int threadId, DateTime timestamp)
            : base(name, helpKeyword, message, senderName, threadId, timestamp)
        {
            ProjectFile = projectFile;
            TargetFile = targetFile;
            TargetName = targetName;
        }
    }

    [Serializable]
    public class Task : Item
    {
        public string ProjectFile;
        public string TaskFile;
        public string TaskName;

        /// <summary>
        /// The name argument carries the ":Task" suffix, while taskName keeps the bare task name.
        /// </summary>
        public Task(string name, string projectFile, string taskFile, string taskName, string helpKeyword, string message, string senderName, int threadId, DateTime timestamp)
            : base(name, helpKeyword, message, senderName, threadId, timestamp)
        {
            ProjectFile = projectFile;
            TaskFile = taskFile;
            TaskName = taskName;
        }
    }
}
