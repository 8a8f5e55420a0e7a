using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Writes each entry as one appended line to a single file, skipping entries by a level
    /// comparison; Trace is written at Debug level and Exception at Critical.
    /// </summary>
    public class FileLog : ILog
    {
        private readonly FileInfo _logFile;
        private readonly LogLevel _minimalLogLevel;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        public FileLog(FileInfo logFile, LogLevel minimalLogLevel)
        {
            _logFile = logFile;
            _minimalLogLevel = minimalLogLevel;
        }

        public Task Debug(Func<string> log, string callerName, string callerFilePath) => Log(log, LogLevel.Debug);

        public Task Error(Func<string> log, string callerName, string callerFilePath) => Log(log, LogLevel.Error);

        /// <summary>
        /// The exception text follows the caller's message in the same line. Nothing is built if
        /// the entry is filtered out.
        /// </summary>
        public Task Exception(Exception ex, Func<string> log, string callerName, string callerFilePath) => 
                Log(() => $"{log()}, Exception {ex}", LogLevel.Critical);

        public Task Information(Func<string> log, string callerName, string callerFilePath) => Log(log, LogLevel.Information);

        public Task Trace(Func<string> log, string callerName, string callerFilePath) => Log(log, LogLevel.Debug);

        /// <summary>
        /// Blocks the caller until the line is written. Any I/O error comes back wrapped in an
        /// AggregateException.
        /// </summary>
        public void TraceSync(Func<string> log, string callerName, string callerFilePath) 
            => Log(log,LogLevel.Debug).Wait();

        public Task Warning(Func<string> log, string callerName, string callerFilePath) => Log(log, LogLevel.Warning);

        /// <summary>
        /// Runs on the thread pool, so the returned task completes only after the write. Unwrap
        /// makes the task follow the inner async body rather than its start.
        /// </summary>
        private Task Log(Func<string> log, LogLevel levelOfCurrentLog)
        {
            return Task.Factory.StartNew( async () => 
            {
	            // Entries less severe than the configured minimum (a higher numeric LogLevel) are
	            // dropped before log() runs, so skipped entries cost no string building.
	            if (levelOfCurrentLog > _minimalLogLevel) return;
	            // The file is opened and closed for every entry, one entry at a time, so concurrent
	            // writes do not open the file over each other.
	            await _writeLock.WaitAsync();
	            try
	            {
		            using (var sw = _logFile.AppendText())
			            await sw.WriteLineAsync(log());
	            }
	            finally
	            {
		            _writeLock.Release();
	            }
            }, TaskCreationOptions.DenyChildAttach| TaskCreationOptions.PreferFairness).Unwrap();
        }
    }
}
