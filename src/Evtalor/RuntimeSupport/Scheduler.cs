/*
 * Tracks when a recurring event is next due. The interval is in seconds, clamped to between 0 and
 * one day, and 0 means disabled. A caller polls IsNextEventDue, does its work, then calls
 * EventOccurred, which records the last-event time and computes the next due time from it. An
 * enabled scheduler is due immediately before its first event. All times are UTC and come from
 * DateTime.UtcNow.
 */
using System;
using System.Diagnostics;

namespace Evtalor.RuntimeSupport
{
    public class Scheduler
    {
        /// <summary>
        /// Holds 86,400, the seconds in one day; OncePerDay compares the interval with it.
        /// </summary>
        private const int MINUTES_PER_DAY = 24 * 60 * 60; // seconds per day

        private int _interval = 0;
        /// <summary>
        /// Null while disabled; before the first event it holds the time the interval was set.
        /// </summary>
        private System.DateTime? _nextEventDueUtc = null;
        private System.DateTime? _lastEventOccurredUtc = null;

        public Scheduler() : base() { }

        public Scheduler(int interval) : this()
        {
            this.SetInterval(interval, setNextEventDue: true);
        }

        public System.DateTime? NextEventDueUtc
        {
            get
            {
                if (this.Enabled)
                {
                    return this._nextEventDueUtc;
                }
                return null;
            }
        }

        public bool IsNextEventDue
        {
            get
            {
                if (!this.Enabled)
                {
                    return false;
                }
                if (this._nextEventDueUtc != null)
                {
                    // Due once the stored time has been reached or passed.
                    return this._nextEventDueUtc.Value <= DateTime.UtcNow;
                }
                else
                {
                    return !this.HasFirstEventOccurred;
                }
            }
        }

        public System.DateTime? LastEventOccurredUtc
        {
            get
            {
                return this._lastEventOccurredUtc;
            }
        }

        public bool HasFirstEventOccurred
        {
            get
            {
                return this._lastEventOccurredUtc != null;
            }
        }

        public int TimeSinceLastEvent
        {
            get
            {
                if (this._lastEventOccurredUtc != null)
                {
                    // Seconds since the last event, rounded to a whole number; 0 before any event.
                    return Convert.ToInt32((DateTime.UtcNow - this._lastEventOccurredUtc.Value).TotalSeconds);
                }
                return 0;
            }
        }

        public bool OncePerDay
        {
            get
            {
                // True only when the interval equals a full day, which includes a larger value
                // clamped down to a day.
                return this._interval == MINUTES_PER_DAY;
            }
        }

        public int Interval
        {
            [DebuggerStepThrough]
            get
            {
                return this._interval;
            }
            set
            {
                // Setting the interval recomputes the next due time from the last event, so the
                // change applies without waiting for another event.
                this.SetInterval(value, setNextEventDue: true);
            }
        }

        public bool Enabled
        {
            get
            {
                return this.Interval > 0;
            }
        }

        public void SetOncePerDay()
        {
            this.SetInterval(60 * 60 * 24, setNextEventDue: true);
        }

        private void SetInterval(int interval, bool setNextEventDue)
        {
            // Clamps the value: -5 becomes 0, which disables the scheduler, and 100000 becomes
            // 86400, which switches to the once-per-day rule.
            int newInterval = interval;
            if (newInterval < 0)
            {
                newInterval = 0;
            }
            else if (newInterval > 24 * 60 * 60)
            {
                newInterval = 24 * 60 * 60;
            }

            this._interval = newInterval;

            if (setNextEventDue)
            {
                this.SetNextEventDue();
            }
        }

        private void SetNextEventDue()
        {
            SetNextEventDue(0);
        }

        private void SetNextEventDue(int onceOffInterval)
        {
            if (!this.Enabled)
            {
                this._nextEventDueUtc = null;
                return;
            }

            if (!this.HasFirstEventOccurred)
            {
                // Before the first event, the next event is due right away.
                this._nextEventDueUtc = DateTime.UtcNow;
                return;
            }

            if (onceOffInterval > 0)
            {
                // A one-off interval overrides the regular rule for this cycle only and is not
                // clamped. For example, a last event at 10:00:00 with 90 gives 10:01:30.
                this._nextEventDueUtc = this._lastEventOccurredUtc.Value.AddSeconds(onceOffInterval);
            }
            else if (this.OncePerDay)
            {
                // Once per day aligns to midnight after the last event: an event at 13:45 is next
                // due at 00:00 the following day, not 24 hours later.
                this._nextEventDueUtc = this._lastEventOccurredUtc.Value.AddDays(1).Date;
            }
            else
            {
                // Otherwise the interval is added to the last event time; 300 after 10:00:00 gives
                // 10:05:00.
                this._nextEventDueUtc = this._lastEventOccurredUtc.Value.AddSeconds(this._interval);
            }
        }

        public void EventOccurred()
        {
            EventOccurred(0);
        }

        public void EventOccurred(TimeSpan interval)
        {
            // Rounds the TimeSpan to whole seconds; a span too large for an int throws
            // OverflowException.
            int onceOffInterval = Convert.ToInt32(interval.TotalSeconds);
            EventOccurred(onceOffInterval);
        }

        public void EventOccurred(int onceOffInterval)
        {
            // The last-event time must be set first, because SetNextEventDue computes from it.
            this._lastEventOccurredUtc = DateTime.UtcNow;
            this.SetNextEventDue(onceOffInterval);
        }
    }
}
