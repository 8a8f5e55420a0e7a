/*
 * Decorates another logger by prefixing each message with the caller's file name and member name,
 * then forwarding the call at the same level. The caller details are also passed on unchanged, so
 * further decorators or the inner logger still receive them; when decorators are stacked, the
 * outer one's prefix appears first.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lantenix.Common.NonNullable;

namespace Lantenix.Common.Utilities
{
    public class PrefixWithCaller : ILog
    {
        private readonly _<ILog> _log;

        public PrefixWithCaller(_<ILog> log)
            => _log = log;

        public Task Debug(Func<string> log, string callerName, string callerFilePath)
        => _log.__.Debug(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public Task Error(Func<string> log, string callerName, string callerFilePath)
        => _log.__.Error(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public Task Exception(Exception ex, Func<string> log, string callerName = null, string callerFilePath = null)
        => _log.__.Exception(ex, GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public Task Information(Func<string> log, string callerName, string callerFilePath)
	        => _log.__.Information(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public Task Trace(Func<string> log, string callerName, string callerFilePath)
        => _log.__.Trace(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public void TraceSync(Func<string> log, string callerName, string callerFilePath)
        => _log.__.TraceSync(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        public Task Warning(Func<string> log, string callerName, string callerFilePath)
        => _log.__.Warning(GetPrefix(log, callerName, callerFilePath),
                callerName, callerFilePath);

        /// <summary>
        /// Builds a new function instead of a string, so the prefix costs nothing unless the inner
        /// logger evaluates the message. Example: callerFilePath "/src/Orders/OrderService.cs",
        /// callerName "Submit" and message "saved" give "[OrderService.Submit] saved"; a null path
        /// gives "[.Submit] saved".
        /// </summary>
        private  Func<string> GetPrefix(Func<string> log, string callerName, string callerFilePath)
        {
            return () => $"[{Path.GetFileNameWithoutExtension(callerFilePath)}.{callerName}] {log()}";
        }
    }
}
