/*
 * Tracks background tasks so a caller can later wait until they, and those of child managers, have
 * finished. StartNew and Add pass work through the IThrottler, record the task in a dictionary
 * keyed by task Id, and attach a continuation that removes it on completion. Join keeps waiting on
 * the children's Join and on snapshots of its own tasks until no manager reports busy workers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;
using Lantenix.Common.Logging;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Tracks running tasks by Task.Id under a throttle, and on Join waits for them plus any child
    /// managers.
    /// </summary>
    public class BackgroundWorkerManager : IDisposable
    {
        /// <summary>
        /// Shared by all instances; each new manager takes the next value as its Id, which tags its
        /// trace lines.
        /// </summary>
        private static int _instances;
        /// <summary>
        /// Per-instance number that only tags log lines.
        /// </summary>
        public int Id { get; } = Interlocked.Increment(ref _instances) - 1;

        private readonly BackgroundWorkerManager[] _childs;
        private readonly ILog _log;
        private readonly IThrottler _throttler;
        private readonly IDisposable _disposable;
        /// <summary>
        /// Holds unfinished tasks only; HasBusyWorkers reads its emptiness, and entries leave
        /// through RemoveTask.
        /// </summary>
        private readonly ConcurrentDictionary<int, Task> _backgroundTasks = new ConcurrentDictionary<int, Task>();

        public BackgroundWorkerManager(ILog log, IThrottler throttler, params BackgroundWorkerManager[] childs)
        {
            _log = log.For(this);
            _childs = childs;
            _throttler = throttler;
            // Managed dispose closes the throttler first so no new work is admitted, then waits at
            // most 10 seconds for tracked work. The finalizer path only closes the throttler.
            // Explicit Dispose closes the throttler and then blocks up to ten seconds on Join; the
            // finalizer path of LamdaDisposable only closes the throttler.
            _disposable = new LamdaDisposable(
                () =>
                {
                    _throttler.Close();
                    // A timeout makes Wait return false rather than throw, so disposal goes on
                    // with tasks still running.
                    Join().Wait(TimeSpan.FromSeconds(10));
                },
                () => { _throttler.Close(); });
        }

        public Task Add(Task task)
        {
            // The given task is not started here, only tracked, so the caller must already have
            // started it.
            // Only the tracking passes through the throttler; the given task is not started here.
            // The result is piped to Task.CompletedTask, so callers do not get the tracked task
            // back.
            return _throttler.Throttle(() => AddTask(task))
                .Pipe(_ => Task.CompletedTask);
        }

        public async Task Join(CancellationToken? cancellationToken = null)
        {
            var currentTry = 0;
            // Tasks can be added while a round is running, so rounds repeat until neither this
            // manager nor any child tracks tasks. Cancellation is only checked between rounds.
            // Rechecked on each pass because tasks can be added while a round of waiting runs; a
            // cancelled token ends the loop at the next pass, not during an ongoing wait.
            while (_childs.Any(child => child.HasBusyWorkers) || HasBusyWorkers)
            {
                if (cancellationToken?.IsCancellationRequested == true) break;
                
                var busyChilds = _childs.Count(child => child.HasBusyWorkers);
                var backgroundTasksCount = _backgroundTasks.Count;
                _log.ThisSync(() =>
                        $"Joining own (x{backgroundTasksCount}) and busy childs (x{busyChilds}). This is try nr. {currentTry++}")
                    .Trace();
                // If a tracked task faulted, the awaited WhenAll throws and Join ends with that
                // exception.
                await Task.WhenAll(GetChildJoinTask(cancellationToken), GetTaskJoinTask());
            }
        }

        public bool HasBusyWorkers => !_backgroundTasks.IsEmpty;

        public Task StartNew(Func<Task> toStart)
        {
            return _throttler.Throttle(() =>
                {
                    // Unwrap makes the tracked task end when the Task returned by toStart ends, not
                    // when toStart merely returns it.
                    // StartNew with a Func<Task> yields a Task<Task>; Unwrap gives a task that
                    // completes only when the async work does, so Join waits for all of it.
                    // DenyChildAttach keeps tasks created inside from attaching to it.
                    var backgroundTask = Task.Factory.StartNew(toStart,
                        TaskCreationOptions.PreferFairness | TaskCreationOptions.DenyChildAttach).Unwrap();
                    _log.ThisSync(() => $"[{Id}] New background(nested)task started: {backgroundTask.Id}").Trace();
                    return AddTask(backgroundTask);
                })
                .Pipe(_ => Task.CompletedTask);
        }
        
        public Task StartNew(Action toStart)
        {
            return _throttler.Throttle(() =>
                {
                    var backgroundTask = Task.Factory.StartNew(toStart,
                        TaskCreationOptions.PreferFairness | TaskCreationOptions.DenyChildAttach);
                    _log.ThisSync(() => $"[{Id}] New backgroundtask started: {backgroundTask.Id}").Trace();
                    return AddTask(backgroundTask);
                })
                .Pipe(_ => Task.CompletedTask);
        }

        private Task AddTask(Task task)
        {
            // Keyed by Task.Id, so adding the same task twice keeps one entry.
            _backgroundTasks.AddOrUpdate(task.Id, task);
            _log.ThisSync(() => $"[{Id}] Task added: {task.Id} now {_backgroundTasks.Count} tasks").Trace();
            // Not awaited. The entry stays until the task has ended, also by a fault or
            // cancellation, and HasBusyWorkers reports true until then.
            // Started without awaiting; it removes the entry after the task completes.
            RemoveTaskAfterCompletion(task).Ignore();
            return task;
        }

        private async Task GetChildJoinTask(CancellationToken? cancellationToken)
        {
            if (!_childs.Any()) return;
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            _log.ThisSync(() => $"[{Id}] Waiting for {_childs.Length} child managers").Trace();
            await Task.WhenAll(_childs.Select(child => child.Join(cancellationToken))).ReturnOnAnyThread();
            var elapsed = stopwatch.Elapsed;
            _log.ThisSync(() => $"[{Id}] Waited for {_childs.Length} child managers and it took {elapsed}").Trace();
        }

        private async Task GetTaskJoinTask(int iteration = 0)
        {
            var indentation = new string('.', iteration * 2);
            // A snapshot, so tasks added during the wait are picked up by the recursive call below
            // instead of changing this collection.
            // This is a snapshot; tasks added while waiting are picked up by the recursive call
            // below.
            ICollection<Task> tasks = _backgroundTasks.Values.ToArray();
            if (!tasks.Any())
            {
                _log.ThisSync(() => $"[{Id}]{indentation} No tasks to wait for").Trace();
                return;
            }

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            _log.ThisSync(
                () =>
                    $"[{Id}]{indentation} Waiting for {tasks.Count} backgroundtasks with ids {tasks.Select(t => t.Id.ToString()).Join(", ")}").Trace();
            await Task.WhenAll(tasks);
            // The removal continuation may not have run yet when WhenAll returns, so entries still
            // present are removed here.
            // The removal continuations may not have run yet when WhenAll returns, so entries for
            // the awaited tasks can still be present. They are removed here so HasBusyWorkers does
            // not count them.
            var tasksNotRemoved =
                _backgroundTasks.Keys.Intersect(tasks.Select(t => t.Id)).ToArray();
            if (tasksNotRemoved.Any())
            {
                _log.ThisSync(
                    () =>
                        $"[{Id}]{indentation} niet al de backgroundtasks waren verwijderd. Doen het nu als nog. {tasksNotRemoved.Select(t => t.ToString()).Join(", ")}")
                    .Trace();
                tasks.ForEach(RemoveTask);
            }
            _log.ThisSync(
                    () =>
                        $"[{Id}]{indentation} Waited for {tasks.Count} backgroundtasks and it took {stopwatch.Elapsed}")
                .Trace();
            _log.ThisSync(
                    () => $"[{Id}]{indentation} Going to wait for new tasks")
                .Trace();
            // Recurses until a snapshot is empty. Each level adds two dots of indentation to the
            // log lines.
            // Recursion ends only on a pass that finds no tracked tasks. For example, 3 tasks are
            // awaited at iteration 0 and 1 added meanwhile is awaited at iteration 1; iteration 2
            // finds none and returns.
            await GetTaskJoinTask(iteration + 1).ReturnOnAnyThread();
            _log.ThisSync(
                    () =>
                        $"[{Id}]{indentation} In total waited for {stopwatch.Elapsed}, current amount of backgroundtasks: {_backgroundTasks.Values.Count}")
                .Trace();
        }

        private void RemoveTask(Task task)
        {
            // This is false when the other removal path already took the entry; that case is
            // logged, not treated as an error.
            var removed = _backgroundTasks.TryRemove(task.Id, out _);
            var backgroundTasksCount = _backgroundTasks.Count;
            _log.ThisSync(() =>
                    $"[{Id}] Backgroundtask ended: {task.Id} {(removed ? "removed from list" : "not found in list")} {backgroundTasksCount} left")
                .Trace();
        }

        private async Task RemoveTaskAfterCompletion(Task task)
        {
            try
            {
                await task.ReturnOnAnyThread();
            }
            finally
            {
                RemoveTask(task);
            }
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
