/*
 * Models an Exchange Web Services meeting time zone as a base offset, an optional name, and an
 * optional pair of standard and daylight transitions. An instance can come from offsets and
 * transitions the caller supplies, from a fixed preset table keyed by StandardTimeZone (Convert),
 * or from an XML reader placed on a MeetingTimeZone element (Parse). ToString turns any of these
 * back into a t:MeetingTimeZone fragment. The four fields are the only state. Parse, Convert and
 * the constructors only assign them, and any field left null is simply left out of the XML.
 * Presets store signs so that adding the offsets to local time gives UTC.
 */
namespace Independentsoft.Exchange
{
	/// <summary>
	/// No member checks that the standard and daylight transitions are both set or both null. A
	/// caller can set just one, and ToString writes whatever is present.
	/// </summary>
	public class TimeZone
	{
		/// <summary>
		/// Written as the TimeZoneName attribute. Presets that share a branch in Convert also share
		/// a name, so Paris and Prague are both written as Berlin. Unmatched presets get GMT.
		/// </summary>
		private string name;
		/// <summary>
		/// Null unless a constructor, Parse, Convert or the Offset setter fills it. While it is
		/// null, ToString writes no BaseOffset element.
		/// </summary>
		private Duration offset;
		/// <summary>
		/// Stays null for offset-only presets and for the constructors that take no TimeChange. In
		/// every preset that sets it, its Offset is zero.
		/// </summary>
		private TimeChange standardTime;
		/// <summary>
		/// In every preset that sets it, its Offset is a negative hour that is added on top of the
		/// base offset.
		/// </summary>
		private TimeChange daylightTime;

		/// <summary>
		/// All four fields stay null, so ToString gives an empty MeetingTimeZone element until the
		/// properties are set.
		/// </summary>
		public TimeZone()
		{
		}

		/// <summary>
		/// The fields start null and Convert only assigns them, so a preset branch that sets just
		/// name and offset leaves both transitions null.
		/// </summary>
		public TimeZone(StandardTimeZone standardTimeZone)
		{
			Convert(standardTimeZone);
		}

		/// <summary>
		/// Passes zero minutes, so the sign comes from the hours alone. For example, 0 gives a
		/// positive zero offset and -3 gives a negative 3:00.
		/// </summary>
		public TimeZone(int offsetHours)
			: this(offsetHours, 0)
		{
		}

		/// <summary>
		/// The sign comes from the hours, or from the minutes when the hours are zero. (-5, 30) and
		/// (-5, -30) both give a negative 5:30, and (0, -30) a negative 0:30. The offset is stored
		/// with the sign as given and is not flipped the way the presets flip theirs.
		/// </summary>
		public TimeZone(int offsetHours, int offsetMinutes)
		{
			// The Duration is created empty and filled through setters. The sign lives only in
			// IsNegative, so Hours and Minutes below are given magnitudes.
			offset = new Duration();

			// When the hours are nonzero, only their sign counts. So (5, -30) gives a positive
			// 5:30, and the minus on the minutes is dropped by the Abs call below.
			if (offsetHours < 0 || (offsetHours == 0 && offsetMinutes < 0))
                {
				offset.IsNegative = true;
			}

			// Math.Abs throws OverflowException for int.MinValue, so that input fails here rather
			// than producing an offset. This code does no carrying between minutes and hours: (1,
			// 90) passes 90 to Minutes as it is.
			offsetHours = System.Math.Abs(offsetHours);
			offsetMinutes = System.Math.Abs(offsetMinutes);

			offset.Hours = offsetHours;
			offset.Minutes = offsetMinutes;
		}

		/// <summary>
		/// The given Duration is kept with its sign as supplied; nothing is flipped. Name and both
		/// transitions stay null.
		/// </summary>
		public TimeZone(Duration offset)
		{
			this.offset = offset;
		}

		/// <summary>
		/// Like the one-argument form, but it also sets the name, so ToString writes the
		/// TimeZoneName attribute.
		/// </summary>
		public TimeZone(Duration offset, string name)
		{
			this.offset = offset;
			this.name = name;
		}

