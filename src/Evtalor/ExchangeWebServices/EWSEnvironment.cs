using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;

namespace Evtalor.ExchangeWebServices {

  /// <summary>
  ///   This class describes the environment that is to be queried during autodiscover.
  /// </summary>
  public class EWSEnvironment {

    /// <summary>
    ///   This property is not serialised in an XML file, but the setting is read from a config element.
    /// </summary>
    public static Boolean OnPremisesOnly { get; set; }

    /// <summary>
    ///   Initialises a new instance of this class.
    /// </summary>
    public EWSEnvironment() {
      // Default condition indicates no querying, because none of the settings are defined...
      this.OnPremisesSettings = null;
      this.HostedSettings = null;
      this.Office365Settings = null;
      this.NoMailboxAccess = false;
      this.UseOnPremisesFirst = false;
    }

    /// <summary>
    ///   The on-premises settings if defined.
    /// </summary>
    public OnPremisesSettings OnPremisesSettings { get; set; }

    /// <summary>
    ///   The hosted settings if defined.
    /// </summary>
    public HostedSettings HostedSettings { get; set; }

    /// <summary>
    ///   The Office 365 settings if defined.
    /// </summary>
    public Office365Settings Office365Settings { get; set; }

    /// <summary>
    ///   Whether no mailbox access is to take place.
    /// </summary>
    public Boolean NoMailboxAccess { get; set; }

    /// <summary>
    ///   Whether to use on-premises first.
    /// </summary>
    public Boolean UseOnPremisesFirst { get; set; }

    /// <summary>
    ///   Returns true if all settings are absent.
    /// </summary>
    public Boolean IsEmpty { [DebuggerStepThrough] get => OnPremisesSettings == null && HostedSettings == null && Office365Settings == null && !this.NoMailboxAccess; }


    /// <summary>
    ///   Returns true if the token cache has been updated - this implies the settings should be saved.
    /// </summary>
    public Boolean HasTokenCacheDataUpdated => this.Office365Settings != null && this.Office365Settings.HasTokenCacheDataUpdated;

    /// <summary>
    ///   Readable information for debugger display.
    /// </summary>
    private string DebuggerDisplay { get => BuildDescription(", "); }

    /// <summary>
    ///   Returns true if the configured settings are valid.
    /// </summary>
    /// <param name="validateCertificateExpiry">Whether or not the expiry date of the certificate is to be validated.</param>
    /// <param name="acceptCertificateDecryptionFailure">Whether or not to accept a failure to decrypt the private key of the certificate.</param>
    /// <param name="certificateExpiryWindow">An optional period used when validating the expiry of the certificate.</param>
    /// <param name="acceptTokenCache">Whether or not to accept a cached token.</param>
    public Boolean IsValid(Boolean validateCertificateExpiry = true, Boolean acceptCertificateDecryptionFailure = false, TimeSpan? certificateExpiryWindow = null, bool acceptTokenCache = true) {
      // The result is true only when at least one of the four options is configured and each
      // configured part passes its own check.
      Boolean valid = true;
      Boolean configured = false;

      if (this.OnPremisesSettings != null) {
        configured = true;
        valid &= this.OnPremisesSettings.IsValid();
      }

      if (this.HostedSettings != null) {
        // When OnPremisesOnly is set, hosted settings do not count as configured.
        if (!OnPremisesOnly) {
          configured = true;
          valid &= this.HostedSettings.IsValid();
        } else {
          valid &= this.HostedSettings.IsValid();
        }
      }

      if (this.Office365Settings != null) {
        if (!OnPremisesOnly) {
          configured = true;
          valid &= this.Office365Settings.IsValid(validateCertificateExpiry, acceptCertificateDecryptionFailure, certificateExpiryWindow, acceptTokenCache);
        } else {
          // When OnPremisesOnly is set, any Office 365 settings make the whole environment
          // invalid.
          valid = false;
        }
      }

      // NoMailboxAccess is valid only on its own. Combined with any configured server settings,
      // the result is false.
      if (NoMailboxAccess) {
        if (!configured) {
          configured = true;
          valid = true;
        } else {
          valid = false;
        }
      }

      if (configured)
        return valid;

      // No configuration at all is reported as invalid.
      return false;
    }

    /// <summary>
    ///   Writes this object as an XML document.
    /// </summary>
    /// <param name="omitDeclaration">Whether to omit the XML document declaration element.</param>
    public string Serialise(Boolean omitDeclaration) {
      StringBuilder builder = new StringBuilder();

      using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, omitDeclaration))
        this.SerialiseTo(xw);

