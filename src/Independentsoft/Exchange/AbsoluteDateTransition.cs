/*
 * A time zone transition to a period or group that happens at one fixed date and time.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class AbsoluteDateTransition : Transition
    {
        private DateTime dateTime;

        public AbsoluteDateTransition()
        {
        }

        /// <summary>
        /// Expects the reader on the opening AbsoluteDateTransition element and reads its To and
        /// DateTime children in any order until its end tag. The target and targetDescription
        /// fields it fills are inherited from Transition.
        /// </summary>
        internal AbsoluteDateTransition(XmlTextReader reader)
        {
            while (true)
            {
                if (reader.IsStartElement("To", Namespace.Types))
                {
                    string attribute = reader.GetAttribute("Kind");

                    // A missing or empty Kind attribute leaves target at its current value.
                    if (attribute != null && attribute.Length > 0)
                    {
                        target = EnumUtil.ParseTransitionTarget(attribute);
                    }

                    // ReadString takes the text of To and leaves the reader on its end tag; the
                    // next Read moves past it.
                    targetDescription = reader.ReadString();
                }
                else if (reader.IsStartElement("DateTime", Namespace.Types))
                {
                    dateTime = Util.ParseDateTime(reader.ReadString());
                }

                // An empty AbsoluteDateTransition element ends the loop at once, with no fields
                // set. Elements in other namespaces, or with other names, are stepped over.
                if (reader.LocalName == "AbsoluteDateTransition" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
        {
            string xml = "<t:AbsoluteDateTransition>";
            // The ParseTransitionTarget overload that takes the enum value writes the Kind text.
            xml += "<t:To Kind=\"" + EnumUtil.ParseTransitionTarget(target) + "\">";

            if (targetDescription != null)
            {
                // The description is escaped before it goes into the element text. A null
                // description gives an empty To element.
                xml += Util.EncodeEscapeCharacters(targetDescription);
            }

            xml += "</t:To>";
            // Written in the invariant culture with no fractional seconds and no zone offset,
            // whatever the value's Kind.
            xml += "<t:DateTime>" + dateTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "</t:DateTime>";
            xml += "</t:AbsoluteDateTransition>";

            return xml;
        }

        public DateTime DateTime
        {
            get { return dateTime; }
            set { dateTime = value; }
        }
    }
}
