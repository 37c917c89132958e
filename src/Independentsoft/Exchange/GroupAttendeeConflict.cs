/*
 * Reads the four member counts of a group attendee conflict from a GroupAttendeeConflictData
 * element. The public constructor leaves every count at 0, and no setters exist, so only parsed
 * instances carry data.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class GroupAttendeeConflict : AttendeeConflict
	{
		/// <summary>
		/// Each count defaults to 0, so an absent element and an explicit 0 cannot be told apart.
		/// </summary>
		private int numberOfMembers;
		private int numberOfMembersAvailable;
		private int numberOfMembersWithConflict;
		private int numberOfMembersWithNoData;

		public GroupAttendeeConflict()
		{

		}

		/// <summary>
		/// The reader must be at or inside the GroupAttendeeConflictData element. Child elements
		/// other than the four counts are stepped over.
		/// </summary>
		internal GroupAttendeeConflict(XmlTextReader reader): base()
        {
			Parse(reader);
        }
		
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "NumberOfMembers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string val = reader.ReadString();

                    // An empty element leaves the count at 0. Non-numeric text makes Int32.Parse
                    // throw FormatException, and a value outside the int range throws
                    // OverflowException; either aborts the whole parse. For example, "12" sets the
                    // count to 12.
                    if(val != null && val.Length > 0)
                    {
                        numberOfMembers = Int32.Parse(val);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "NumberOfMembersAvailable" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string val = reader.ReadString();

                    if(val != null && val.Length > 0)
                    {
                        numberOfMembersAvailable = Int32.Parse(val);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "NumberOfMembersWithConflict" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string val = reader.ReadString();

                    if(val != null && val.Length > 0)
                    {
                        numberOfMembersWithConflict = Int32.Parse(val);
                    }
				}
				else if(reader.IsStartElement() && reader.LocalName == "NumberOfMembersWithNoData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string val = reader.ReadString();

                    if(val != null && val.Length > 0)
                    {
                        numberOfMembersWithNoData = Int32.Parse(val);
                    }
				}

				// Checked on every node after any field read, so an empty
				// <GroupAttendeeConflictData/> ends the loop at once.
				if(reader.LocalName == "GroupAttendeeConflictData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break; 
				}

				reader.Read();
			}
		}

		public int NumberOfMembers
		{
			get
			{
				return numberOfMembers;
			}
		}

		public int NumberOfMembersAvailable
		{
			get
			{
				return numberOfMembersAvailable;
			}
		}

		public int NumberOfMembersWithConflict
		{
			get
			{
				return numberOfMembersWithConflict;
			}
		}

		public int NumberOfMembersWithNoData
		{
			get
			{
				return numberOfMembersWithNoData;
			}
		}
	}
}
