/*
 * Describes one attendee entry: an email address, an attendee type and whether to exclude
 * conflicts. The constructors take the address either as an EmailAddress or as a string wrapped in
 * a new EmailAddress, and the other two fields are optional. ToString builds the MailboxData XML
 * from these fields.
 */
namespace Independentsoft.Exchange
{
	public class MailboxData
    {
		private EmailAddress emailAddress;
		/// <summary>
		/// Holds the enum's default value when no type is passed, and that value is still written
		/// out.
		/// </summary>
		private MeetingAttendeeType attendeeType;
		private bool excludeConflicts;

		public MailboxData()
        {
        }

		public MailboxData(EmailAddress emailAddress)
        {
            this.emailAddress = emailAddress;
        }

		public MailboxData(EmailAddress emailAddress, MeetingAttendeeType attendeeType)
        {
            this.emailAddress = emailAddress;
            this.attendeeType = attendeeType;
        }

		public MailboxData(EmailAddress emailAddress, MeetingAttendeeType attendeeType, bool excludeConflicts)
        {
            this.emailAddress = emailAddress;
            this.attendeeType = attendeeType;
            this.excludeConflicts = excludeConflicts;
        }

		public MailboxData(string emailAddress)
        {
			// The string is wrapped in a new EmailAddress, so a null string still yields a
			// non-null address object.
			this.emailAddress = new EmailAddress(emailAddress);
        }

		public MailboxData(string emailAddress, MeetingAttendeeType attendeeType)
        {
			this.emailAddress = new EmailAddress(emailAddress);
            this.attendeeType = attendeeType;
        }

		public MailboxData(string emailAddress, MeetingAttendeeType attendeeType, bool excludeConflicts)
        {
			this.emailAddress = new EmailAddress(emailAddress);
            this.attendeeType = attendeeType;
            this.excludeConflicts = excludeConflicts;
        }

        /// <summary>
        /// Email is written only when an address is set, and AttendeeType is written every time,
        /// even for the default value. ExcludeConflicts appears only when true, because false adds
        /// nothing.
        /// </summary>
        public override string ToString() 
		{
			string xml =  "<t:MailboxData>";
			
			if (emailAddress != null)
			{
                xml += emailAddress.ToXml("Email");
			}

            xml = xml + "<t:AttendeeType>" + EnumUtil.ParseMeetingAttendeeType(attendeeType) + "</t:AttendeeType>";

            if (excludeConflicts)
            {
                xml += "<t:ExcludeConflicts>true</t:ExcludeConflicts>";
            }

            xml += "</t:MailboxData>";

            return xml;
		}

		public EmailAddress EmailAddress
		{
			get{return emailAddress;}
			set{emailAddress = value;}
		}

		public MeetingAttendeeType AttendeeType
		{
			get{return attendeeType;}
			set{attendeeType = value;}
		}

		public bool ExcludeConflicts
		{
			get{return excludeConflicts;}
			set{excludeConflicts = value;}
		}
	}
}
