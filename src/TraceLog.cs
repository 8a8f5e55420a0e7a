/*
 * Writes entries to System.Diagnostics.Trace like ImmediateTraceLog, choosing the Trace method by
 * severity, but hands each asynchronous write to a task started on the current task scheduler.
 * Only TraceSync writes on the caller's thread.
 */
using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public class TraceLog : ILog
    {
        public Task Debug(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.WriteLine(s));

        public Task Error(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceError(s));

        public Task Exception(Exception ex, Func<string> log, string callerName = null, string callerFilePath = null) =>
            Log(log, s => System.Diagnostics.Trace.TraceError($"{s}, Exception: {ex}"));

        public Task Information(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceInformation(s));

        public Task Trace(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.WriteLine(s));

        public void TraceSync(Func<string> log, string callerName, string callerFilePath) 
            => System.Diagnostics.Trace.WriteLine(log());

        public Task Warning(Func<string> log, string callerName, string callerFilePath) => Log(log, s => System.Diagnostics.Trace.TraceWarning(s));

        /// <summary>
        /// Both log() and the write run inside the task, so the message is built later and any
        /// exception from them is held in the returned task instead of thrown to the caller.
        /// PreferFairness is only a scheduling hint.
        /// </summary>
        private Task Log(Func<string> log, Action<string> where)
        {
            return Task.Factory.StartNew(() => { where(log()); },
                TaskCreationOptions.DenyChildAttach |
                TaskCreationOptions.PreferFairness);
        }
    }
}
