/*
 * Writes each entry to System.Diagnostics.Trace at once on the caller's thread, choosing the Trace
 * method by severity, and returns an already completed task. Debug and Trace both use plain
 * WriteLine with no severity tag.
 */
using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public class ImmediateTraceLog : ILog
    {
        public Task Debug(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.WriteLine(s));

        public Task Error(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceError(s));

        public Task Exception(Exception ex, Func<string> log, string callerName = null, string callerFilePath = null) =>
            Log(log, s => System.Diagnostics.Trace.TraceError($"{s}, Exception: {ex}"));

        public Task Information(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceInformation(s));

        public Task Trace(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.WriteLine(s));

        public void TraceSync(Func<string> log, string callerName, string callerFilePath)
        {
            System.Diagnostics.Trace.WriteLine(log());
        }

        public Task Warning(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceWarning(s));

        /// <summary>
        /// log() runs before the task is returned, so an exception from it or from a trace listener
        /// reaches the caller directly instead of being stored in the task.
        /// </summary>
        private Task Log(Func<string> log, Action<string> where)
        {
            where(log());
            return Task.CompletedTask;
        }
    }
}
