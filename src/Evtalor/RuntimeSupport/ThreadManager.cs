using System;
using System.Collections.Generic;
using System.Threading;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Processes a queue of input items on a bounded number of worker threads, collecting each handler's output.
    /// </summary>
    public class ThreadManager
    {
        /// <summary>Processes one input item; the returned object is added to the output list.</summary>
        public delegate object DoWorkHandler(ThreadManager manager, object input);

        private readonly AuditedBlock _parentBlock;
        private readonly Queue<object> _inputQueue = new Queue<object>();
        private readonly List<object> _outputList = new List<object>();
        private readonly List<Thread> _threads = new List<Thread>();
        private volatile bool _cancelled;

        public ThreadManager(AuditedBlock parentBlock)
        {
            _parentBlock = parentBlock;
        }

        /// <summary>Whether null results are left out of the output list.</summary>
        public bool DisregardNullResults { get; set; }

        /// <summary>Whether the worker threads run at the lowest priority.</summary>
        public bool UseLowestThreadPriority { get; set; }

        public bool Cancelled => _cancelled;

        public void AddToInputQueue(object input)
        {
            lock (_inputQueue)
            {
                _inputQueue.Enqueue(input);
            }
        }

        /// <summary>Starts up to <paramref name="simultaneousThreads"/> workers over the queued items.</summary>
        public void Start(DoWorkHandler processHandler, int simultaneousThreads, string processName)
        {
            int queued;
            lock (_inputQueue)
            {
                queued = _inputQueue.Count;
            }

            var count = Math.Max(1, Math.Min(simultaneousThreads, queued));
            _parentBlock?.WriteLine("Starting {0} thread(s) to {1} ({2} item(s))", count, processName, queued);

            for (int i = 0; i < count; i++)
            {
                var thread = new Thread(() => Work(processHandler, processName))
                {
                    IsBackground = true,
                    Name = processName + " #" + (i + 1),
                };
                if (UseLowestThreadPriority)
                    thread.Priority = ThreadPriority.Lowest;
                _threads.Add(thread);
                thread.Start();
            }
        }

        private void Work(DoWorkHandler processHandler, string processName)
        {
            while (!_cancelled)
            {
                object input;
                lock (_inputQueue)
                {
                    if (_inputQueue.Count == 0)
                        return;
                    input = _inputQueue.Dequeue();
                }

                object result;
                try
                {
                    result = processHandler(this, input);
                }
                catch (Exception ex)
                {
                    _parentBlock?.WriteLine("An exception occurred in a thread to {0}: {1}", processName, ex.Message);
                    ApplicationLog.WriteFrameworkException(ex, _parentBlock?.Operation);
                    result = ex;
                }

                if (result != null || !DisregardNullResults)
                {
                    lock (_outputList)
                    {
                        _outputList.Add(result);
                    }
                }
            }
        }

        /// <summary>Waits for every worker to finish.</summary>
        public void WaitToComplete()
        {
            foreach (var thread in _threads)
                thread.Join();
        }

        /// <summary>Stops queued items from being started; items already running finish.</summary>
        public void Cancel()
        {
            _cancelled = true;
        }

        public List<object> GetOutputList()
        {
            lock (_outputList)
            {
                return new List<object>(_outputList);
            }
        }
    }
}
