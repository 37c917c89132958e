/*
 * Defines settings of the Hosted type, which can be read back from an XML string or an XmlReader.
 * Both read paths create an empty instance and let the base class fill it from the reader. Cloning
 * reuses the same path, serialising the instance and deserialising the text.
 */
using System;
using System.Xml;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    public sealed class HostedSettings : EWSSettingsBase
    { 
        #region Construction and Destruction
        public HostedSettings()
        {
        }
        #endregion

        #region Properties
        public override EWSSettingsType Type => EWSSettingsType.Hosted;
        #endregion

        #region Public Methods
        public static HostedSettings Deserialise(string xml)
        {
            // The reader is disposed when deserialisation returns or throws.
            using (XmlReader reader = xml.GetXmlReaderForString())
            {
                return Deserialise(reader);
            }
        }
        #endregion

        #region Internal Methods
        internal static HostedSettings Deserialise(XmlReader reader)
        {
            Guard.NotNull("reader", reader);
            HostedSettings result = new HostedSettings();

            // The base class reads the instance's values from the reader into the fresh object,
            // which starts with the defaults from the empty constructor.
            result.DeserialiseInstance(reader);
            return result;
        }
        #endregion

        #region Protected Methods
        protected override EWSSettingsBase CloneImplementation()
        {
            // Cloning is a round trip through XML under the element name "HostedSettings". As a
            // result, the copy holds only what serialisation writes, and it shares no references
            // with the source.
            return Deserialise(Serialise("HostedSettings"));
        }
        #endregion
    }
}