		/// <summary>
		/// The transitions are stored as given. Their own offsets are not checked against the base
		/// offset or against each other.
		/// </summary>
		public TimeZone(Duration offset, TimeChange standardTime, TimeChange daylightTime)
		{
			this.offset = offset;
			this.standardTime = standardTime;
			this.daylightTime = daylightTime;
		}

		public TimeZone(Duration offset, string name, TimeChange standardTime, TimeChange daylightTime)
		{
			this.offset = offset;
			this.name = name;
			this.standardTime = standardTime;
			this.daylightTime = daylightTime;
		}

		/// <summary>
		/// The reader must sit on the MeetingTimeZone start element. Parse reads the TimeZoneName
		/// attribute from the current node before moving, and it stops at that element's end.
		/// </summary>
		internal TimeZone(System.Xml.XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(System.Xml.XmlTextReader reader)
		{
			// GetAttribute returns null when the attribute is absent. Name then stays null and
			// ToString leaves the attribute out.
			name = reader.GetAttribute("TimeZoneName");

			// Walks the reader one node per pass. Each recognised child in the Exchange types
			// namespace fills one field. Any other node, including elements with these local names
			// in another namespace, is skipped by the Read at the bottom.
			while (true)
			{
				if (reader.IsStartElement() && reader.LocalName == "BaseOffset" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// ReadString gathers the element's text content. An empty BaseOffset leaves
					// offset untouched, which is null for a newly parsed zone.
					string offsetString = reader.ReadString();

					if (offsetString != null && offsetString.Length > 0)
                        {
						offset = Duration.Parse(offsetString);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "Standard" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The same reader is passed on, so the loop resumes from wherever TimeChange
					// leaves it. A later Standard element would replace this one.
					standardTime = new TimeChange(reader, "Standard");
				}
				else if (reader.IsStartElement() && reader.LocalName == "Daylight" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Same handling as Standard. The element name passed in matches the one
					// ToString later asks TimeChange to write.
					daylightTime = new TimeChange(reader, "Daylight");
				}

				// Stops at the MeetingTimeZone end tag. It also stops on the very first pass when
				// the element is self-closing, because the reader is still on that start element
				// and IsEmptyElement is true. Without that case, reading would run on into the
				// parent's content.
				if (reader.LocalName == "MeetingTimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                    {
					break;
				}

				// Advances exactly one node, so the next pass checks the node that follows.
				reader.Read();
			}
		}

		/// <summary>
		/// Maps a preset to a fixed name and offset, and for some presets to a yearly
		/// daylight/standard pair. Several enum values share a branch and so get identical fields,
		/// including the name. Any value not named falls to the final else.
		/// </summary>
		private void Convert(StandardTimeZone standardTimeZone)
		{
			// Each list holds just one weekday. Which occurrence in the month is meant comes from
			// the DayOfWeekIndex argument: lastSunday with DayOfWeekIndex.First means the first
			// Sunday, and with Second the second Sunday. New lists are made on every call, and one
			// instance is handed to both patterns of a preset.
			System.Collections.Generic.IList<DayOfWeek> lastSunday = new System.Collections.Generic.List<DayOfWeek>();
			lastSunday.Add(DayOfWeek.Sunday);

			System.Collections.Generic.IList<DayOfWeek> lastFriday = new System.Collections.Generic.List<DayOfWeek>();
			lastFriday.Add(DayOfWeek.Friday);

			System.Collections.Generic.IList<DayOfWeek> lastSaturday = new System.Collections.Generic.List<DayOfWeek>();
			lastSaturday.Add(DayOfWeek.Saturday);
 

			// Worked case for the transition presets. The base is a negative hour, and daylight
			// adds another negative hour, while the standard offset is zero. So 12:00 local
			// becomes 11:00 UTC in standard time and 10:00 UTC in daylight time.
			if (standardTimeZone == StandardTimeZone.Berlin || standardTimeZone == StandardTimeZone.Paris || standardTimeZone == StandardTimeZone.Prague)
			{
				name = "Berlin";
				offset = new Duration(0, 0, 0, 1);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); ;

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.WestCentralAfrica)
			{
				// Offset-only branch. Neither transition is assigned, so the XML carries
				// BaseOffset alone.
				name = "WestCentralAfrica";
				offset = new Duration(0, 0, 0, 1);
				offset.IsNegative = true;

			}
			else if (standardTimeZone == StandardTimeZone.EasternEurope || standardTimeZone == StandardTimeZone.Athens || standardTimeZone == StandardTimeZone.Helsinki)
			{
				name = "EasternEurope";
				offset = new Duration(0, 0, 0, 2);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(3);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(4);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Israel)
            {
				name = "Israel";
				offset = new Duration(0, 0, 0, 2);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastFriday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.Cairo)
			{
				name = "Cairo";
				offset = new Duration(0, 0, 0, 2);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.April, lastFriday, DayOfWeekIndex.Last);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.August, lastFriday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.Harare)
			{
				name = "Harare";
				offset = new Duration(0, 0, 0, 2);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.EastAfrica)
			{
				name = "EastAfrica";
				offset = new Duration(0, 0, 0, 3);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Moscow)
			{
				name = "Moscow";
				offset = new Duration(0, 0, 0, 3);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Baghdad || standardTimeZone == StandardTimeZone.Arab)
			{
				// Arab shares this branch, so it is written with the name Baghdad and a negative
				// three-hour base.
				name = "Baghdad";
				offset = new Duration(0, 0, 0, 3);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Tehran)
			{
				// The five-argument Duration adds a minutes part, giving a base of negative 3:30.
				// Both transitions fall on the third Sunday of their month.
				name = "Tehran";
				offset = new Duration(0, 0, 0, 3, 30);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Third);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.September, lastSunday, DayOfWeekIndex.Third); 
			}
			else if (standardTimeZone == StandardTimeZone.Caucasus)
			{
				name = "Caucasus";
				offset = new Duration(0, 0, 0, 4);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.AbuDhabi)
			{
				name = "AbuDhabi";
				offset = new Duration(0, 0, 0, 4);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Kabul)
			{
				name = "Kabul";
				offset = new Duration(0, 0, 0, 4, 30);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Ekaterinburg)
			{
				name = "Ekaterinburg";
				offset = new Duration(0, 0, 0, 5);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Islamabad)
			{
				// Daylight here runs from the first Sunday of June to the last Sunday of August.
				name = "Islamabad";
				offset = new Duration(0, 0, 0, 5);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(0);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.June, lastSunday, DayOfWeekIndex.First); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.August, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Bombay || standardTimeZone == StandardTimeZone.SriLanka)
			{
				name = "Bombay";
				offset = new Duration(0, 0, 0, 5, 30);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Nepal)
			{
				name = "Nepal";
				offset = new Duration(0, 0, 0, 5, 45);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Almaty || standardTimeZone == StandardTimeZone.Dhaka)
			{
				name = "Almaty";
				offset = new Duration(0, 0, 0, 6);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Rangoon)
			{
				name = "Rangoon";
				offset = new Duration(0, 0, 0, 6, 30);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Bangkok)
			{
				name = "Bangkok";
				offset = new Duration(0, 0, 0, 7);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Krasnoyarsk)
			{
				name = "Krasnoyarsk";
				offset = new Duration(0, 0, 0, 7);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.Irkutsk || standardTimeZone == StandardTimeZone.Perth)
			{
				name = "Irkutsk";
				offset = new Duration(0, 0, 0, 8);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.HongKong  || standardTimeZone == StandardTimeZone.Beijing || standardTimeZone == StandardTimeZone.Taipei)
			{
				name = "HongKong";
				offset = new Duration(0, 0, 0, 8);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Tokyo || standardTimeZone == StandardTimeZone.Seoul)
			{
				name = "Tokyo";
				offset = new Duration(0, 0, 0, 9);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Yakutsk)
			{
				name = "Yakutsk";
				offset = new Duration(0, 0, 0, 9);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Adelaide)
			{
				// In this southern-hemisphere preset, daylight time runs from October back to
				// April. This is why the daylight pattern sits in October here, while the standard
				// pattern sits in April.
				name = "Adelaide";
				offset = new Duration(0, 0, 0, 9, 30);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.First);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.April, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.Darwin)
			{
				name = "Darwin";
				offset = new Duration(0, 0, 0, 9, 30);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Brisbane || standardTimeZone == StandardTimeZone.Guam)
			{
				name = "Brisbane";
				offset = new Duration(0, 0, 0, 10);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Hobart || standardTimeZone == StandardTimeZone.Sydney)
			{
				name = "Sydney";
				offset = new Duration(0, 0, 0, 10);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.April, lastSunday, DayOfWeekIndex.First);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.Vladivostok)
			{
				name = "Vladivostok";
				offset = new Duration(0, 0, 0, 10);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.Magadan)
			{
				name = "Magadan";
				offset = new Duration(0, 0, 0, 11);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Wellington)
			{
				name = "Wellington";
				offset = new Duration(0, 0, 0, 12);
				offset.IsNegative = true;

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.April, lastSunday, DayOfWeekIndex.First);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(3);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.September, lastSunday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.Fiji)
			{
				name = "Fiji";
				offset = new Duration(0, 0, 0, 12);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Tonga)
			{
				name = "Tonga";
				offset = new Duration(0, 0, 0, 13);
				offset.IsNegative = true;
			}
			else if (standardTimeZone == StandardTimeZone.Azores)
			{
				name = "Azores";
				offset = new Duration(0, 0, 0, 1);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(1);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.MidAtlantic)
			{
				name = "MidAtlantic";
				offset = new Duration(0, 0, 0, 2);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(1);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.BuenosAires)
			{
				name = "BuenosAires";
				offset = new Duration(0, 0, 0, 2);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Third); 

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(0);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.First); 

			}
			else if (standardTimeZone == StandardTimeZone.Brasilia)
			{
				name = "Brasilia";
				offset = new Duration(0, 0, 0, 3);
			}
			else if (standardTimeZone == StandardTimeZone.Greenland)
			{
				name = "Greenland";
				offset = new Duration(0, 0, 0, 3);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(22);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSaturday, DayOfWeekIndex.Last);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(23);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSaturday, DayOfWeekIndex.Last);
			}
			else if (standardTimeZone == StandardTimeZone.Newfoundland)
			{
				name = "Newfoundland";
				offset = new Duration(0, 0, 0, 3, 30);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(0, 1);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0, 1);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.Santiago)
			{
				name = "Santiago";
				offset = new Duration(0, 0, 0, 4);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(0);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Last); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(0);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Second); 

			}
			else if (standardTimeZone == StandardTimeZone.AtlanticCanada)
			{
				name = "AtlanticCanada";
				offset = new Duration(0, 0, 0, 4);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.CapeVerde)
			{
				name = "CapeVerde";
				offset = new Duration(0, 0, 0, 1);
			}
			else if (standardTimeZone == StandardTimeZone.Caracas)
			{
				name = "Caracas";
				offset = new Duration(0, 0, 0, 4, 30);
			}
			else if (standardTimeZone == StandardTimeZone.Bogota || standardTimeZone == StandardTimeZone.CentralAmerica)
			{
				name = "Bogota";
				offset = new Duration(0, 0, 0, 5);
			}
			else if (standardTimeZone == StandardTimeZone.Eastern || standardTimeZone == StandardTimeZone.Indiana)
			{
				name = "Eastern";
				offset = new Duration(0, 0, 0, 5);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.MexicoCity)
			{
				name = "MexicoCity";
				offset = new Duration(0, 0, 0, 6);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.April, lastSunday, DayOfWeekIndex.First); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.October, lastSunday, DayOfWeekIndex.Last); 
			}
			else if (standardTimeZone == StandardTimeZone.Central)
			{
				name = "Central";
				offset = new Duration(0, 0, 0, 6);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second);

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First);
			}
			else if (standardTimeZone == StandardTimeZone.Saskatchewan)
			{
				name = "Saskatchewan";
				offset = new Duration(0, 0, 0, 6);
			}
			else if (standardTimeZone == StandardTimeZone.Arizona)
			{
				name = "Arizona";
				offset = new Duration(0, 0, 0, 7);
			}
			else if (standardTimeZone == StandardTimeZone.Mountain)
			{
				name = "Mountain";
				offset = new Duration(0, 0, 0, 7);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First); 
			}
			else if (standardTimeZone == StandardTimeZone.Pacific)
			{
				name = "Pacific";
				offset = new Duration(0, 0, 0, 8);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First); 
			}
			else if (standardTimeZone == StandardTimeZone.Alaska)
			{
				name = "Alaska";
				offset = new Duration(0, 0, 0, 9);

				daylightTime = new TimeChange();
				daylightTime.Offset = new Duration(0, 0, 0, 1);
				daylightTime.Offset.IsNegative = true;
				daylightTime.Time = new Time(2);
				daylightTime.Pattern = new RelativeYearlyRecurrencePattern(Month.March, lastSunday, DayOfWeekIndex.Second); 

				standardTime = new TimeChange();
				standardTime.Offset = new Duration(0, 0, 0, 0);
				standardTime.Time = new Time(2);
				standardTime.Pattern = new RelativeYearlyRecurrencePattern(Month.November, lastSunday, DayOfWeekIndex.First); 
			}
			else if (standardTimeZone == StandardTimeZone.Hawaii)
			{
				name = "Hawaii";
				offset = new Duration(0, 0, 0, 10);
			}
			else if (standardTimeZone == StandardTimeZone.Eniwetok)
			{
				name = "Eniwetok";
				offset = new Duration(0, 0, 0, 12);
			}
			else
			{
				name = "GMT";
				offset = new Duration(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Builds the fragment by string concatenation in a fixed order: opening tag, BaseOffset,
		/// Standard, Daylight, closing tag. It uses the t prefix without declaring a namespace, so
		/// it is only well-formed inside a document that binds t. A default-constructed zone gives
		/// an empty element with no attribute.
		/// </summary>
		public override string ToString()
		{
			string meetingTimeZone = "";

			if (name != null)
			{
				// Only the name passes through Util.EncodeEscapeCharacters. The leading space
				// separates the attribute from the element name.
				meetingTimeZone = meetingTimeZone + " TimeZoneName=\"" + Util.EncodeEscapeCharacters(name) + "\"";
			}

			string xml = "<t:MeetingTimeZone" + meetingTimeZone + ">";

			if (offset != null)
			{
				// The offset text comes from Duration.ToString and is inserted without escaping.
				xml = xml + "<t:BaseOffset>" + offset.ToString() + "</t:BaseOffset>";
			}

			if (standardTime != null)
			{
				// Each TimeChange writes its own element, named by the string passed in, which
				// matches the names Parse looks for.
				xml += standardTime.ToXml("Standard");
			}

			if (daylightTime != null)
			{
				xml += daylightTime.ToXml("Daylight");
			}

			// The closing tag is appended even when no child was written, so the element is never
			// self-closing.
			xml += "</t:MeetingTimeZone>";

			return xml;
		}

		/// <summary>
		/// Gets or sets a meaningful name for the time zone. 
		/// </summary>
		public string Name
		{
			get { return name; }
			// A null name removes the TimeZoneName attribute from ToString. Any other value is
			// escaped there.
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the time zone offset. 
		/// </summary>
		public Duration Offset
		{
			get { return offset; }
			// Setting null removes the BaseOffset element. The sign of the value is kept as given.
			set { offset = value; }
		}

		/// <summary>
		/// Gets or sets the StandardTime time for the time zone. 
		/// </summary>
		public TimeChange StandardTime
		{
			get { return standardTime; }
			// Setting null removes the Standard element from ToString.
			set { standardTime = value; }
		}

		/// <summary>
		/// Gets or sets the DaylightTime time for the time zone. 
		/// </summary>
		public TimeChange DaylightTime
		{
			get { return daylightTime; }
			// Setting null removes the Daylight element from ToString.
			set { daylightTime = value; }
		}
	}
}
