/*
 * Runs queued actions as tasks on one background loop that keeps at most one job per processor
 * running. QueueWork starts the loop when none exists and adds unstarted tasks to a bag; the loop
 * starts them, drops finished ones and ends after two seconds with nothing queued or running. Jobs
 * that opt in share a pool of buffers, one per possible running job, through which a running job
 * can reuse an object instead of allocating a new one.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Diagnostics;

namespace Quaneren.Core.Threading
{
    public class ParallelJobManager
    {
        private const long TaskTimeout = 2000; // milliseconds

        private Task _task;
        private readonly ConcurrentBag<Task> _jobs = new ConcurrentBag<Task>();
        /// <summary>
        /// Read and written only inside ProcessJobs; its count caps how many jobs run at once.
        /// </summary>
        private readonly List<Task> _activeJobs = new List<Task>();
        private CancellationTokenSource _cts;
        private readonly int _maximumParallelism;
        private object _lock = new object();
        /// <summary>
        /// Null until a job enables buffer reuse, and cleared again when the loop ends.
        /// </summary>
        private List<ReusableMemoryBuffer> _reusableMemoryBuffers;

        public ParallelJobManager()
        {
            _maximumParallelism = Environment.ProcessorCount;
        }

        static ParallelJobManager _default;
        public static ParallelJobManager Default => _default ?? (_default = new ParallelJobManager()); 

        private ReusableMemoryBuffer GetReusableMemoryBufferFromConsumer(IReusableMemoryConsumer consumer)
        {
            lock (_lock)
            {
                // Returns null when no buffers exist; the loop passes null here to find a buffer
                // whose consumer was cleared.
                return _reusableMemoryBuffers?.FirstOrDefault(b => b.ActiveConsumer.References(consumer));
            }
        }
        
        private void ProcessJobs()
        {
            CancellationToken cancellationToken = _cts.Token;
            Stopwatch sw = new Stopwatch();

            while (!cancellationToken.IsCancellationRequested && sw.ElapsedMilliseconds < TaskTimeout)
            {
                // ToList copies the finished jobs first so they can be removed while iterating;
                // each one's buffer is released for a later job.
                foreach (Task j in _activeJobs.Where(j => j.IsCompleted).ToList())
                {
                    _activeJobs.Remove(j);

                    if (_reusableMemoryBuffers != null)
                    {
                        ReusableMemoryBuffer reusableMemoryBuffer = GetReusableMemoryBufferFromConsumer(j.AsyncState as IReusableMemoryConsumer);
                        if (reusableMemoryBuffer != null)
                        {
                            reusableMemoryBuffer.ActiveConsumer = null;
                        }
                    }
                };

                // At the cap, the loop polls every 10 ms for a job to finish instead of starting
                // more.
                if (_activeJobs.Count >= _maximumParallelism)
                {
                    Thread.Sleep(10);
                    continue;
                }

                // The idle stopwatch runs only while nothing is queued or running; the while
                // condition ends the loop once it passes TaskTimeout.
                if (_jobs.Count == 0 && _activeJobs.Count == 0)
                {
                    if (!sw.IsRunning)
                    {
                        sw.Start();
                    }
                    Thread.Sleep(50);
                    continue;
                }

                // Taking a job resets the stopwatch, which also stops it, so the idle time counts
                // again from zero.
                if (_jobs.TryTake(out Task task))
                {
                    if (sw.IsRunning)
                    {
                        sw.Reset();
                    }

                    _activeJobs.Add(task);

                    // A free buffer is bound to the job's parameter before the job starts, so
                    // GetReusableMemoryBuffer called from inside the job finds it.
                    if (_reusableMemoryBuffers != null)
                    {
                        ReusableMemoryBuffer reusableMemoryBuffer = GetReusableMemoryBufferFromConsumer(null);
                        if (reusableMemoryBuffer != null)
                        {
                            reusableMemoryBuffer.ActiveConsumer = task.AsyncState as IReusableMemoryConsumer;
                        }
                    }

                    // Tasks are created unstarted in QueueWork; starting them only here is what
                    // limits how many run.
                    task.Start();
                }
            }

            if (sw.IsRunning)
            {
                sw.Stop();
            }

            // Both fields are cleared through the dispatcher of the current thread, which here is
            // the loop thread, unless a job was queued meanwhile.
            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                lock (_lock)
                {
                    if (!_jobs.IsEmpty && !cancellationToken.IsCancellationRequested)
                    {
                        // A job queued while the loop was ending gets a new loop.
                        _task = Task.Factory.StartNew(ProcessJobs, _cts.Token);
                        return;
                    }
                    _task = null;
                    _reusableMemoryBuffers = null;
                }
            });
        }

        public void QueueWork(Action<object> action, object parameter)
        {
            lock (_lock)
            {
                if (_task == null)
                {
                    _cts = new CancellationTokenSource();
                    _task = Task.Factory.StartNew(ProcessJobs, _cts.Token);
                }

                if ((parameter as IReusableMemoryConsumer).EnableReusableMemoryBuffer && _reusableMemoryBuffers == null)
                {
                    _reusableMemoryBuffers = new List<ReusableMemoryBuffer>();
                    for (int i = 0; i < _maximumParallelism; i++)
                    {
                        _reusableMemoryBuffers.Add(new ReusableMemoryBuffer());
                    }
                }

                _jobs.Add(new Task(action, parameter, _cts.Token));
            }
        }

        public object GetReusableMemoryBuffer(IReusableMemoryConsumer consumer, Func<object> allocator)
        {
            ReusableMemoryBuffer reusableMemoryBuffer = GetReusableMemoryBufferFromConsumer(consumer);

            if (reusableMemoryBuffer != null)
            {
                // The allocator runs only when the buffer is empty, so later jobs given the same
                // buffer get the same object back; a consumer without a buffer gets a fresh object
                // on every call.
                reusableMemoryBuffer.ReusableObject = reusableMemoryBuffer.ReusableObject ?? allocator();
                return reusableMemoryBuffer.ReusableObject;
            }

            return allocator();
        }
    }

    public class ReusableMemoryBuffer
    {
        public IReusableMemoryConsumer ActiveConsumer { get; set; }
        public object ReusableObject { get; set; }
    }

}
