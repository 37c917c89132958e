/*
 * Holds a start and end DateTime and converts them to and from an XML element whose name the
 * caller supplies. Parse reads the StartTime and EndTime children until that element's end tag.
 * ToXml writes them back either as local clock time without a zone or converted to UTC with a Z
 * suffix. DateTime.MinValue acts as the unset marker, and unset times are left out of the output.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a start time and end time.
	/// </summary>
	public class TimeDuration
	{
		/// <summary>
		/// MinValue marks a time as unset; ToXml writes a time only when it is later than this
		/// value.
		/// </summary>
		private DateTime startTime = DateTime.MinValue;
		private DateTime endTime = DateTime.MinValue;

		/// <summary>
		/// Initializes a new instance of the TimeDuration class.
		/// </summary>
		public TimeDuration()
		{
		}

		/// <summary>
		/// Initializes a new instance of the TimeDuration class with the specified start and end times.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		public TimeDuration(DateTime startTime, DateTime endTime)
		{
			this.startTime = startTime;
			this.endTime = endTime;
		}

        internal TimeDuration(XmlTextReader reader, string localName)
        {
            Parse(reader, localName);
        }

        /// <summary>
        /// Parsing stops on the end tag named localName, or at once if that element is
        /// self-closing. Element text is handed to Util.ParseDateTime exactly as read.
        /// </summary>
        private void Parse(XmlTextReader reader, string localName)
        {
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "StartTime" && reader.NamespaceURI == Namespace.Types)
                {
                    string time = reader.ReadString();
                    startTime = Util.ParseDateTime(time);
                }
                else if (reader.IsStartElement() && reader.LocalName == "EndTime" && reader.NamespaceURI == Namespace.Types)
                {
                    string time = reader.ReadString();
                    endTime = Util.ParseDateTime(time);
                }

                if (reader.LocalName == localName && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                reader.Read();
            }
        }

        internal string ToXml(string localName, bool utc)
        {
            string xml = "<t:" + localName +">";

            // A time equal to MinValue fails this comparison, so an element holding only an end
            // time writes just <t:EndTime>.
            if (startTime.CompareTo(DateTime.MinValue) > 0)
            {
                if (utc)
                {
                    // With utc set, the value is converted before formatting, and an Unspecified
                    // or Local kind is treated as local time. For example, 10:00 local at UTC+2 is
                    // written as 08:00:00Z.
                    xml += "<t:StartTime>" + startTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + "</t:StartTime>";
                }
                else
                {
                    // Without utc, the clock time is written unchanged, with neither an offset nor
                    // a Z.
                    xml += "<t:StartTime>" + startTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "</t:StartTime>";
                }
            }

            if (endTime.CompareTo(DateTime.MinValue) > 0)
            {
                if (utc)
                {
                    xml += "<t:EndTime>" + endTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) + "</t:EndTime>";
                }
                else
                {
                    xml += "<t:EndTime>" + endTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "</t:EndTime>";
                }
            }

            xml += "</t:" + localName + ">";

            return xml;
        }


        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public DateTime StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				startTime = value;
			}
		}

		/// <summary>
		/// Gets or sets the end time.
		/// </summary>
		public DateTime EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
			}
		}
	}
}
