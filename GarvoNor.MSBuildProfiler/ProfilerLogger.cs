using System;
using Microsoft.Build.Framework;

namespace GarvoNor.MSBuildProfiler
{
    /// <summary>
    /// The logger that MSBuild loads: it hands MSBuild's event source to a profiler and writes the
    /// timed tree to the console when the build has finished.
    /// </summary>
    public class ProfilerLogger : ILogger
    {
        public LoggerVerbosity Verbosity { get; set; }

        public string Parameters { get; set; }

        public void Initialize(IEventSource eventSource)
        {
            var profiler = new MSBuildProfiler(eventSource);
            profiler.ProfilerFinished += OnProfilerFinished;
        }

        public void Shutdown()
        {
        }

        private static void OnProfilerFinished(Build build)
        {
            Write(build, 0);
        }

        /// <summary>
        /// Writes one line for the item, indented two spaces per depth under the build, then its
        /// children in the order they finished.
        /// </summary>
        private static void Write(Item item, int depth)
        {
            Console.WriteLine("{0}{1} {2} ms, consuming: {3}", new string(' ', depth * 2), item.ItemName,
                item.Duration / TimeSpan.TicksPerMillisecond, item.IsConsuming());
            foreach (Item child in item.Children)
            {
                Write(child, depth + 1);
            }
        }
    }
}
