/*
 * Holds a time of day in three integer fields, which the public constructors and setters fill only
 * after range-checking each part. The internal text constructor instead reads a fixed
 * eight-character hh:mm:ss string straight into the fields. ToString writes the fields back as a
 * two-digit-padded XML time element, in the same layout.
 */
using System;

namespace Independentsoft.Exchange
{
    public class Time
    {
        private int hour;
        private int minute;
        private int second;

        public Time()
        {
        }

        /// <summary>
        /// Parts not passed stay zero, and an out-of-range part throws from its setter.
        /// </summary>
        public Time(int hour)
        {
            this.Hour = hour;
        }

        public Time(int hour, int minute)
        {
            this.Hour = hour;
            this.Minute = minute;
        }

        public Time(int hour, int minute, int second)
        {
            this.Hour = hour;
            this.Minute = minute;
            this.Second = second;
        }

        internal Time(string time)
        {
            Parse(time);
        }

        private void Parse(string time)
        {
            // Null or any other length leaves every part at zero; the separator characters are not
            // checked, so "09:30:15" gives 9, 30 and 15.
            if (time != null && time.Length == 8)
            {
                hour = Int32.Parse(time.Substring(0, 2));
                minute = Int32.Parse(time.Substring(3, 2));
                second = Int32.Parse(time.Substring(6, 2));
            }
        }

        public override string ToString()
        {
            // Pads each part to two digits, so hour 9, minute 5, second 0 gives
            // <t:Time>09:05:00</t:Time>.
            string hourString = hour.ToString("d2");
            string minuteString = minute.ToString("d2");
            string secondString = second.ToString("d2");

            return "<t:Time>" + hourString + ":" + minuteString + ":" + secondString + "</t:Time>";
        }

        public int Hour
        {
            get { return hour; }
            set
            {
                // Accepts 0 through 23; the minute and second setters use the same test for 0
                // through 59.
                if (value > -1 && value < 24)
                {
                    hour = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Hour", "Hour value must be between 0-23.");
                }
            }
        }

        public int Minute
        {
            get { return minute; }
            set
            {
                if (value > -1 && value < 60)
                {
                    minute = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Minute", "Minute value must be between 0-59.");
                }
            }
        }

        public int Second
        {
            get { return second; }
            set
            {
                if (value > -1 && value < 60)
                {
                    second = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Second", "Second value must be between 0-59.");
                }
            }
        }
    }
}
