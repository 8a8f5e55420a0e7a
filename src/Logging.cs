/*
 * Adds class-name prefixing and caller capture on top of any ILog. For<T> wraps a log in
 * PrefixWithClassName, which rewrites each message delegate to put "[Name] " in front and passes
 * the caller name and path on unchanged. This and ThisSync fill the caller's member name and file
 * path at the call site and hold them in an entry, so the level is picked later by calling Trace,
 * Debug or Warning. Messages stay lazy throughout, because the prefix is added inside a new
 * delegate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Utilities;

namespace Lantenix.Common.Logging
{
    public static class LogExtensions
    {
        /// <summary>
        /// A log for the owner's class: every message is prefixed with "[ClassName] ".
        /// </summary>
        public static ILog For<T>(this ILog log, T owner) => log.For<T>();

        /// <summary>
        /// The name comes from GetFriendlyName, so a closed generic such as PagedList&lt;int&gt;
        /// prints as "PagedList&lt;Int32&gt;". The overload that takes an owner forwards here with
        /// T inferred from the argument's static type, so the owner's value is never read.
        /// </summary>
        public static ILog For<T>(this ILog log) => new PrefixWithClassName(log, typeof(T).GetFriendlyName());

        /// <summary>
        /// Captures the caller's member name and file path for the entry's Trace, Debug or Warning.
        /// </summary>
        public static LogEntry This(this ILog log, Func<string> message, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null) =>
            new LogEntry(log, message, callerName, callerFilePath);

        /// <summary>
        /// Here the caller info lives in the closure rather than in fields, and each Trace call on
        /// the entry writes once more through TraceSync.
        /// </summary>
        public static SyncLogEntry ThisSync(this ILog log, Func<string> message, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null) =>
            new SyncLogEntry(() => log.TraceSync(message, callerName, callerFilePath));
    }

    /// <summary>
    /// Keeps the lazy message and the caller info captured by This, so each level method forwards
    /// all of them unchanged to the matching ILog call.
    /// </summary>
    public class LogEntry
    {
        private readonly ILog _log;
        private readonly Func<string> _message;
        private readonly string _callerName;
        private readonly string _callerFilePath;

        public LogEntry(ILog log, Func<string> message, string callerName, string callerFilePath)
        {
            _log = log;
            _message = message;
            _callerName = callerName;
            _callerFilePath = callerFilePath;
        }

        public Task Trace() => _log.Trace(_message, _callerName, _callerFilePath);

        public Task Debug() => _log.Debug(_message, _callerName, _callerFilePath);

        public Task Warning() => _log.Warning(_message, _callerName, _callerFilePath);
    }

    public class SyncLogEntry
    {
        private readonly Action _trace;

        public SyncLogEntry(Action trace)
        {
            _trace = trace;
        }

        public void Trace() => _trace();
    }

    /// <summary>
    /// Decorator that prepends "[ClassName] " and forwards the caller info unchanged.
    /// </summary>
    internal class PrefixWithClassName : ILog
    {
        private readonly ILog _log;
        private readonly string _className;

        public PrefixWithClassName(ILog log, string className)
        {
            _log = log;
            _className = className;
        }

        public Task Debug(Func<string> log, string callerName, string callerFilePath) => _log.Debug(GetPrefix(log), callerName, callerFilePath);

        public Task Error(Func<string> log, string callerName, string callerFilePath) => _log.Error(GetPrefix(log), callerName, callerFilePath);

        public Task Exception(Exception ex, Func<string> log, string callerName, string callerFilePath) => _log.Exception(ex, GetPrefix(log), callerName, callerFilePath);

        public Task Information(Func<string> log, string callerName, string callerFilePath) => _log.Information(GetPrefix(log), callerName, callerFilePath);

        public Task Trace(Func<string> log, string callerName, string callerFilePath) => _log.Trace(GetPrefix(log), callerName, callerFilePath);

        public void TraceSync(Func<string> log, string callerName, string callerFilePath) => _log.TraceSync(GetPrefix(log), callerName, callerFilePath);

        public Task Warning(Func<string> log, string callerName, string callerFilePath) => _log.Warning(GetPrefix(log), callerName, callerFilePath);

        /// <summary>
        /// The message is wrapped, not evaluated, so the inner log still decides whether it is
        /// built. When the inner log is a PrefixWithCaller, its prefix ends up outermost, e.g.
        /// "[caller] [LoggingTests] traced".
        /// </summary>
        private Func<string> GetPrefix(Func<string> log) => () => $"[{_className}] {log()}";
    }
}
