using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a duration element.
    /// </summary>
    public class Duration
    {
        private int years;
        private int months;
        private int days;
        private int hours;
        private int minutes;
        private int seconds;
        private int milliseconds;
        private bool isNegative;

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        public Duration()
        {
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        public Duration(int years)
        {
            this.years = years;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        public Duration(int years, int months)
        {
            this.years = years;
            this.months = months;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        /// <param name="days">Days.</param>
        public Duration(int years, int months, int days)
        {
            this.years = years;
            this.months = months;
            this.days = days;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        /// <param name="days">Days.</param>
        /// <param name="hours">Hours.</param>
        public Duration(int years, int months, int days, int hours)
        {
            this.years = years;
            this.months = months;
            this.days = days;
            this.hours = hours;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        /// <param name="days">Days.</param>
        /// <param name="hours">Hours.</param>
        /// <param name="minutes">Minutes.</param>
        public Duration(int years, int months, int days, int hours, int minutes)
        {
            this.years = years;
            this.months = months;
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        /// <param name="days">Days.</param>
        /// <param name="hours">Hours.</param>
        /// <param name="minutes">Minutes.</param>
        /// <param name="seconds">Seconds.</param>
        public Duration(int years, int months, int days, int hours, int minutes, int seconds)
        {
            this.years = years;
            this.months = months;
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
        }

        /// <summary>
        /// Creates new instance of Duration.
        /// </summary>
        /// <param name="years">Years.</param>
        /// <param name="months">Months.</param>
        /// <param name="days">Days.</param>
        /// <param name="hours">Hours.</param>
        /// <param name="minutes">Minutes.</param>
        /// <param name="seconds">Seconds.</param>
        /// <param name="milliseconds">Milliseconds.</param>
        public Duration(int years, int months, int days, int hours, int minutes, int seconds, int milliseconds)
        {
            this.years = years;
            this.months = months;
            this.days = days;
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
            this.milliseconds = milliseconds;
        }

        /// <summary>
        /// Converts xs:duration element string to Duration.
        /// </summary>
        /// <param name="duration">String representing the xs:duration element</param>
        /// <returns>Duration.</returns>
        public static Duration Parse(string duration)
        {
            // Null, or text without a P, yields a zero duration rather than throwing.
            Duration retVal = new Duration();

            if (duration != null)
            {
                duration = duration.Trim();

                // Only a leading "-" after trimming sets the sign; the fields themselves stay
                // non-negative.
                if (duration.StartsWith("-"))
                {
                    retVal.IsNegative = true;
                }

                int p = duration.IndexOf("P");
                
                if (p == -1)
                {
                    return retVal;
                }

                String date;
                String time;
                // The date part is the text between P and T, or everything after P when there is
                // no T. For "P1Y2M3DT4H5M6S" the date part is "1Y2M3D" and the time part is
                // "4H5M6S".
                int T = duration.IndexOf("T");

                if (T == -1)
                {
                    date = duration.Substring(p + 1);
                }
                else
                {
                    date = duration.Substring(p + 1, T - p - 1);
                }
                
                // Designators are consumed in the order Y, M, D, each taking the number in front
                // of it. An M after removing years is therefore months; the minutes M is only
                // looked for in the time part.
                int Y = date.IndexOf("Y");
                
                // Y at position 0 means no digits before it, so the designator is skipped and left
                // in the text.
                if (Y > 0)
                {
                    string part = date.Substring(0, Y);

                    if(part.Length > 0)
                    {
                        // int.Parse throws FormatException on non-digits and OverflowException
                        // above Int32.MaxValue.
                        retVal.Years = int.Parse(part);
                    }

                    date = date.Substring(Y + 1);
                }
                
                int M = date.IndexOf("M");
                
                if (M > 0)
                {
                    string part = date.Substring(0, M);

                    if (part.Length > 0)
                    {
                        retVal.Months = int.Parse(part);
                    }

                    date = date.Substring(M + 1);
                }

                int D = date.IndexOf("D");

                if (D > 0)
                {
                    string part= date.Substring(0, D);

                    if (part.Length > 0)
                    {
                        retVal.Days = int.Parse(part);
                    }
                }                
                
                // T at position 0 cannot occur once P has been found, so T > 0 here means a time
                // part exists.
                if (T > 0)
                {
                    time = duration.Substring(T + 1);

                    int H = time.IndexOf("H");
                
                    if (H > 0)
                    {
                        string part = time.Substring(0, H);

                        if (part.Length > 0)
                        {
                            retVal.Hours = int.Parse(part);
                        }

                        time = time.Substring(H + 1);
                    }
                
                    int MI = time.IndexOf("M");
                
                    if (MI > 0)
                    {
                        string part = time.Substring(0, MI);

                        if (part.Length > 0)
                        {
                            retVal.Minutes = int.Parse(part);
                        }
                        
                        time = time.Substring(MI + 1);
                    }

                    int S = time.IndexOf("S");

                    if (S > 0)
                    {
                        string part = time.Substring(0, S);

                        if (part.Length > 0)
                        {
                            // Seconds with a fraction are split at the dot; the digits after it
                            // are read as thousandths into Milliseconds. For "6.250S" that gives
                            // Seconds 6 and Milliseconds 250.
                            int dot = part.IndexOf(".");

                            if (dot > 0)
                            {
                                string first = part.Substring(0, dot);
                                string last = part.Substring(dot + 1);

                                retVal.Seconds = int.Parse(first);
                                retVal.Milliseconds = int.Parse((last + "000").Substring(0, 3));
                            }
                            else
                            {
                                retVal.Seconds = int.Parse(part);
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Converts the Duration to xs:duration string representation.
        /// </summary>
        /// <returns>String representation of the Duration.</returns>
        public override string ToString()
        {
            // Writes only positive fields, each with its designator, so "PT30M" comes from minutes
            // 30 with everything else zero.
            string retVal = (isNegative ? "-" : "") + "P";

            if (years > 0)
            {
                retVal += years.ToString() + "Y";
            }

            if (months > 0)
            {
                retVal += months.ToString() + "M";
            }

            if (days > 0)
            {
                retVal += days.ToString() + "D";
            }

            // The T separator is written only when some time field is positive, so a days-only
            // value prints as "P3D".
            if (hours > 0 || minutes > 0 || seconds > 0 || milliseconds > 0)
            {
                retVal += "T";

                if (hours > 0)
                {
                    retVal += hours.ToString() + "H";
                }

                if (minutes > 0)
                {
                    retVal += minutes.ToString() + "M";
                }

                if (seconds > 0)
                {
                    if (milliseconds > 0)
                    {
                        retVal += seconds.ToString() + "." + milliseconds.ToString("000") + "S";
                    }
                    else
                    {
                        retVal += seconds.ToString() + "S";
                    }
                }
                else if (milliseconds > 0)
                {
                    // Milliseconds without seconds print with a zero integer part; milliseconds
                    // 250 gives "PT0.250S", padded to three digits.
                    retVal += "0." + milliseconds.ToString("000") + "S";
                }
            }

            // When nothing was written, the result becomes "P0D". The sign is dropped here, so a
            // negative zero duration prints as "P0D".
            if (retVal == "P" || retVal == "-P")
            {
                retVal = "P0D";
            }

            return retVal;
        }

        /// <summary>
        /// Gets or sets years.
        /// </summary>
        public int Years
        {
            get { return years; }
            set { years = value; }
        }

        /// <summary>
        /// Gets or sets months.
        /// </summary>
        public int Months
        {
            get { return months; }
            set { months = value; }
        }

        /// <summary>
        /// Gets or sets days.
        /// </summary>
        public int Days
        {
            get { return days; }
            set { days = value; }
        }

        /// <summary>
        /// Gets or sets hours.
        /// </summary>
        public int Hours
        {
            get { return hours; }
            set { hours = value; }
        }

        /// <summary>
        /// Gets or sets minutes.
        /// </summary>
        public int Minutes
        {
            get { return minutes; }
            set { minutes = value; }
        }

        /// <summary>
        /// Gets or sets seconds.
        /// </summary>
        public int Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }

        /// <summary>
        /// Gets or sets milliseconds.
        /// </summary>
        public int Milliseconds
        {
            get { return milliseconds; }
            set { milliseconds = value; }
        }

        /// <summary>
        /// Gets or sets if negative.
        /// </summary>
        public bool IsNegative
        {
            get { return isNegative; }
            set { isNegative = value; }
        }
    }
}
