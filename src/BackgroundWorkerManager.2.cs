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
        private readonly ConcurrentDictionary<int, Task> _backgroundTasks = new ConcurrentDictionary<int, Task>();
        private readonly BackgroundWorkerManager[] _childs;
        private readonly ILog _log;
        private readonly IThrottler _throttler;
        private readonly IDisposable _disposable;

        public BackgroundWorkerManager(ILog log, IThrottler throttler, params BackgroundWorkerManager[] childs)
        {
            _log = log.For(this);
            _childs = childs;
            _throttler = throttler;
            // Managed dispose closes the throttler first so no new work is admitted, then waits at
            // most 10 seconds for tracked work. The finalizer path only closes the throttler.
            _disposable = new LamdaDisposable(() =>
                {
                    _throttler.Close();
                    Join().Wait(TimeSpan.FromSeconds(10));
                },
                () => _throttler.Close());
        }

        public Task Add(Task task)
        {
            // The given task is not started here, only tracked, so the caller must already have
            // started it.
            return _throttler.Throttle(() => AddTask(task)).Pipe(_ => Task.CompletedTask);
        }

        public async Task Join(CancellationToken? cancellationToken = null)
        {
            var currentTry = 0;
            // Tasks can be added while a round is running, so rounds repeat until neither this
            // manager nor any child tracks tasks. Cancellation is only checked between rounds.
            while ((_childs.Any(child => child.HasBusyWorkers) || HasBusyWorkers) && cancellationToken?.IsCancellationRequested != true)
            {
                var busyChilds = _childs.Count(child => child.HasBusyWorkers);
                var backgroundTasksCount = _backgroundTasks.Count;
                _log.ThisSync(() => $"Joining own (x{backgroundTasksCount}) and busy childs (x{busyChilds}). This is try nr. {currentTry++}").Trace();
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
                var backgroundTask = Task.Factory
                    .StartNew(toStart, TaskCreationOptions.DenyChildAttach | TaskCreationOptions.PreferFairness)
                    .Unwrap();
                _log.ThisSync(() => $"[{Id}] New background(nested)task started: {backgroundTask.Id}").Trace();
                return AddTask(backgroundTask);
            }).Pipe(_ => Task.CompletedTask);
        }

        public Task StartNew(Action toStart)
        {
            return _throttler.Throttle(() =>
            {
                var backgroundTask = Task.Factory.StartNew(toStart, TaskCreationOptions.DenyChildAttach | TaskCreationOptions.PreferFairness);
                _log.ThisSync(() => $"[{Id}] New backgroundtask started: {backgroundTask.Id}").Trace();
                return AddTask(backgroundTask);
            }).Pipe(_ => Task.CompletedTask);
        }
        private Task AddTask(Task task)
        {
            // Keyed by Task.Id, so adding the same task twice keeps one entry.
            _backgroundTasks.AddOrUpdate(task.Id, task);
            _log.ThisSync(() => $"[{Id}] Task added: {task.Id} now {_backgroundTasks.Count} tasks").Trace();
            // Not awaited. The entry stays until the task has been awaited, and HasBusyWorkers
            // reports true until then.
            RemoveTaskAfterCompletion(task).Ignore();
            return task;
        }

        private async Task GetChildJoinTask(CancellationToken? cancellationToken)
        {
            if (!_childs.Any())
                return;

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
            ICollection<Task> tasks = _backgroundTasks.Values.ToArray();
            if (!tasks.Any())
            {
                _log.ThisSync(() => $"[{Id}]{indentation} No tasks to wait for").Trace();
                return;
            }
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            _log.ThisSync(() => $"[{Id}]{indentation} Waiting for {tasks.Count} backgroundtasks with ids {tasks.Select(t => t.Id.ToString()).Join(", ")}").Trace();
            await Task.WhenAll(tasks);
            // The removal continuation may not have run yet when WhenAll returns, so entries still
            // present are removed here.
            var tasksNotRemoved = _backgroundTasks.Keys.Intersect(tasks.Select(t => t.Id)).ToArray();
            if (tasksNotRemoved.Any())
            {
                _log.ThisSync(() => $"[{Id}]{indentation} niet al de backgroundtasks waren verwijderd. Doen het nu als nog. {tasksNotRemoved.Select(t => t.ToString()).Join(", ")}").Trace();
                tasks.ForEach(RemoveTask);
            }
            _log.ThisSync(() => $"[{Id}]{indentation} Waited for {tasks.Count} backgroundtasks and it took {stopwatch.Elapsed}").Trace();
            _log.ThisSync(() => $"[{Id}]{indentation} Going to wait for new tasks").Trace();
            // Recurses until a snapshot is empty. Each level adds two dots of indentation to the
            // log lines.
            await GetTaskJoinTask(iteration + 1).ReturnOnAnyThread();
            _log.ThisSync(() => $"[{Id}]{indentation} In total waited for {stopwatch.Elapsed}, current amount of backgroundtasks: {_backgroundTasks.Values.Count}").Trace();
        }

        private void RemoveTask(Task task)
        {
            var tryRemove = _backgroundTasks.TryRemove(task.Id, out _);
            var backgroundTasksCount = _backgroundTasks.Count;
            _log.ThisSync(() => $"[{Id}] Backgroundtask ended: {task.Id} {(tryRemove ? "removed from list" : "not found in list")} {backgroundTasksCount} left").Trace();
        }

        private async Task RemoveTaskAfterCompletion(Task task)
        {
            await task.ReturnOnAnyThread();
            RemoveTask(task);
        }

        private static int _i;
        /// <summary>
        /// Per-instance number that only tags log lines.
        /// </summary>
        public int Id { get; } = _i++;

        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
