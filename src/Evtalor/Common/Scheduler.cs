using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using NodaTime;

#nullable enable

namespace Evtalor.Common
{
    public class Scheduler
    {
        Duration _interval = Duration.Zero;

        Instant? _nextEventDueAt        = null;
        Instant? _lastEventOccurredAt   = null;

        public Scheduler()
        { }

        public Scheduler( Duration interval, bool setNextEventDueAt = false) 
            : this()
        {
            SetInterval(interval);

            if (Enabled && setNextEventDueAt)
            {
                _nextEventDueAt = _nextEventDueAt = SystemClock.Instance.GetCurrentInstant() + interval;
            }
        }

        public Instant? NextEventDueAt
        {
            get
            {
                if (Enabled && _nextEventDueAt.HasValue)
                {
                    return _nextEventDueAt.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public DateTime? NextEventDueAsDateTime
        {
            get
            {
                var val = NextEventDueAt;

                if (val.HasValue)
                {
                    var utc = val.Value.ToDateTimeUtc();
                    try
                    {
                        return utc.ToLocalTime();
                    }
                    catch
                    {
                        return utc;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsNextEventDue
        {
            get
            {
                if (!Enabled)
                {
                    return false;
                }
                else if (_nextEventDueAt.HasValue)
                {
                    Instant now = SystemClock.Instance.GetCurrentInstant();
                    return _nextEventDueAt.Value <= now;
                }
                else // No events have occurred yet
                {
                    return !HasFirstEventOccurred;
                }
            }
        }

        public Instant?
            LastEventOccurredAt => _lastEventOccurredAt;
        
        
        public bool
            HasFirstEventOccurred => _lastEventOccurredAt.HasValue;

        public Duration? ElapsedSinceLastEvent
        {
            get
            {
                if (_lastEventOccurredAt.HasValue)
                {
                    Instant now = SystemClock.Instance.GetCurrentInstant();
                    return  now - _lastEventOccurredAt.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        public Duration Interval
        {
            [DebuggerStepThrough]
            get
            {
                return _interval;
            }
            set
            {
                SetInterval(value);
            }
        }

        public bool Enabled => Interval != Duration.Zero;

        bool OncePerDay => _interval.TotalDays >= 1;

        public Scheduler SetOncePerDay()
        {
            Duration interval = Duration.FromDays(1);
            SetInterval(interval);
            return this;
        }

        private void SetInterval(Duration interval)
        {
            if (interval.TotalSeconds > 0)
            {
                _interval = interval;
            }
            else
            {
                _interval = Duration.Zero;
            }
            SetNextEventDue();
        }

        /// <summary>
        /// Sets '_nextEventDueAt'.
        /// If a custom interval is provided (or if OncePerDay), then one of those will be used to calculate the next event time.
        /// Else a standard step from event will be used to calculate the next event time.
        /// </summary>
        /// <param name="onceOffInterval">A inter-use interval</param>
        private void SetNextEventDue( Duration? onceOffInterval = null, Instant? nextEventDueAt = null)
        {
            if (!Enabled)
            {
                _nextEventDueAt = null;
            }
            else if ( !_lastEventOccurredAt.HasValue)
            {
                _nextEventDueAt = SystemClock.Instance.GetCurrentInstant();
            }
            else if ( onceOffInterval.HasValue && onceOffInterval.Value.TotalSeconds > 0)
            {
                _nextEventDueAt = _lastEventOccurredAt.Value + onceOffInterval.Value;
            }
            else if (nextEventDueAt.HasValue)
            {
                _nextEventDueAt = nextEventDueAt.Value;
            }
            else if (OncePerDay)
            {
                _nextEventDueAt = BuildInstantAt(0, 0, 0) + _interval;
            }
            else
            {
                _nextEventDueAt = _lastEventOccurredAt.Value + _interval;
            }
        }

        /// <summary>
        /// <para>Must be called for every event that might affect when the next event is due.</para>
        /// <para>Optionally, a <paramref name="onceOffInterval"/> can be provided which will set this single click's next event at (since the event occurrend - i.e. now).
        /// After this click has occurred the normal Interval procedure will resume.</para>
        /// <para>A second optional parameter allows you to set whether or not an event has occurred (typically it will have occurred, which is assumed). Set the param value to false if the event was skipped for whatever reason from when the app first loaded.</para> 
        /// </summary>
        /// <param name="onceOffInterval"></param>
        /// <param name="when">Set to false if the event did NOT occur.</param>
        public void EventOccurred(Duration? onceOffInterval = null, bool when = true)
        {
            if (when)
            {
                _lastEventOccurredAt = SystemClock.Instance.GetCurrentInstant();

                SetNextEventDue( onceOffInterval);
            }
        }
    
        /// <summary>
        /// <para>Must be called for every event that might affect when the next event is due.</para>
        /// <para>This overload allows you to specify what <paramref name="nextEventDueAt"/> Instant will be set on.</para>
        /// <para>A second optional parameter allows you to set whether or not an event has occurred (typically it will have occurred, which is assumed). Set the param value to false if the event was skipped for whatever reason from when the app first loaded.</para> 
        /// </summary>
        /// <param name="nextEventDueAt"></param>
        /// <param name="when">Set to false if the event did NOT occur.</param>
        public void EventOccurred(Instant nextEventDueAt, bool when = true)
        {
            if (when)
            {
                _lastEventOccurredAt = SystemClock.Instance.GetCurrentInstant();

                Instant? nextEventDue = new Instant?( nextEventDueAt );
                SetNextEventDue(null, nextEventDue);
            }
        }

        public static Instant BuildInstantAt(int hour, int minute, int second)
        {
            var time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, hour, minute, second, DateTimeKind.Local);
            
            var date       = time.ToUniversalTime();
            var instant    = Instant.FromDateTimeUtc( date );

            return instant;
        }
    }
}
