/*
 * Decorates another logger by prefixing each message with the current time from the injected time
 * provider, then forwarding the call at the same level with caller details unchanged. The caller
 * arguments reach GetPrefix but play no part in the prefix.
 */
using System;
using System.Threading.Tasks;
using Lantenix.Common.NonNullable;

namespace Lantenix.Common.Utilities
{
    public class PrefixWithDateTime : ILog
    {
        private readonly _<ILog> _log;
        private readonly _<ITimeProvider> _timeProvider;

        public PrefixWithDateTime(_<ILog> log, _<ITimeProvider> timeProvider)
        {
            _log = log;
            _timeProvider = timeProvider;
        }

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
        /// The time is read when the inner logger evaluates the function, not when the call is
        /// made, so with FileLog underneath it is the moment of writing. The format gives a
        /// four-digit year, month and day, 24-hour time, and seconds with five fractional digits,
        /// followed by " - " and the message.
        /// </summary>
        private Func<string> GetPrefix(Func<string> log, string callerName, string callerFilePath) 
            => () => $"{_timeProvider.__.Get():yyyy-MM-dd HH:mm:ss.fffff} - {log()}";
    }
}
