using NodaTime;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Manages a service's background work and prevents re-entry. A service may do repeated work in a
    /// background thread (e.g. after configured wait). A timer may repeatedly initiate work based on
    /// that configured wait. In the (typical) case where one wishes to prevent additional work from
    /// starting when a background thread is already doing the work, they may use an instance of this class.
    /// </summary>
    public class ServiceWorkerThreadManager
    {
        public ServiceWorkerThreadManager()
        {
        }

        public static readonly object SyncRoot = new();

        public bool WorkInProgress { get; set; }

        /// <summary>
        /// This is just here to hold some piece of information between when a thread responds to a
        /// timer event and work is not in progress (which will be the case almost all of the time) and
        /// a different thread (the thread discovering work is not in progress) wants to schedule
        /// work at start of the next timer iteration (maybe it didn't complete after the previous
        /// timer event or maybe the work needs done in response to some other event related to
        /// a service's shutdown... 
        /// </summary>
        public bool StartWorkOnNextLoop { get; set; }
        public Instant? LastWorkStarted { get; set; }
        public Instant? LastWorkedFinished { get; set; }
        public bool CancellationPending { get; set; }

        /// <summary>
        /// Caller's enum or boolean or whatever value used to help indicate what work is in progress.
        /// </summary>
        public object? Tag { get; set; }

        public void WorkStarted()
        {
            lock(SyncRoot)
            {
                WorkInProgress = true;
                LastWorkStarted = SystemClock.Instance.GetCurrentInstant();
            }
        }

        public void WorkFinished(bool clearTag = false)
        {
            lock(SyncRoot)
            {
                WorkInProgress = false;
                LastWorkedFinished = SystemClock.Instance.GetCurrentInstant();
                if (clearTag)
                    Tag = null;
            }
        }

        public bool IsWorkInProgress()
        {
            lock(SyncRoot)
            {
                return WorkInProgress;
            }
        }

        public bool IsIdle()
        {
            lock (SyncRoot)
            {
                return !WorkInProgress;
            }
        }

        public bool GetStartWorkOnNextLoop(bool clearProperty = true)
        {
            lock (SyncRoot)
            {
                bool retVal = StartWorkOnNextLoop;
                if (clearProperty)
                    StartWorkOnNextLoop = false;

                return retVal;
            }
        }

        public bool IsCancellationPending()
        {
            lock (SyncRoot)
            {
                return CancellationPending;
            }
        }
    }
}
