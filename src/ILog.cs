/*
 * Declares the logging contract and its severity scale. Messages arrive as Func<string>, so a
 * logger can skip building text it will not write and a decorator can wrap the function without
 * evaluating it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    public interface ILog
    {
        /// <summary>
        /// The compiler fills in caller member and file only for calls bound through this
        /// interface; implementations declare these parameters without the attributes.
        /// </summary>
        Task Debug(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        Task Error(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        /// <summary>
        /// Exception, logged at critical level
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="log">Additional description</param>
        Task Exception(Exception ex, Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        Task Information(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        Task Trace(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        void TraceSync(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
        Task Warning(Func<string> log, [CallerMemberName] string callerName = null, [CallerFilePath] string callerFilePath = null);
    }


    /// <summary>
    /// Lower numbers are more severe; FileLog keeps an entry only at or below its configured
    /// minimum.
    /// </summary>
    public enum LogLevel
    {
        Critical = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        Debug = 4,
        Trace = 5
    }
}
