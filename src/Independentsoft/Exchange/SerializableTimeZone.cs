/*
 * Holds a time zone as a base bias plus one rule for the change to standard time and one for the
 * change to daylight time, and moves it to and from the TimeZone XML used by Exchange Web
 * Services. An instance is filled in one of three ways: through the constructors and properties,
 * from a StandardTimeZone value by the Convert table, or from a reader by Parse, which walks a
 * TimeZone element and builds each rule through SerializableTimeZoneTime. ToXml writes the same
 * three values back out, and each rule serializes itself. The bias and the two rules are the only
 * state, and nothing forces them to be set together.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class SerializableTimeZone
    {
        /// <summary>
        /// Base bias, written as the Bias element and counted in minutes. In the values Convert
        /// assigns, the eastern zones are negative and the western ones positive: Berlin gets -60
        /// and Eastern gets 300. It stays 0 unless a constructor, the setter or Parse assigns it.
        /// </summary>
        private int offset;
        /// <summary>
        /// Rule for the return to standard time. It is null after the parameterless constructor and
        /// after parsing a TimeZone with no StandardTime child, and ToXml skips it when null.
        /// Convert gives it an Offset of 0 in every branch.
        /// </summary>
        private SerializableTimeZoneTime standardTime;
        /// <summary>
        /// Rule for the change to daylight time. Its Offset is added to the base bias while
        /// daylight time applies, so Eastern's 300 with -60 gives 240. It is null in the same cases
        /// as the standard rule, and ToXml skips it when null.
        /// </summary>
        private SerializableTimeZoneTime daylightTime;

        /// <summary>
        /// Reads and writes the bias field with no range check. Any int is stored and later written
        /// out as it is, including values outside those the Convert table uses.
        /// </summary>
        public int Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        
        /// <summary>
        /// Assigning null here makes ToXml leave out the StandardTime element entirely.
        /// </summary>
        public SerializableTimeZoneTime StandardTime
        {
            get { return standardTime; }
            set { standardTime = value; }
        }

        /// <summary>
        /// Assigning null here makes ToXml leave out the DaylightTime element, while Bias and
        /// StandardTime are still written.
        /// </summary>
        public SerializableTimeZoneTime DaylightTime
        {
            get { return daylightTime; }
            set { daylightTime = value; }
        }

        /// <summary>
        /// Leaves the bias at 0 and both rules null. ToXml on a fresh instance therefore writes a
        /// TimeZone element that holds only a Bias of 0.
        /// </summary>
        public SerializableTimeZone()
        {

        }

        /// <summary>
        /// Fills all three values from the Convert table. A zone value that no branch names falls
        /// through to the final else and gets a zero bias with two identical January rules that
        /// carry no offset.
        /// </summary>
        public SerializableTimeZone(StandardTimeZone standardTimeZone)
        {
            Convert(standardTimeZone);
        }

        /// <summary>
        /// Stores the three values as given, without checks. Either rule may be null, and ToXml
        /// then omits that element.
        /// </summary>
        public SerializableTimeZone(int offset, SerializableTimeZoneTime standardTime, SerializableTimeZoneTime daylightTime)
        {
            this.offset = offset;
            this.standardTime = standardTime;
            this.daylightTime = daylightTime;
        }

        /// <summary>
        /// Builds the instance from a reader, for use inside this assembly. When the reader starts
        /// on the TimeZone start tag, Parse moves it forward and leaves it on the TimeZone end tag.
        /// If that element is empty, Parse leaves it on the start tag.
        /// </summary>
        internal SerializableTimeZone(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Walks the reader node by node, with one Read per pass. It picks up Bias, StandardTime
        /// and DaylightTime wherever they appear and in any order, and steps over every other node.
        /// A later element with the same name replaces the value taken from an earlier one. The
        /// only break is the TimeZone test below, which runs before the Read, so the reader is left
        /// on the closing node for the caller.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while(true)
            {
                // All three tests match on local name plus namespace URI. The prefix used in the
                // incoming XML therefore does not matter, and an element with the same name in
                // another namespace is ignored.
                if(reader.IsStartElement() && reader.LocalName == "Bias" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString gathers the element's text content. For <t:Bias>-60</t:Bias> it
                    // returns "-60".
                    string str = reader.ReadString();

                    // An empty Bias such as <t:Bias/> gives an empty string. The bias then keeps
                    // its previous value, which is 0 for a new instance.
                    if(str != null && str.Length > 0)
                    {
                        // int.Parse throws FormatException on text that is not a whole number,
                        // such as 60.5, and OverflowException beyond the int range. Neither
                        // exception is caught here, so it leaves the constructor.
                        offset = int.Parse(str);
                    }
                }
                else if(reader.IsStartElement() && reader.LocalName == "StandardTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The reader, positioned on the StandardTime start tag, is passed to the
                    // SerializableTimeZoneTime constructor together with the element name. The end
                    // test below then checks whatever node the reader is on once that call
                    // returns.
                    standardTime = new SerializableTimeZoneTime(reader, "StandardTime");
                }
                else if(reader.IsStartElement() && reader.LocalName == "DaylightTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same hand-off as for StandardTime, using the name DaylightTime, so both
                    // rules are read through the same constructor.
                    daylightTime = new SerializableTimeZoneTime(reader, "DaylightTime");
                }

                // IsEmptyElement covers <t:TimeZone/>: if the reader starts there, the loop ends
                // on its first pass with the bias at 0 and both rules null. For a TimeZone that
                // has content, the test is met at </t:TimeZone>, whose NodeType is EndElement.
                if(reader.LocalName == "TimeZone" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    // Breaking before the Read leaves the reader on the closing TimeZone node. The
                    // caller's next Read then moves past it, instead of this loop consuming a node
                    // that follows the element.
                    break;
                }

                // Advances one node per pass, so every node between the TimeZone start and end
                // tags is offered to the three element tests above.
                reader.Read();
            }
        }

        /// <summary>
        /// Maps a StandardTimeZone value to a fixed bias and pair of rules through a chain of
        /// equality tests. The first matching branch is used, and the final else catches any value
        /// the chain does not name. Every branch, the else included, creates both rule objects anew
        /// and sets all five of their members, so nothing from earlier state survives. Zones with
        /// no switch get two identical rules with zero offsets, on the first Sunday of January at
        /// Time(0).
        /// </summary>
        private void Convert(StandardTimeZone standardTimeZone)
        {
            // Berlin, Paris and Prague share one rule set. The branches below keep the same order
            // of assignments: bias first, then daylight, then standard.
            if(standardTimeZone == StandardTimeZone.Berlin || standardTimeZone == StandardTimeZone.Paris || standardTimeZone == StandardTimeZone.Prague)
            {
                // The -60 bias becomes -120 while the daylight rule's -60 applies. Daylight time
                // starts on the last Sunday of March at Time(2) and ends on the last Sunday of
                // October at Time(3).
                offset = -60;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.WestCentralAfrica)
            {
                // Same months, days and -60 bias as the Berlin group. The times are one step later
                // on each date: Time(3) for the daylight change and Time(4) for the return.
                offset = -60;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(3);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(4);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.EasternEurope || standardTimeZone == StandardTimeZone.Athens || standardTimeZone == StandardTimeZone.Helsinki)
            {
                // Eastern Europe, Athens and Helsinki: bias -120, or -180 with the daylight offset
                // applied. They use the last-Sunday March and October dates with Time(3) and
                // Time(4), the same times as the WestCentralAfrica branch above.
                offset = -120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(3);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(4);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }

            else if(standardTimeZone == StandardTimeZone.Israel)
            {
                // Israel has the same -120 bias and March start as the Eastern Europe branch. Its
                // standard rule uses DayOrder.First, the first Sunday of October, and both changes
                // use Time(2).
                offset = -120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }

            else if(standardTimeZone == StandardTimeZone.Cairo)
            {
                // Cairo's rules fall on Friday rather than Sunday. Daylight time starts on the
                // last Friday of April and standard time on the last Friday of August, both at
                // Time(2), with a bias of -120, or -180 in between.
                offset = -120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Friday;
                daylightTime.Month = Month.April;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Friday;
                standardTime.Month = Month.August;
            }
            else if(standardTimeZone == StandardTimeZone.Harare)
            {
                // Harare uses the no-switch pattern: both rules fall on the first Sunday of
                // January at Time(0) with both offsets 0, so the bias is -120 all year whichever
                // rule is applied.
                offset = -120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.EastAfrica)
            {
                // EastAfrica: no-switch pattern with bias -180.
                offset = -180;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Moscow)
            {
                // Moscow: bias -180, or -240 during daylight time, on the last-Sunday March and
                // October dates at Time(2) and Time(3).
                offset = -180;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Baghdad || standardTimeZone == StandardTimeZone.Arab)
            {
                // Baghdad and Arab share the no-switch pattern with bias -180, the same values as
                // the EastAfrica branch above.
                offset = -180;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Tehran)
            {
                // Tehran's -210 is a half-hour bias, three and a half hours. Both rules use
                // DayOrder.Third: daylight time in March at Time(2) and standard time in September
                // at Time(3).
                offset = -210;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Third;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Third;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.September;
            }
            else if(standardTimeZone == StandardTimeZone.Caucasus)
            {
                // Caucasus: bias -240, or -300 in daylight time. It uses the same last-Sunday
                // March and October dates and the same times as Moscow.
                offset = -240;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.AbuDhabi)
            {
                // AbuDhabi: no-switch pattern with bias -240. This is the same bias as Caucasus
                // above, but AbuDhabi has no daylight offset.
                offset = -240;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Kabul)
            {
                // Kabul: no-switch pattern with bias -270, another half-hour value.
                offset = -270;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Ekaterinburg)
            {
                // Ekaterinburg: bias -300, or -360 in daylight time, with the same March and
                // October rules as Moscow.
                offset = -300;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Islamabad)
            {
                // Islamabad's daylight rule starts on the first Sunday of June and its standard
                // rule on the last Sunday of August. The -60 offset turns -300 into -360 between
                // those two dates.
                offset = -300;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.June;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.August;
            }
            else if(standardTimeZone == StandardTimeZone.Bombay || standardTimeZone == StandardTimeZone.SriLanka)
            {
                // Bombay and SriLanka: no-switch pattern with the half-hour bias -330.
                offset = -330;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Nepal)
            {
                // Nepal's -345 is the only quarter-hour bias in the table, five hours forty-five
                // minutes, and has no daylight switch.
                offset = -345;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Almaty || standardTimeZone == StandardTimeZone.Dhaka)
            {
                // Almaty and Dhaka: no-switch pattern with bias -360.
                offset = -360;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Rangoon)
            {
                // Rangoon: no-switch pattern with the half-hour bias -390.
                offset = -390;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Bangkok)
            {
                // Bangkok: no-switch pattern with bias -420. Krasnoyarsk below has the same bias
                // but switches to daylight time, so the two values cannot be merged into one
                // condition.
                offset = -420;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Krasnoyarsk)
            {
                // Krasnoyarsk: bias -420, or -480 in daylight time, on the last-Sunday March and
                // October dates at Time(2) and Time(3).
                offset = -420;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Irkutsk || standardTimeZone == StandardTimeZone.Perth)
            {
                // Irkutsk and Perth share one branch. The bias is -480, with daylight time from
                // the last Sunday of March and standard time from the last Sunday of October.
                offset = -480;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.HongKong || standardTimeZone == StandardTimeZone.Beijing || standardTimeZone == StandardTimeZone.Taipei)
            {
                // HongKong, Beijing and Taipei: no-switch pattern with bias -480. This is the same
                // bias as the Irkutsk branch, but with no daylight offset.
                offset = -480;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Tokyo || standardTimeZone == StandardTimeZone.Seoul)
            {
                // Tokyo and Seoul: no-switch pattern with bias -540.
                offset = -540;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Yakutsk)
            {
                // Yakutsk: bias -540, or -600 in daylight time, with the same March and October
                // rules as Moscow.
                offset = -540;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }

            else if(standardTimeZone == StandardTimeZone.Adelaide)
            {
                // The daylight rule is set in October and the standard rule in April. This is the
                // reverse of the northern branches, and the month on each rule must stay as
                // written.
                offset = -570;
                // Here the -570 bias becomes -630 once the first-Sunday-of-October daylight rule
                // applies. It returns to -570 from the first Sunday of April.
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.October;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.April;
            }
            else if(standardTimeZone == StandardTimeZone.Darwin)
            {
                // Darwin has the same -570 bias as Adelaide but uses the no-switch pattern, so the
                // two zones stay in separate branches.
                offset = -570;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Brisbane || standardTimeZone == StandardTimeZone.Guam)
            {
                // Brisbane and Guam: no-switch pattern with bias -600.
                offset = -600;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Hobart || standardTimeZone == StandardTimeZone.Sydney)
            {
                // Hobart and Sydney use the same ordering as Adelaide: daylight time from the
                // first Sunday of October and standard time from the first Sunday of April.
                // Between those dates the bias moves from -600 to -660.
                offset = -600;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.October;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.April;
            }
            else if(standardTimeZone == StandardTimeZone.Vladivostok)
            {
                // Vladivostok: bias -600, with the last-Sunday March and October rules, unlike the
                // Hobart branch that has the same bias.
                offset = -600;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Magadan)
            {
                // Magadan: bias -660, or -720 in daylight time, on the last-Sunday March and
                // October dates.
                offset = -660;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }

            else if(standardTimeZone == StandardTimeZone.Wellington)
            {
                // Wellington: bias -720. Its daylight rule is the first Sunday of April at
                // Time(2), and its standard rule is the last Sunday of September at Time(3).
                offset = -720;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.April;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(3);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.September;
            }
            else if(standardTimeZone == StandardTimeZone.Fiji)
            {
                // Fiji: no-switch pattern with bias -720.
                offset = -720;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Tonga)
            {
                // Tonga has the most negative bias in the table, -780, and no daylight switch.
                offset = -780;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Azores)
            {
                // From this branch down to Eniwetok, every bias is positive. Azores: 60, or 0 in
                // daylight time, with the last-Sunday March and October dates at Time(1) and
                // Time(0).
                offset = 60;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(1);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.MidAtlantic)
            {
                // MidAtlantic: bias 120, dropping to 60 in daylight time, with the same dates and
                // times as Azores.
                offset = 120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(1);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.BuenosAires)
            {
                // BuenosAires: bias 120. The daylight rule is the first Sunday of March and the
                // standard rule the third Sunday of October, both at Time(0).
                offset = 120;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.Third;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Brasilia)
            {
                // Brasilia: no-switch pattern with bias 180.
                offset = 180;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Greenland)
            {
                // Greenland's rules fall on the last Saturday of March and of October, at Time(22)
                // and Time(23). The bias is 180, or 120 in daylight time.
                offset = 180;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(22);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Saturday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(23);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Saturday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Newfoundland)
            {
                // Newfoundland's 210 is a half-hour bias. Both changes use the two-argument
                // constructor, Time(0, 1): daylight time on the second Sunday of March and
                // standard time on the first Sunday of November.
                offset = 210;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(0, 1);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0, 1);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Santiago)
            {
                // Santiago: bias 240, with the daylight rule on the last Sunday of March and the
                // standard rule on the second Sunday of October, both at Time(0).
                offset = 240;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.Last;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.Second;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.AtlanticCanada || standardTimeZone == StandardTimeZone.CapeVerde)
            {
                // The ternaries split this shared branch. AtlanticCanada gets bias 240 and a -60
                // daylight offset, so 180 in daylight time. CapeVerde gets bias 60 and a daylight
                // offset of 0, so it stays at 60. Both get the second-Sunday-of-March and
                // first-Sunday-of-November dates at Time(2).
                offset = standardTimeZone == StandardTimeZone.CapeVerde ? 60 : 240;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = standardTimeZone == StandardTimeZone.CapeVerde ? 0 : -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Caracas)
            {
                // Caracas: no-switch pattern with the half-hour bias 270.
                offset = 270;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Bogota || standardTimeZone == StandardTimeZone.CentralAmerica)
            {
                // Bogota and CentralAmerica: no-switch pattern with bias 300.
                offset = 300;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Eastern || standardTimeZone == StandardTimeZone.Indiana)
            {
                // Eastern and Indiana: bias 300, or 240 in daylight time, from the second Sunday
                // of March to the first Sunday of November, both at Time(2). Mountain, Pacific and
                // Alaska below repeat these dates with their own biases.
                offset = 300;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }

            else if(standardTimeZone == StandardTimeZone.MexicoCity)
            {
                // MexicoCity: bias 360, or 300 in daylight time. Daylight time starts on the first
                // Sunday of April and standard time on the last Sunday of October.
                offset = 360;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.April;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.Last;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.October;
            }
            else if(standardTimeZone == StandardTimeZone.Central || standardTimeZone == StandardTimeZone.Saskatchewan)
            {
                // Both zones in this condition get the same transition dates. Saskatchewan's
                // daylight rule adds no offset, so its bias stays 360 all year.
                offset = 360;
                // For Central, the -60 daylight offset turns 360 into 300 between the second
                // Sunday of March and the first Sunday of November.
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = standardTimeZone == StandardTimeZone.Saskatchewan ? 0 : -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }

            else if(standardTimeZone == StandardTimeZone.Arizona)
            {
                // Arizona: no-switch pattern with bias 420. Mountain below has the same bias but
                // switches to daylight time.
                offset = 420;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else if(standardTimeZone == StandardTimeZone.Mountain)
            {
                // Mountain: bias 420, or 360 in daylight time, on the same March and November
                // dates as the Eastern branch.
                offset = 420;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Pacific)
            {
                // Pacific: bias 480, or 420 in daylight time, on the same dates as Eastern.
                offset = 480;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Alaska)
            {
                // Alaska: bias 540, or 480 in daylight time, on the same dates as Eastern.
                offset = 540;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = -60;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Hawaii)
            {
                // This branch gives a daylight rule with Offset 0, on the same dates as Pacific
                // and Alaska, so the bias stays 600 all year.
                offset = 600;
                // These rules differ from the January no-switch pattern used by Arizona only in
                // their dates and Time(2) values, which ToXml still writes out.
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(2);
                daylightTime.DayOrder = DayOrder.Second;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.March;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(2);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.November;
            }
            else if(standardTimeZone == StandardTimeZone.Eniwetok)
            {
                // Eniwetok has the largest positive bias in the table, 720, and no daylight
                // switch.
                offset = 720;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
            else
            {
                // Fallback for any zone value not named in the conditions above: bias 0 and the
                // no-switch January rules.
                offset = 0;
                daylightTime = new SerializableTimeZoneTime();
                daylightTime.Offset = 0;
                daylightTime.Time = new Time(0);
                daylightTime.DayOrder = DayOrder.First;
                daylightTime.DayOfWeek = DayOfWeek.Sunday;
                daylightTime.Month = Month.January;

                standardTime = new SerializableTimeZoneTime();
                standardTime.Offset = 0;
                standardTime.Time = new Time(0);
                standardTime.DayOrder = DayOrder.First;
                standardTime.DayOfWeek = DayOfWeek.Sunday;
                standardTime.Month = Month.January;
            }
        }

        /// <summary>
        /// Builds the element by string concatenation, in the order Bias, StandardTime,
        /// DaylightTime, which is one of the orders Parse accepts. Each rule writes itself through
        /// its own ToXml, given the element name to use.
        /// </summary>
        internal string ToXml()
        {
            // The t: prefix is written without a namespace declaration. The text is therefore
            // well-formed namespaced XML only inside an enclosing document that declares that
            // prefix.
            string xml = "<t:TimeZone>";

            // The int becomes text through concatenation. Convert's Berlin value gives
            // <t:Bias>-60</t:Bias>, and the parameterless constructor gives <t:Bias>0</t:Bias>.
            // Bias is written even when both rules are null.
            xml += "<t:Bias>" + offset + "</t:Bias>";

            // A null rule is left out rather than written as an empty element. This matches Parse,
            // which leaves the field null when the element is absent.
            if(standardTime != null)
            {
                xml += standardTime.ToXml("StandardTime");
            }

            // Same null check for the daylight rule. An instance filled by Convert has both rules,
            // so both elements appear.
            if(daylightTime != null)
            {
                xml += daylightTime.ToXml("DaylightTime");
            }

            // Closes the element opened at the top, so the returned string is a single TimeZone
            // element.
            xml += "</t:TimeZone>";

            return xml;
        }
    }
}
