/*
 * Accepts every logging call and discards it, for places that need an ILog but should write
 * nothing.
 */
using System;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public class NullObjectLog : ILog
    {
        /// <summary>
        /// The message function is never invoked, so no text is built, and each asynchronous method
        /// returns an already completed task.
        /// </summary>
        public Task Debug(Func<string> log, string callerName, string callerFilePath) => Task.CompletedTask;

        public Task Error(Func<string> log, string callerName, string callerFilePath) => Task.CompletedTask;

        public Task Exception(Exception ex, Func<string> log, string callerName = null, string callerFilePath = null) => Task.CompletedTask;

        public Task Information(Func<string> log, string callerName, string callerFilePath) => Task.CompletedTask;

        public Task Trace(Func<string> log, string callerName, string callerFilePath) => Task.CompletedTask;

        public void TraceSync(Func<string> log, string callerName, string callerFilePath) { }

        public Task Warning(Func<string> log, string callerName, string callerFilePath) => Task.CompletedTask;
    }
}
