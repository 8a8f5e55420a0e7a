/*
 * Fans each call out to every logger in the collection given at construction, passing the same
 * message function and caller details on. Asynchronous methods return one task that ends when all
 * loggers' tasks do; TraceSync calls the loggers in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.NonNullable;

namespace Lantenix.Common.Utilities
{
    public class LogToMultiple : ILog
    {
	    private readonly _<IReadOnlyCollection<_<ILog>>> _loggers;

	    public LogToMultiple( _<IReadOnlyCollection<_<ILog>>> loggers) => _loggers = loggers;

	    public Task Debug(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Debug(log, callerName, callerFilePath));

	    /// <summary>
	    /// ToArray starts every logger before waiting; an empty collection gives an already
	    /// completed task, and one faulted logger task faults the combined task once all finish.
	    /// Each logger evaluates log() on its own, so the text may be built once per logger.
	    /// </summary>
	    private Task Log(Func<_<ILog>, Task> callLogger) =>
		    Task.WhenAll(_loggers.__.Select(callLogger).ToArray());

	    public Task Error(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Error(log, callerName, callerFilePath));

	    public Task Exception(Exception ex, Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Exception(ex, log, callerName, callerFilePath));

	    public Task Information(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Information(log, callerName, callerFilePath));

	    public Task Trace(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Trace(log, callerName, callerFilePath));

	    public void TraceSync(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    _loggers.__.ForEach(logger => logger.__.TraceSync(log, callerName, callerFilePath));

	    public Task Warning(Func<string> log, string callerName = null, string callerFilePath = null) =>
		    Log(logger => logger.__.Warning(log, callerName, callerFilePath));
    }
}
