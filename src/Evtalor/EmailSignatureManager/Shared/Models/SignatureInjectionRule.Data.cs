using System;
using System.Data;
using System.Xml;
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using Evtalor.DataAccessShared;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// Loading a rule from a Signature_Injection_Rules row and the rule's XML form (the rules file and the
    /// configuration sent to the transport agent).
    /// </summary>
    public partial class SignatureInjectionRule
    {
        /// <summary>
        /// Reads the columns written by Save; the options without a column of their own come from the Data XML.
        /// </summary>
        internal override void Populate(IDataReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            Id = reader.GetFieldValue<int>("ID", 0);
            Name = reader.GetFieldValue<String>("Name", null);
            Description = reader.GetFieldValue<String>("Description", null);
            Ordinal = reader.GetFieldValue<int>("Ordinal", 0);
            CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            CreatedBy = reader.GetFieldValue<String>("Created_By", null);
            ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);
            ModifiedBy = reader.GetFieldValue<String>("Modified_By", null);

            String data = reader.GetFieldValue<String>("Data", null);
            if (!String.IsNullOrWhiteSpace(data))
            {
                var document = new XmlDocument();
                document.LoadXml(data);
                ReadOptions(document.DocumentElement);
            }

            // The column holds the text to keep out for a Default rule and the text to replace for the others.
            String text = reader.GetFieldValue<String>("TextToReplace", null);
            if (Method == InjectionMethod.Default)
            {
                DoNotAddIfMessageContains = text;
            }
            else
            {
                TextToReplace = text;
            }

            MarkUnchanged();
        }

        /// <summary>
        /// Sets the options held as child elements of <paramref name="element"/>; a flag that is not there is false
        /// (Save writes the flags only when they are set).
        /// </summary>
        private void ReadOptions(XmlElement element)
        {
            Method = Text(element, Constants.XML_ELEMENT_NAME_METHOD).DeserialiseCaseInsensitive(Method);
            Active = Flag(element, Constants.XML_ELEMENT_NAME_ACTIVE);
            ApplyToHtml = Flag(element, Constants.XML_ELEMENT_NAME_APPLY_TO_HTML);
            ApplyToPlainText = Flag(element, Constants.XML_ELEMENT_NAME_APPLY_TO_PLAIN_TEXT);
            IsCaseSensitive = Flag(element, Constants.XML_ELEMENT_NAME_IS_CASE_SENSITIVE);
            CheckNewLinePrefix = Flag(element, Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_PREFIX);
            CheckNewLineSuffix = Flag(element, Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_SUFFIX);
            DirectReplacement = Flag(element, Constants.XML_ELEMENT_NAME_DIRECT_REPLACEMENT);
            AnywhereInMessage = Flag(element, Constants.XML_ELEMENT_NAME_ANYWHERE_IN_MESSAGE);
        }

        private static String Text(XmlElement element, String name)
        {
            return (element?[name])?.InnerText;
        }

        private static Boolean Flag(XmlElement element, String name)
        {
            return Text(element, name).DeserialiseToBoolean(false);
        }

        /// <summary>
        /// A rule is usable when it has a name and, unless it is the default (best location) rule, text to match.
        /// </summary>
        public Boolean IsValid()
        {
            return !String.IsNullOrWhiteSpace(Name) && (Method == InjectionMethod.Default || !String.IsNullOrEmpty(TextToReplace));
        }

        /// <summary>
        /// Writes the rule as a Rule element; a limited rule leaves out the store's own fields (ID and ordinal).
        /// </summary>
        public void Serialise(XmlWriter writer, Boolean limited)
        {
            Guard.NotNull(nameof(writer), writer);

            writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
            writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_LIMITED, limited.Serialise(BooleanSerialisationMode.AsWord));
            if (!limited)
            {
                writer.WriteElementString(Constants.XML_ELEMENT_NAME_ID, Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteElementString(Constants.XML_ELEMENT_NAME_ORDINAL, Ordinal.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_NAME, Name ?? String.Empty);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_METHOD, Method.Serialise());
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_TEXT_TO_REPLACE, TextToReplace ?? String.Empty);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_DO_NOT_ADD_IF_SIGNATURE_CONTAINS, DoNotAddIfMessageContains ?? String.Empty);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_ACTIVE, Active);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_APPLY_TO_HTML, ApplyToHtml);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_APPLY_TO_PLAIN_TEXT, ApplyToPlainText);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_IS_CASE_SENSITIVE, IsCaseSensitive);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_PREFIX, CheckNewLinePrefix);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_CHECK_NEW_LINE_SUFFIX, CheckNewLineSuffix);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_DIRECT_REPLACEMENT, DirectReplacement);
            WriteFlag(writer, Constants.XML_ELEMENT_NAME_ANYWHERE_IN_MESSAGE, AnywhereInMessage);
            writer.WriteEndElement();
        }

        private static void WriteFlag(XmlWriter writer, String name, Boolean value)
        {
            writer.WriteElementString(name, value.Serialise(BooleanSerialisationMode.AsWord));
        }

        /// <summary>
        /// Reads the Rule element at the reader's position; the reader is left on that element's end (or on the
        /// element itself when it is empty), as the collection's reading loop expects.
        /// </summary>
        public static SignatureInjectionRule Deserialise(XmlReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            var document = new XmlDocument();
            using (XmlReader subtree = reader.ReadSubtree())
            {
                document.Load(subtree);
            }

            XmlElement element = document.DocumentElement;
            var rule = new SignatureInjectionRule();
            rule.ReadOptions(element);
            rule.Id = int.TryParse(Text(element, Constants.XML_ELEMENT_NAME_ID), out int id) ? id : 0;
            rule.Ordinal = int.TryParse(Text(element, Constants.XML_ELEMENT_NAME_ORDINAL), out int ordinal) ? ordinal : 0;
            rule.Name = Text(element, Constants.XML_ELEMENT_NAME_NAME);
            rule.TextToReplace = Text(element, Constants.XML_ELEMENT_NAME_TEXT_TO_REPLACE);
            rule.DoNotAddIfMessageContains = Text(element, Constants.XML_ELEMENT_NAME_DO_NOT_ADD_IF_SIGNATURE_CONTAINS);
            rule.MarkUnchanged();
            return rule;
        }
    }
}