      return builder.ToString();
    }

    /// <summary>
    ///   Writes this object to an XML node.
    /// </summary>
    public void SerialiseTo(XmlWriter writer, string elementName = Constants.ELEMENT_ROOT_NAME) {

      writer.WriteStartElement(elementName);

      if (this.OnPremisesSettings != null)
        this.OnPremisesSettings.Serialise(writer, Constants.ELEMENT_NAME_ON_PREMISES_SETTINGS);

      if (this.HostedSettings != null)
        this.HostedSettings.Serialise(writer, Constants.ELEMENT_NAME_HOSTED_SETTINGS);

      if (this.Office365Settings != null)
        this.Office365Settings.Serialise(writer, Constants.ELEMENT_NAME_OFFICE_365_SETTINGS);

      // The flag is also written under its old element name, so readers that know only that name
      // still get it. Both elements are written only when the value is true. When it is false,
      // neither is written, and reading falls back to the default false.
      writer.WriteElementString(Constants.ELEMENT_NAME_NO_MAILBOX_ACCESS, this.NoMailboxAccess, BooleanSerialisationMode.AsWord, OnlyWriteBooleanWhen.True);
      writer.WriteElementString(Constants.OLD_ELEMENT_NAME_NO_EXCHANGE_IMPERSONATION, this.NoMailboxAccess, BooleanSerialisationMode.AsWord, OnlyWriteBooleanWhen.True);
      writer.WriteElementString(Constants.ELEMENT_NAME_USE_ON_PREMISES_FIRST, this.UseOnPremisesFirst, BooleanSerialisationMode.AsWord, OnlyWriteBooleanWhen.True);

      writer.WriteEndElement();
    }

    /// <summary>
    ///   Deserialise an instance.
    /// </summary>
    /// <param name="xml">The serialised instance.</param>
    /// <param name="returnDefaultIfNotDefined">Whether or not to return a default instance when the input is null/empty.</param>
    public static EWSEnvironment Deserialise(string xml, bool returnDefaultIfNotDefined = false) {
      EWSEnvironment result = null;

      if (!xml.IsNullOrWhiteSpace()) {
        using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true)) {
          // If the root element has a different name, the method returns null rather than an empty
          // environment.
          if (reader.Name == Constants.ELEMENT_ROOT_NAME)
            result = Deserialise(reader);
        }
      } else if (returnDefaultIfNotDefined)
        result = new EWSEnvironment();

      return result;
    }

    /// <summary>
    ///   Deserialise an instance.
    /// </summary>
    public static EWSEnvironment Deserialise(XmlReader reader) {
      Guard.NotNull(nameof(reader), reader);

      EWSEnvironment environment = new EWSEnvironment();

      // The reader is moved past the root element, and that child depth becomes the limit. Reading
      // stops when the reader climbs above it.
      Boolean cont = reader.Read();
      Int32 depth = reader.Depth;

      while (cont && reader.Depth >= depth) {
        Boolean skip = false;

        if (reader.NodeType == XmlNodeType.Element) {
          // The element readers below already move past their element, so the extra Read at the
          // end of the loop is skipped for them. An extra Read would drop the sibling that
          // follows.
          skip = true;

          switch (reader.Name) {

            case Constants.ELEMENT_NAME_ON_PREMISES_SETTINGS: environment.OnPremisesSettings = OnPremisesSettings.Deserialise(reader); break;

            case Constants.ELEMENT_NAME_HOSTED_SETTINGS: environment.HostedSettings = HostedSettings.Deserialise(reader); break;

            case Constants.ELEMENT_NAME_OFFICE_365_SETTINGS: environment.Office365Settings = Office365Settings.Deserialise(reader); break;

            case Constants.ELEMENT_NAME_NO_MAILBOX_ACCESS:
            // Either element name sets the same flag. If both are present, the later one wins.
            case Constants.OLD_ELEMENT_NAME_NO_EXCHANGE_IMPERSONATION:
              String noMailboxAccessText = reader.ReadElementContentAsString();
              environment.NoMailboxAccess = noMailboxAccessText.DeserialiseToBoolean(false);
              break;

            case Constants.ELEMENT_NAME_USE_ON_PREMISES_FIRST:
              String useOnPremisesFirstText = reader.ReadElementContentAsString();
              environment.UseOnPremisesFirst = useOnPremisesFirstText.DeserialiseToBoolean(false);
              break;

            default:
              skip = false;
              break;
          }
        }

        if (!skip)
          cont = reader.Read();
      }

      return environment;
    }

    /// <summary>
    ///   Build a textual description of the system.
    /// </summary>
    /// <param name="separator">A separator between the names.</param>
    /// <param name="newLineAtEnd">Whether to add a new line at the end of the text.</param>
    public string BuildDescription(string separator = ", ", Boolean newLineAtEnd = false) {
      StringBuilder builder = new StringBuilder();

      // NoMailboxAccess takes over the description, so any configured settings are left out of it.
      if (!this.NoMailboxAccess) {
        if (this.OnPremisesSettings != null)
          builder.Append("On-Premises");

        if (this.HostedSettings != null) {
          builder.AppendIfNotEmpty(separator);
          builder.Append("Hosted");
        }

        if (this.Office365Settings != null) {
          builder.AppendIfNotEmpty(separator);
          builder.Append("Office 365");
        }
      } else {
        builder.Append("No Mailbox Access");
      }

      builder.AppendLineIfNotEmpty(newLineAtEnd);

      return builder.ToString();
    }

    internal static class Constants {

      internal const string ELEMENT_ROOT_NAME = "EWSEnvironment";


      internal const string ELEMENT_NAME_ON_PREMISES_SETTINGS = "OnPremisesSettings";


      internal const string ELEMENT_NAME_HOSTED_SETTINGS = "HostedSettings";


      internal const string ELEMENT_NAME_OFFICE_365_SETTINGS = "Office365Settings";


      internal const string ELEMENT_NAME_NO_MAILBOX_ACCESS = "NoMailboxAccess";
      /// <summary>
      ///   Retained for backwards compatibility.
      /// </summary>
      internal const string OLD_ELEMENT_NAME_NO_EXCHANGE_IMPERSONATION = "NoExchangeImpersonation";


      internal const string ELEMENT_NAME_USE_ON_PREMISES_FIRST = "UseOnPremisesFirst";
    }
  }
}
