/*
 * Converts between the text form of enumerated values and the library's enum types, with one
 * overload pair per type. The string overload finds the member through an if/else chain of exact,
 * case-sensitive comparisons, and the enum overload writes the matching text back out. The methods
 * share no state and need no call order, so each call is a standalone lookup. Unmatched input
 * never throws: each parser returns a fixed fallback member and each writer returns a fixed
 * fallback text, and for some types the two fallbacks do not lead back to the same value. The
 * domain and user setting name types come from the imported Autodiscover namespace.
 */
using Independentsoft.Exchange.Autodiscover;
using System;
using System.Linq;

namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Reads a note colour code from "0" to "4" as Blue, Green, Pink, Yellow and White, in that
        /// order. Matching is whole-string equality, so "01", " 1" or "1.0" are not recognised and
        /// fall through to the fallback.
        /// </summary>
        internal static NoteColor ParseNoteColor(string color)
        {
            // String == compares values ordinally rather than references, and a null color just
            // makes every comparison false, so null reaches the None fallback instead of throwing.
            if (color == "0")
            {
                return NoteColor.Blue;
            }
            else if (color == "1")
            {
                return NoteColor.Green;
            }
            else if (color == "2")
            {
                return NoteColor.Pink;
            }
            else if (color == "3")
            {
                return NoteColor.Yellow;
            }
            else if (color == "4")
            {
                return NoteColor.White;
            }

            // None is returned for every unrecognised code, including null, the empty string and
            // anything above "4".
            return NoteColor.None;
        }

        /// <summary>
        /// Writes Blue through White as "0" through "4", the same table the parser above reads.
        /// </summary>
        internal static string ParseNoteColor(NoteColor color)
        {
            if (color == NoteColor.Blue)
            {
                return "0";
            }
            else if (color == NoteColor.Green)
            {
                return "1";
            }
            else if (color == NoteColor.Pink)
            {
                return "2";
            }
            else if (color == NoteColor.Yellow)
            {
                return "3";
            }
            else if (color == NoteColor.White)
            {
                return "4";
            }

            // None and any unlisted member are written as "0", the same text as Blue. Writing None
            // and parsing the result therefore gives Blue, not None.
            return "0";
        }


        /// <summary>
        /// Writes a category colour as a decimal code. The ten base colours Red to Maroon take "0"
        /// to "9", Steel, DarkSteel, Gray, DarkGray and Black take "10" to "14", and the dark
        /// variants of the first ten take "15" to "24" in the same sequence. A dark shade's code is
        /// therefore its base code plus 15: Teal is "5" and DarkTeal is "20", Maroon is "9" and
        /// DarkMaroon is "24".
        /// </summary>
        internal static string ParseCategoryColor(CategoryColor color)
        {
            if (color == CategoryColor.Red)
            {
                return "0";
            }
            else if (color == CategoryColor.Orange)
            {
                return "1";
            }
            else if (color == CategoryColor.Peach)
            {
                return "2";
            }
            else if (color == CategoryColor.Yellow)
            {
                return "3";
            }
            else if (color == CategoryColor.Green)
            {
                return "4";
            }
            else if (color == CategoryColor.Teal)
            {
                return "5";
            }
            else if (color == CategoryColor.Olive)
            {
                return "6";
            }
            else if (color == CategoryColor.Blue)
            {
                return "7";
            }
            else if (color == CategoryColor.Purple)
            {
                return "8";
            }
            else if (color == CategoryColor.Maroon)
            {
                return "9";
            }
            else if (color == CategoryColor.Steel)
            {
                return "10";
            }
            else if (color == CategoryColor.DarkSteel)
            {
                return "11";
            }
            else if (color == CategoryColor.Gray)
            {
                return "12";
            }
            else if (color == CategoryColor.DarkGray)
            {
                return "13";
            }
            else if (color == CategoryColor.Black)
            {
                return "14";
            }
            else if (color == CategoryColor.DarkRed)
            {
                return "15";
            }
            else if (color == CategoryColor.DarkOrange)
            {
                return "16";
            }
            else if (color == CategoryColor.DarkPeach)
            {
                return "17";
            }
            else if (color == CategoryColor.DarkYellow)
            {
                return "18";
            }
            else if (color == CategoryColor.DarkGreen)
            {
                return "19";
            }
            else if (color == CategoryColor.DarkTeal)
            {
                return "20";
            }
            else if (color == CategoryColor.DarkOlive)
            {
                return "21";
            }
            else if (color == CategoryColor.DarkBlue)
            {
                return "22";
            }
            else if (color == CategoryColor.DarkPurple)
            {
                return "23";
            }
            else if (color == CategoryColor.DarkMaroon)
            {
                return "24";
            }

            // Members without a code, None included, are written as "-1". The string overload
            // below has no branch for "-1" and so maps it to None, which means None survives a
            // write and a re-read.
            return "-1";
        }

        /// <summary>
        /// Reads a category colour code from "0" to "24" using the same table as the writer above.
        /// The code is compared as text and never parsed as a number, so "07", "+7" or " 7" do not
        /// give Blue.
        /// </summary>
        internal static CategoryColor ParseCategoryColor(string color)
        {
            if (color == "0")
            {
                return CategoryColor.Red;
            }
            else if (color == "1")
            {
                return CategoryColor.Orange;
            }
            else if (color == "2")
            {
                return CategoryColor.Peach;
            }
            else if (color == "3")
            {
                return CategoryColor.Yellow;
            }
            else if (color == "4")
            {
                return CategoryColor.Green;
            }
            else if (color == "5")
            {
                return CategoryColor.Teal;
            }
            else if (color == "6")
            {
                return CategoryColor.Olive;
            }
            else if (color == "7")
            {
                return CategoryColor.Blue;
            }
            else if (color == "8")
            {
                return CategoryColor.Purple;
            }
            else if (color == "9")
            {
                return CategoryColor.Maroon;
            }
            else if (color == "10")
            {
                return CategoryColor.Steel;
            }
            else if (color == "11")
            {
                return CategoryColor.DarkSteel;
            }
            else if (color == "12")
            {
                return CategoryColor.Gray;
            }
            else if (color == "13")
            {
                return CategoryColor.DarkGray;
            }
            else if (color == "14")
            {
                return CategoryColor.Black;
            }
            else if (color == "15")
            {
                return CategoryColor.DarkRed;
            }
            else if (color == "16")
            {
                return CategoryColor.DarkOrange;
            }
            else if (color == "17")
            {
                return CategoryColor.DarkPeach;
            }
            else if (color == "18")
            {
                return CategoryColor.DarkYellow;
            }
            else if (color == "19")
            {
                return CategoryColor.DarkGreen;
            }
            else if (color == "20")
            {
                return CategoryColor.DarkTeal;
            }
            else if (color == "21")
            {
                return CategoryColor.DarkOlive;
            }
            else if (color == "22")
            {
                return CategoryColor.DarkBlue;
            }
            else if (color == "23")
            {
                return CategoryColor.DarkPurple;
            }
            else if (color == "24")
            {
                return CategoryColor.DarkMaroon;
            }

            // Anything outside "0" to "24", such as "-1", "25", null or an empty string, gives
            // None.
            return CategoryColor.None;
        }

        /// <summary>
        /// Reads the importance words "Normal", "High" and "Low". The comparison is case-sensitive,
        /// so "high" or "HIGH" falls through to the fallback.
        /// </summary>
        internal static Importance ParseImportance(string importance)
        {
            if (importance == "Normal")
            {
                return Importance.Normal;
            }
            else if (importance == "High")
            {
                return Importance.High;
            }
            else if (importance == "Low")
            {
                return Importance.Low;
            }

            // Unknown text, null included, becomes Importance.None.
            return Importance.None;
        }

        /// <summary>
        /// Writes the three importance levels as their words. The fallback "None" matches no branch
        /// in the string overload, so it is read back as Importance.None and None survives a write
        /// and a re-read.
        /// </summary>
        internal static string ParseImportance(Importance importance)
        {
            if (importance == Importance.Normal)
            {
                return "Normal";
            }
            else if (importance == Importance.High)
            {
                return "High";
            }
            else if (importance == Importance.Low)
            {
                return "Low";
            }

            return "None";
        }

        /// <summary>
        /// Reads a position from "1" to "4" as First to Fourth. No branch tests for Last: every
        /// other string, including "5", "0", null and empty, lands on Last.
        /// </summary>
        internal static DayOrder ParseDayOrder(string order)
        {
            if (order == "1")
            {
                return DayOrder.First;
            }
            else if (order == "2")
            {
                return DayOrder.Second;
            }
            else if (order == "3")
            {
                return DayOrder.Third;
            }
            else if (order == "4")
            {
                return DayOrder.Fourth;
            }

            // Last also serves as the fallback, so the return value alone cannot tell a malformed
            // order from a genuine Last.
            return DayOrder.Last;
        }

        /// <summary>
        /// Writes First to Fourth as "1" to "4". The fallback "5" covers Last and any other member,
        /// and the parser above reads "5" back as Last.
        /// </summary>
        internal static string ParseDayOrder(DayOrder order)
        {
            if (order == DayOrder.First)
            {
                return "1";
            }
            else if (order == DayOrder.Second)
            {
                return "2";
            }
            else if (order == DayOrder.Third)
            {
                return "3";
            }
            else if (order == DayOrder.Fourth)
            {
                return "4";
            }

            return "5";
        }

        /// <summary>
        /// Recognises only the exact words "Calendar" and "Contacts".
        /// </summary>
        internal static SharingDataType ParseSharingDataType(string type)
        {
            if (type == "Calendar")
            {
                return SharingDataType.Calendar;
            }
            else if (type == "Contacts")
            {
                return SharingDataType.Contacts;
            }

            // Any other text, including null or a different casing such as "calendar", gives
            // SharingDataType.None.
            return SharingDataType.None;
        }

        /// <summary>
        /// Writes Calendar and Contacts as their names. Any other member gives "None", which the
        /// parser reads back as None because it matches neither branch.
        /// </summary>
        internal static string ParseSharingDataType(SharingDataType type)
        {
            if (type == SharingDataType.Calendar)
            {
                return "Calendar";
            }
            else if (type == SharingDataType.Contacts)
            {
                return "Contacts";
            }

            return "None";
        }

        /// <summary>
        /// Reads the four sensitivity words with exact, case-sensitive matching.
        /// </summary>
        internal static Sensitivity ParseSensitivity(string sensitivity)
        {
            if (sensitivity == "Normal")
            {
                return Sensitivity.Normal;
            }
            else if (sensitivity == "Personal")
            {
                return Sensitivity.Personal;
            }
            else if (sensitivity == "Private")
            {
                return Sensitivity.Private;
            }
            else if (sensitivity == "Confidential")
            {
                return Sensitivity.Confidential;
            }

            // Unmatched text, null included, gives Sensitivity.None.
            return Sensitivity.None;
        }

        /// <summary>
        /// Writes each of the four sensitivity levels as its word. Any other member becomes "None",
        /// which parses back to Sensitivity.None.
        /// </summary>
        internal static string ParseSensitivity(Sensitivity sensitivity)
        {
            if (sensitivity == Sensitivity.Normal)
            {
                return "Normal";
            }
            else if (sensitivity == Sensitivity.Personal)
            {
                return "Personal";
            }
            else if (sensitivity == Sensitivity.Private)
            {
                return "Private";
            }
            else if (sensitivity == Sensitivity.Confidential)
            {
                return "Confidential";
            }

            return "None";
        }

        /// <summary>
        /// Reads the position words "First" to "Fourth" and "Last". Unlike the digit-based DayOrder
        /// parser, this one has its own None fallback, so an unknown word is not folded into Last.
        /// </summary>
        internal static DayOfWeekIndex ParseDayOfWeekIndex(string index)
        {
            if (index == "First")
            {
                return DayOfWeekIndex.First;
            }
            else if (index == "Second")
            {
                return DayOfWeekIndex.Second;
            }
            else if(index == "Third")
            {
                return DayOfWeekIndex.Third;
            }
            else if(index == "Fourth")
            {
                return DayOfWeekIndex.Fourth;
            }
            else if (index == "Last")
            {
                return DayOfWeekIndex.Last;
            }

            // Anything else, including digits such as "1" that ParseDayOrder would accept, gives
            // None.
            return DayOfWeekIndex.None;
        }

        /// <summary>
        /// Writes each position as the same word the parser above accepts, so First to Last survive
        /// a write and a re-read.
        /// </summary>
        internal static string ParseDayOfWeekIndex(DayOfWeekIndex index)
        {
            if (index == DayOfWeekIndex.First)
            {
                return "First";
            }
            else if (index == DayOfWeekIndex.Second)
            {
                return "Second";
            }
            else if (index == DayOfWeekIndex.Third)
            {
                return "Third";
            }
            else if (index == DayOfWeekIndex.Fourth)
            {
                return "Fourth";
            }
            else if (index == DayOfWeekIndex.Last)
            {
                return "Last";
            }

            // None and any unlisted member become "None", which reads back as DayOfWeekIndex.None.
            return "None";
        }

        /// <summary>
        /// Reads full English month names by exact match. Abbreviations such as "Jan", lower-case
        /// names and month numbers all give Month.None; month numbers go through ParseMonthAsInt
        /// instead.
        /// </summary>
        internal static Month ParseMonth(string month)
        {
            if (month == "January")
            {
                return Month.January;
            }
            else if (month == "February")
            {
                return Month.February;
            }
            else if (month == "March")
            {
                return Month.March;
            }
            else if (month == "April")
            {
                return Month.April;
            }
            else if (month == "May")
            {
                return Month.May;
            }
            else if (month == "June")
            {
                return Month.June;
            }
            else if (month == "July")
            {
                return Month.July;
            }
            else if (month == "August")
            {
                return Month.August;
            }
            else if (month == "September")
            {
                return Month.September;
            }
            else if (month == "October")
            {
                return Month.October;
            }
            else if (month == "November")
            {
                return Month.November;
            }
            else if (month == "December")
            {
                return Month.December;
            }

            // Fallback for every unmatched name, including null and the empty string.
            return Month.None;
        }

        /// <summary>
        /// Writes each month as its full name, which is exactly the text the parser above accepts,
        /// so January to December survive a write and a re-read.
        /// </summary>
        internal static string ParseMonth(Month month)
        {
            if (month == Month.January)
            {
                return "January";
            }
            else if (month == Month.February)
            {
                return "February";
            }
            else if (month == Month.March)
            {
                return "March";
            }
            else if (month == Month.April)
            {
                return "April";
            }
            else if (month == Month.May)
            {
                return "May";
            }
            else if (month == Month.June)
            {
                return "June";
            }
            else if (month == Month.July)
            {
                return "July";
            }
            else if (month == Month.August)
            {
                return "August";
            }
            else if (month == Month.September)
            {
                return "September";
            }
            else if (month == Month.October)
            {
                return "October";
            }
            else if (month == Month.November)
            {
                return "November";
            }
            else if (month == Month.December)
            {
                return "December";
            }

            // None and any unlisted member give "None", which the parser maps back to Month.None.
            return "None";
        }

        /// <summary>
        /// Reads a month number from "1" to "12" as text. Because each branch needs the whole
        /// string to be equal, "10" does not match the "1" branch, and zero-padded "03" or " 3"
        /// matches nothing and yields None.
        /// </summary>
        internal static Month ParseMonthAsInt(string month)
        {
            if (month == "1")
            {
                return Month.January;
            }
            else if (month == "2")
            {
                return Month.February;
            }
            else if (month == "3")
            {
                return Month.March;
            }
            else if (month == "4")
            {
                return Month.April;
            }
            else if (month == "5")
            {
                return Month.May;
            }
            else if (month == "6")
            {
                return Month.June;
            }
            else if (month == "7")
            {
                return Month.July;
            }
            else if (month == "8")
            {
                return Month.August;
            }
            else if (month == "9")
            {
                return Month.September;
            }
            else if (month == "10")
            {
                return Month.October;
            }
            else if (month == "11")
            {
                return Month.November;
            }
            else if (month == "12")
            {
                return Month.December;
            }

            // Out-of-range numbers such as "0" or "13", and any non-numeric text, give Month.None.
            return Month.None;
        }

        /// <summary>
        /// Writes January to December as "1" to "12" with no padding, the only forms the string
        /// overload accepts.
        /// </summary>
        internal static string ParseMonthAsInt(Month month)
        {
            if (month == Month.January)
            {
                return "1";
            }
            else if (month == Month.February)
            {
                return "2";
            }
            else if (month == Month.March)
            {
                return "3";
            }
            else if (month == Month.April)
            {
                return "4";
            }
            else if (month == Month.May)
            {
                return "5";
            }
            else if (month == Month.June)
            {
                return "6";
            }
            else if (month == Month.July)
            {
                return "7";
            }
            else if (month == Month.August)
            {
                return "8";
            }
            else if (month == Month.September)
            {
                return "9";
            }
            else if (month == Month.October)
            {
                return "10";
            }
            else if (month == Month.November)
            {
                return "11";
            }
            else if (month == Month.December)
            {
                return "12";
            }

            // Month.None and any other member are written as "0". The string overload does not
            // match "0", so it reads back as None.
            return "0";
        }

        /// <summary>
        /// This DayOfWeek has Day, Weekday, WeekendDay and None members, which System.DayOfWeek
        /// lacks, so it is the type declared in this namespace rather than the one brought in by
        /// the System import. Besides the seven day names it reads the three group names "Day",
        /// "Weekday" and "WeekendDay".
        /// </summary>
        internal static DayOfWeek ParseDayOfWeek(string day)
        {
            if (day == "Monday")
            {
                return DayOfWeek.Monday;
            }
            else if (day == "Tuesday")
            {
                return DayOfWeek.Tuesday;
            }
            else if (day == "Wednesday")
            {
                return DayOfWeek.Wednesday;
            }
            else if (day == "Thursday")
            {
                return DayOfWeek.Thursday;
            }
            else if (day == "Friday")
            {
                return DayOfWeek.Friday;
            }
            else if (day == "Saturday")
            {
                return DayOfWeek.Saturday;
            }
            else if (day == "Sunday")
            {
                return DayOfWeek.Sunday;
            }
            else if (day == "Day")
            {
                return DayOfWeek.Day;
            }
            else if (day == "Weekday")
            {
                return DayOfWeek.Weekday;
            }
            else if (day == "WeekendDay")
            {
                return DayOfWeek.WeekendDay;
            }

            // Unmatched text, including lower-case or abbreviated day names, gives None.
            return DayOfWeek.None;
        }

        /// <summary>
        /// Writes each day or day group as the name the parser above accepts. None and any unlisted
        /// member give "None", which reads back as None.
        /// </summary>
        internal static string ParseDayOfWeek(DayOfWeek day)
        {
            if (day == DayOfWeek.Monday)
            {
                return "Monday";
            }
            else if (day == DayOfWeek.Tuesday)
            {
                return "Tuesday";
            }
            else if (day == DayOfWeek.Wednesday)
            {
                return "Wednesday";
            }
            else if (day == DayOfWeek.Thursday)
            {
                return "Thursday";
            }
            else if (day == DayOfWeek.Friday)
            {
                return "Friday";
            }
            else if (day == DayOfWeek.Saturday)
            {
                return "Saturday";
            }
            else if (day == DayOfWeek.Sunday)
            {
                return "Sunday";
            }
            else if (day == DayOfWeek.Day)
            {
                return "Day";
            }
            else if (day == DayOfWeek.Weekday)
            {
                return "Weekday";
            }
            else if (day == DayOfWeek.WeekendDay)
            {
                return "WeekendDay";
            }

            return "None";
        }

        /// <summary>
        /// Acts as a two-way switch. Only "ExternalEwsUrl" is matched, and every other string,
        /// including null, empty or a misspelt name, becomes ExternalEwsVersion rather than an
        /// error or a None member.
        /// </summary>
        internal static DomainSettingName ParseDomainSettingName(string name)
        {
            if (name == "ExternalEwsUrl")
            {
                return DomainSettingName.ExternalEwsUrl;
            }

            return DomainSettingName.ExternalEwsVersion;
        }

        /// <summary>
        /// Mirrors the parser: ExternalEwsUrl is written as its name and every other member as
        /// "ExternalEwsVersion". Both names therefore survive a write and a re-read.
        /// </summary>
        internal static string ParseDomainSettingName(DomainSettingName name)
        {
            if (name == DomainSettingName.ExternalEwsUrl)
            {
                return "ExternalEwsUrl";
            }

            return "ExternalEwsVersion";
        }

        /// <summary>
        /// Maps a user setting name to its enum member through a linear chain of exact,
        /// case-sensitive comparisons. The first equal string wins, and because each branch tests a
        /// different string, the order only affects how many comparisons a name near the end costs.
        /// </summary>
        internal static UserSettingName ParseUserSettingName(string name)
        {
            if(name== "ActiveDirectoryServer")
            {
                return UserSettingName.ActiveDirectoryServer;
            }
            else if (name == "AlternateMailboxes")
            {
                return UserSettingName.AlternateMailboxes;
            }
            else if (name == "CasVersion")
            {
                return UserSettingName.CasVersion;
            }
            else if (name == "CrossOrganizationSharingEnabled")
            {
                return UserSettingName.CrossOrganizationSharingEnabled;
            }
            else if (name == "EcpDeliveryReportUrlFragment")
            {
                return UserSettingName.EcpDeliveryReportUrlFragment;
            }
            else if (name == "EcpEmailSubscriptionsUrlFragment")
            {
                return UserSettingName.EcpEmailSubscriptionsUrlFragment;
            }
            else if (name == "EcpTextMessagingUrlFragment")
            {
                return UserSettingName.EcpTextMessagingUrlFragment;
            }
            else if (name == "EcpVoicemailUrlFragment")
            {
                return UserSettingName.EcpVoicemailUrlFragment;
            }
            else if (name == "EwsSupportedSchemas")
            {
                return UserSettingName.EwsSupportedSchemas;
            }
            else if (name == "ExternalEcpDeliveryReportUrl")
            {
                return UserSettingName.ExternalEcpDeliveryReportUrl;
            }
            else if (name == "ExternalEcpEmailSubscriptionsUrl")
            {
                return UserSettingName.ExternalEcpEmailSubscriptionsUrl;
            }
            else if (name == "ExternalEcpTextMessagingUrl")
            {
                return UserSettingName.ExternalEcpTextMessagingUrl;
            }
            else if (name == "ExternalEcpUrl")
            {
                return UserSettingName.ExternalEcpUrl;
            }
            else if (name == "ExternalEcpVoicemailUrl")
            {
                return UserSettingName.ExternalEcpVoicemailUrl;
            }
            else if (name == "ExternalEwsUrl")
            {
                return UserSettingName.ExternalEwsUrl;
            }
            else if (name == "ExternalImap4Connections")
            {
                return UserSettingName.ExternalImap4Connections;
            }
            else if (name == "ExternalMailboxServer")
            {
                return UserSettingName.ExternalMailboxServer;
            }
            else if (name == "ExternalMailboxServerAuthenticationMethods")
            {
                return UserSettingName.ExternalMailboxServerAuthenticationMethods;
            }
            else if (name == "ExternalMailboxServerRequiresSSL")
            {
                // This text ends in upper-case "SSL", while
                // "InternalRpcHttpConnectivityRequiresSsl" further down uses "Ssl". Each is
                // matched exactly as written, so swapping the casing of either makes it fall
                // through to UserDN.
                return UserSettingName.ExternalMailboxServerRequiresSSL;
            }
            else if (name == "ExternalOABUrl")
            {
                return UserSettingName.ExternalOABUrl;
            }
            else if (name == "ExternalPop3Connections")
            {
                return UserSettingName.ExternalPop3Connections;
            }
            else if (name == "ExternalSmtpConnections")
            {
                return UserSettingName.ExternalSmtpConnections;
            }
            else if (name == "ExternalUMUrl")
            {
                return UserSettingName.ExternalUMUrl;
            }
            else if (name == "ExternalWebClientUrls")
            {
                return UserSettingName.ExternalWebClientUrls;
            }
            else if (name == "InternalEcpDeliveryReportUrl")
            {
                return UserSettingName.InternalEcpDeliveryReportUrl;
            }
            else if (name == "InternalEcpEmailSubscriptionsUrl")
            {
                return UserSettingName.InternalEcpEmailSubscriptionsUrl;
            }
            else if (name == "InternalEcpTextMessagingUrl")
            {
                return UserSettingName.InternalEcpTextMessagingUrl;
            }
            else if (name == "InternalEcpUrl")
            {
                return UserSettingName.InternalEcpUrl;
            }
            else if (name == "InternalEcpVoicemailUrl")
            {
                return UserSettingName.InternalEcpVoicemailUrl;
            }
            else if (name == "InternalEwsUrl")
            {
                return UserSettingName.InternalEwsUrl;
            }
            else if (name == "InternalImap4Connections")
            {
                return UserSettingName.InternalImap4Connections;
            }
            else if (name == "InternalMailboxServer")
            {
                return UserSettingName.InternalMailboxServer;
            }
            else if (name == "InternalMailboxServerDN")
            {
                return UserSettingName.InternalMailboxServerDN;
            }
            else if (name == "InternalOABUrl")
            {
                return UserSettingName.InternalOABUrl;
            }
            else if (name == "InternalPop3Connections")
            {
                return UserSettingName.InternalPop3Connections;
            }
            else if (name == "InternalRpcClientServer")
            {
                return UserSettingName.InternalRpcClientServer;
            }
            else if (name == "InternalSmtpConnections")
            {
                return UserSettingName.InternalSmtpConnections;
            }
            else if (name == "InternalUMUrl")
            {
                return UserSettingName.InternalUMUrl;
            }
            else if (name == "InternalWebClientUrls")
            {
                return UserSettingName.InternalWebClientUrls;
            }
            else if (name == "MailboxDN")
            {
                return UserSettingName.MailboxDN;
            }
            else if (name == "PublicFolderServer")
            {
                return UserSettingName.PublicFolderServer;
            }
            else if (name == "UserDeploymentId")
            {
                return UserSettingName.UserDeploymentId;
            }
            else if (name == "UserDisplayName")
            {
                return UserSettingName.UserDisplayName;
            }
            else if (name == "InternalEcpRetentionPolicyTagsUrl")
            {
                return UserSettingName.InternalEcpRetentionPolicyTagsUrl;
            }
            else if (name == "InternalEcpPublishingUrl")
            {
                return UserSettingName.InternalEcpPublishingUrl;
            }
            else if (name == "InternalEcpPhotoUrl")
            {
                return UserSettingName.InternalEcpPhotoUrl;
            }
            else if (name == "InternalEcpConnectUrl")
            {
                return UserSettingName.InternalEcpConnectUrl;
            }
            else if (name == "InternalEcpTeamMailboxUrl")
            {
                return UserSettingName.InternalEcpTeamMailboxUrl;
            }
            else if (name == "InternalEcpTeamMailboxCreatingUrl")
            {
                return UserSettingName.InternalEcpTeamMailboxCreatingUrl;
            }
            else if (name == "InternalEcpTeamMailboxEditingUrl")
            {
                return UserSettingName.InternalEcpTeamMailboxEditingUrl;
            }
            else if (name == "InternalEcpTeamMailboxHidingUrl")
            {
                return UserSettingName.InternalEcpTeamMailboxHidingUrl;
            }
            else if (name == "InternalEcpExtensionInstallationUrl")
            {
                return UserSettingName.InternalEcpExtensionInstallationUrl;
            }
            else if (name == "InternalEmwsUrl")
            {
                return UserSettingName.InternalEmwsUrl;
            }
            else if (name == "InternalPhotosUrl")
            {
                return UserSettingName.InternalPhotosUrl;
            }
            else if (name == "EcpRetentionPolicyTagsUrlFragment")
            {
                return UserSettingName.EcpRetentionPolicyTagsUrlFragment;
            }
            else if (name == "EcpPublishingUrlFragment")
            {
                return UserSettingName.EcpPublishingUrlFragment;
            }
            else if (name == "EcpPhotoUrlFragment")
            {
                return UserSettingName.EcpPhotoUrlFragment;
            }
            else if (name == "EcpConnectUrlFragment")
            {
                return UserSettingName.EcpConnectUrlFragment;
            }
            else if (name == "EcpTeamMailboxUrlFragment")
            {
                return UserSettingName.EcpTeamMailboxUrlFragment;
            }
            else if (name == "EcpTeamMailboxCreatingUrlFragment")
            {
                return UserSettingName.EcpTeamMailboxCreatingUrlFragment;
            }
            else if (name == "EcpTeamMailboxEditingUrlFragment")
            {
                return UserSettingName.EcpTeamMailboxEditingUrlFragment;
            }
            else if (name == "EcpExtensionInstallationUrlFragment")
            {
                return UserSettingName.EcpExtensionInstallationUrlFragment;
            }
            else if (name == "ExternalEcpRetentionPolicyTagsUrl")
            {
                return UserSettingName.ExternalEcpRetentionPolicyTagsUrl;
            }
            else if (name == "ExternalEcpPublishingUrl")
            {
                return UserSettingName.ExternalEcpPublishingUrl;
            }
            else if (name == "ExternalEcpPhotoUrl")
            {
                return UserSettingName.ExternalEcpPhotoUrl;
            }
            else if (name == "ExternalEcpConnectUrl")
            {
                return UserSettingName.ExternalEcpConnectUrl;
            }
            else if (name == "ExternalEcpTeamMailboxUrl")
            {
                return UserSettingName.ExternalEcpTeamMailboxUrl;
            }
            else if (name == "ExternalEcpTeamMailboxCreatingUrl")
            {
                return UserSettingName.ExternalEcpTeamMailboxCreatingUrl;
            }
            else if (name == "ExternalEcpTeamMailboxEditingUrl")
            {
                return UserSettingName.ExternalEcpTeamMailboxEditingUrl;
            }
            else if (name == "ExternalEcpTeamMailboxHidingUrl")
            {
                return UserSettingName.ExternalEcpTeamMailboxHidingUrl;
            }
            else if (name == "ExternalEcpExtensionInstallationUrl")
            {
                return UserSettingName.ExternalEcpExtensionInstallationUrl;
            }
            else if (name == "ExternalEmwsUrl")
            {
                return UserSettingName.ExternalEmwsUrl;
            }
            else if (name == "ExternalPhotosUrl")
            {
                return UserSettingName.ExternalPhotosUrl;
            }
            else if (name == "InternalServerExclusiveConnect")
            {
                return UserSettingName.InternalServerExclusiveConnect;
            }
            else if (name == "ExternalEwsVersion")
            {
                // The same text is read by ParseDomainSettingName into
                // DomainSettingName.ExternalEwsVersion; the two enums are separate types and this
                // branch yields the UserSettingName member.
                return UserSettingName.ExternalEwsVersion;
            }
            else if (name == "MobileMailboxPolicy")
            {
                return UserSettingName.MobileMailboxPolicy;
            }
            else if (name == "DocumentSharingLocations")
            {
                return UserSettingName.DocumentSharingLocations;
            }
            else if (name == "UserMSOnline")
            {
                return UserSettingName.UserMSOnline;
            }
            else if (name == "InternalMailboxServerAuthenticationMethods")
            {
                return UserSettingName.InternalMailboxServerAuthenticationMethods;
            }
            else if (name == "MailboxVersion")
            {
                return UserSettingName.MailboxVersion;
            }
            else if (name == "SPMySiteHostURL")
            {
                // The accepted text ends in "URL" while the member name ends in "Url", so the
                // member's own name is not the accepted string. "SPMySiteHostUrl" would fall
                // through to UserDN.
                return UserSettingName.SPMySiteHostUrl;
            }
            else if (name == "SiteMailboxCreationURL")
            {
                // Same casing difference: "SiteMailboxCreationURL" is accepted and
                // "SiteMailboxCreationUrl" is not.
                return UserSettingName.SiteMailboxCreationUrl;
            }
            else if (name == "InternalRpcHttpServer")
            {
                return UserSettingName.InternalRpcHttpServer;
            }
            else if (name == "InternalRpcHttpConnectivityRequiresSsl")
            {
                return UserSettingName.InternalRpcHttpConnectivityRequiresSsl;
            }
            else if (name == "InternalRpcHttpAuthenticationMethod")
            {
                return UserSettingName.InternalRpcHttpAuthenticationMethod;
            }
            else if (name == "ExternalServerExclusiveConnect")
            {
                return UserSettingName.ExternalServerExclusiveConnect;
            }
            else if (name == "ExchangeRpcUrl")
            {
                return UserSettingName.ExchangeRpcUrl;
            }
            else if (name == "ShowGalAsDefaultView")
            {
                return UserSettingName.ShowGalAsDefaultView;
            }
            else if (name == "AutoDiscoverSMTPAddress")
            {
                // The upper-case "SMTP" here is part of both the accepted text and the member
                // name, so only that exact spelling matches.
                return UserSettingName.AutoDiscoverSMTPAddress;
            }
            else if (name == "InteropExternalEwsUrl")
            {
                return UserSettingName.InteropExternalEwsUrl;
            }
            else if (name == "InteropExternalEwsVersion")
            {
                return UserSettingName.InteropExternalEwsVersion;
            }
            else if (name == "PublicFolderInformation")
            {
                return UserSettingName.PublicFolderInformation;
            }
            else if (name == "RedirectUrl")
            {
                return UserSettingName.RedirectUrl;
            }
            else if (name == "EwsPartnerUrl")
            {
                return UserSettingName.EwsPartnerUrl;
            }
            else if (name == "CertPrincipalName")
            {
                return UserSettingName.CertPrincipalName;
            }
            else if (name == "GroupingInformation")
            {
                return UserSettingName.GroupingInformation;
            }
            else if (name == "MapiHttpEnabled")
            {
                return UserSettingName.MapiHttpEnabled;
            }

            // UserDN has no branch of its own and is the fallback. "UserDN" itself, along with any
            // unknown, misspelt, empty or null name, maps to it.
            return UserSettingName.UserDN;
        }
    }
}
