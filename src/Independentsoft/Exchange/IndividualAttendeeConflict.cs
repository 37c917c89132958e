/*
 * Reads the busy type of an individual attendee conflict from an IndividualAttendeeConflictData
 * element; BusyType is its only value and is read-only.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class IndividualAttendeeConflict : AttendeeConflict
	{
		/// <summary>
		/// Stays None until a non-empty BusyType element is parsed, so a publicly constructed
		/// instance always reports None.
		/// </summary>
		private LegacyFreeBusy busyType = LegacyFreeBusy.None;

		public IndividualAttendeeConflict()
		{

		}

		internal IndividualAttendeeConflict(XmlTextReader reader): base()
        {
			Parse(reader);
        }
		
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "BusyType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string val = reader.ReadString();

                    if(val != null && val.Length > 0)
                    {
                        // EnumUtil maps the element text to a LegacyFreeBusy value.
                        busyType = EnumUtil.ParseLegacyFreeBusy(val);
                    }
				}

				// Stops at the end tag or at an empty data element; other child elements are
				// stepped over.
				if(reader.LocalName == "IndividualAttendeeConflictData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break; 
				}

				reader.Read();
			}
		}

		public LegacyFreeBusy BusyType
		{
			get
			{
				return busyType;
			}
		}
	}
}
