using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies search criterias for filtering the results of the GetSuggestions operation.
    /// </summary>
    public class SuggestionsViewOptions
    {
        /// <summary>
        /// A value of -1 means the option is unset, and ToXml leaves out any element whose value is
        /// outside its accepted range.
        /// </summary>
        private TimeDuration detailedSuggestionsWindow = null;
        private int goodThreshold = -1;
        private int maximumResultsByDay = -1;
        private int maximumNonWorkHourResultsByDay = -1;
        private int meetingDuration = -1;
        private SuggestionQuality minimumSuggestionQuality = SuggestionQuality.None;
        /// <summary>
        /// The default DateTime.MinValue means unset; ToXml writes the element only for later
        /// values.
        /// </summary>
        private DateTime currentMeetingTime;
        private string globalObjectId = null;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SuggestionsViewOptions()
        {
        }

        /// <summary>
        /// Creates a new and initializes instance SuggestionsViewOptions class with a specific DetailedSuggestionsWindow property.
        /// </summary>
        /// <param name="detailedSuggestionsWindow">TimeDuration object that specify start and end times.</param>
        public SuggestionsViewOptions(TimeDuration detailedSuggestionsWindow)
        {
            this.detailedSuggestionsWindow = detailedSuggestionsWindow;
        }

        /// <summary>
        /// Creates a new and initializes instance SuggestionsViewOptions class with a specific DetailedSuggestionsWindow and MeetingDuration properties.
        /// </summary>
        /// <param name="detailedSuggestionsWindow">TimeDuration object that specify start and end times.</param>
        /// <param name="meetingDuration">The length of the proposed meeting in minutes.</param>
        public SuggestionsViewOptions(TimeDuration detailedSuggestionsWindow, int meetingDuration)
        {
            this.detailedSuggestionsWindow = detailedSuggestionsWindow;
            this.meetingDuration = meetingDuration;
        }

        /// <summary>
        /// Creates a new and initializes instance SuggestionsViewOptions class with a specific DetailedSuggestionsWindow properties.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        public SuggestionsViewOptions(DateTime startTime, DateTime endTime)
        {
            this.detailedSuggestionsWindow = new TimeDuration(startTime, endTime);
        }

        /// <summary>
        /// Creates a new and initializes instance SuggestionsViewOptions class with a specific DetailedSuggestionsWindow and MeetingDuration properties.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="meetingDuration">The length of the proposed meeting in minutes.</param>
        public SuggestionsViewOptions(DateTime startTime, DateTime endTime, int meetingDuration)
        {
            this.detailedSuggestionsWindow = new TimeDuration(startTime, endTime);
            this.meetingDuration = meetingDuration;
        }

        /// <summary>
        /// Elements are written in a fixed order that the server schema expects, so new elements
        /// must go in their schema position rather than at the end.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:SuggestionsViewOptions>";

            // Only 1 to 49 is sent; 0, -1 and 50 or more are left out without an error.
            if (goodThreshold > 0 && goodThreshold < 50)
            {
                xml += "<t:GoodThreshold>" + goodThreshold.ToString() + "</t:GoodThreshold>";
            }

            // Only 1 to 48 is sent, so 48 is the largest value the server receives.
            if (maximumResultsByDay > 0 && maximumResultsByDay < 49)
            {
                xml += "<t:MaximumResultsByDay>" + maximumResultsByDay.ToString() + "</t:MaximumResultsByDay>";
            }

            // Unlike the other limits, 0 is sent here, so 0 to 48 are accepted and only -1 or less
            // and 49 or more are left out.
            if (maximumNonWorkHourResultsByDay > -1 && maximumNonWorkHourResultsByDay < 49)
            {
                xml += "<t:MaximumNonWorkHourResultsByDay>" + maximumNonWorkHourResultsByDay.ToString() + "</t:MaximumNonWorkHourResultsByDay>";
            }

            // Only 1 to 1440 minutes is sent, at most one full day: 24 * 60 = 1440.
            if (meetingDuration > 0 && meetingDuration < 1441)
            {
                xml += "<t:MeetingDurationInMinutes>" + meetingDuration.ToString() + "</t:MeetingDurationInMinutes>";
            }

            if (minimumSuggestionQuality != SuggestionQuality.None)
            {
                xml += "<t:MinimumSuggestionQuality>" + EnumUtil.ParseSuggestionQuality(minimumSuggestionQuality) + "</t:MinimumSuggestionQuality>";
            }

            if (detailedSuggestionsWindow != null)
            {
                xml += detailedSuggestionsWindow.ToXml("DetailedSuggestionsWindow", false);
            }
            
            // The time is converted to UTC, and a Kind of Unspecified is treated as local time.
            // For example, 09:30 local at UTC+2 is written as 07:30:00.000Z.
            if (currentMeetingTime.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:CurrentMeetingTime>" + currentMeetingTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:CurrentMeetingTime>";
            }

            if (globalObjectId != null)
            {
                // The id is escaped so that characters such as < and & do not break the request
                // XML.
                xml += "<t:GlobalObjectId>" + Util.EncodeEscapeCharacters(globalObjectId) + "</t:GlobalObjectId>";
            }

            xml += "</t:SuggestionsViewOptions>";

            return xml;
        }

        /// <summary>
        /// Gets or sets the detailed suggestions window.
        /// </summary>
        public TimeDuration DetailedSuggestionsWindow
        {
            get
            {
                return detailedSuggestionsWindow;
            }
            set
            {
                detailedSuggestionsWindow= value;
            }
        }

        /// <summary>
        /// Gets or sets the good threshold.
        /// </summary>
        public int GoodThreshold
        {
            get
            {
                return goodThreshold;
            }
            set
            {
                goodThreshold = value;
            } 
        }

        /// <summary>
        /// Gets or sets the maximum results by day.
        /// </summary>
        public int MaximumResultsByDay
        {
            get
            {
                return maximumResultsByDay;
            }
            set
            {
                maximumResultsByDay = value;
            } 
        }

        /// <summary>
        /// Gets or sets the maximum non-work hour results by day.
        /// </summary>
        public int MaximumNonWorkHourResultsByDay
        {
            get
            {
                return maximumNonWorkHourResultsByDay;
            }
            set
            {
                maximumNonWorkHourResultsByDay = value;
            }
        }

        /// <summary>
        /// Gets or sets the meeting duration.
        /// </summary>
        public int MeetingDuration
        {
            get
            {
                return meetingDuration;
            }
            set
            {
                meetingDuration = value;
            } 
        }

        /// <summary>
        /// Gets or sets the minimum suggestion quality.
        /// </summary>
        public SuggestionQuality MinimumSuggestionQuality
        {
            get
            {
                return minimumSuggestionQuality;
            }
            set
            {
                minimumSuggestionQuality = value;
            }
        }

        /// <summary>
        /// Gets or sets the current meeting time in UTC.
        /// </summary>
        public DateTime CurrentMeetingTime
        {
            get
            {
                return currentMeetingTime;
            }
            set
            {
                currentMeetingTime = value;
            }
        }

        /// <summary>
        /// Gets or sets unique id of a calendar appointment, that is being edited.
        /// </summary>
        public string GlobalObjectId
        {
            get
            {
                return globalObjectId;
            }
            set
            {
                globalObjectId = value;
            }
        }
    }
}
