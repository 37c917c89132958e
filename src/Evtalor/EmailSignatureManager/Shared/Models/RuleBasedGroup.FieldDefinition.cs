using System;
using System.Xml;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class RuleBasedGroup
    {
        public partial class FieldDefinition
        {
            /// <summary>
            /// Reads a Field element as written by Serialise and leaves the reader on the node after it.
            /// </summary>
            internal static FieldDefinition Deserialise(XmlReader reader)
            {
                var document = new XmlDocument();
                document.LoadXml(reader.ReadOuterXml());
                XmlElement root = document.DocumentElement;

                return new FieldDefinition(
                    root[XML_ELEMENT_NAME_NAME]?.InnerText,
                    (root[XML_ELEMENT_NAME_EVALUATOR]?.InnerText).DeserialiseCaseInsensitive(FieldEvaluator.Is),
                    root[XML_ELEMENT_NAME_VALUE]?.InnerText);
            }
        }
    }
}
