using System;
using System.Threading;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// A thread-safe record of the progress of a long-running process (objects completed, errors, status text), polled by a UI or service.
    /// </summary>
    public class ProgressTracker
    {
        private int _totalObjects;
        private int _objectsCompleted;
        private int _errorsEncountered;
        private volatile string _currentOperation;
        private volatile bool _hasFinished;

        public ProgressTracker(string currentOperation)
        {
            _currentOperation = currentOperation;
        }

        /// <summary>The status text describing what is being done.</summary>
        public string CurrentOperation
        {
            get => _currentOperation;
            set => _currentOperation = value;
        }

        public bool HasFinished => _hasFinished;

        public int TotalObjects => Volatile.Read(ref _totalObjects);

        public int ObjectsCompleted => Volatile.Read(ref _objectsCompleted);

        public int ErrorsEncountered => Volatile.Read(ref _errorsEncountered);

        /// <summary>The last object reported through <see cref="NotifyObjectProcessed"/>.</summary>
        public object LastObjectProcessed { get; private set; }

        /// <summary>Percentage of the objects completed (0 while the total is unknown, 100 once finished).</summary>
        public int PercentCompleted
        {
            get
            {
                if (_hasFinished)
                    return 100;
                var total = TotalObjects;
                if (total <= 0)
                    return 0;
                return (int)Math.Min(100L, ObjectsCompleted * 100L / total);
            }
        }

        public void ProcessStarted()
        {
            _hasFinished = false;
        }

        public void ProcessFinished()
        {
            _hasFinished = true;
        }

        public void SetTotalObjects(int totalObjects)
        {
            Interlocked.Exchange(ref _totalObjects, totalObjects);
        }

        public void IncrementObjectsCompleted(int count = 1)
        {
            Interlocked.Add(ref _objectsCompleted, count);
        }

        public void IncrementErrorsEncountered()
        {
            Interlocked.Increment(ref _errorsEncountered);
        }

        /// <summary>Records that an object has been processed (counting it as completed and/or failed).</summary>
        public void NotifyObjectProcessed(object result, bool incrementCompleted, bool failed)
        {
            LastObjectProcessed = result;
            if (incrementCompleted)
                IncrementObjectsCompleted();
            if (failed)
                IncrementErrorsEncountered();
        }
    }
}
