using System;
using System.Linq;
using System.Xml;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices
{
    /// <summary>
    /// Class containing the configuration settings for on-premises mailboxes
    /// </summary>
    public sealed class OnPremisesSettings : EWSSettingsBase
    {
#region Constants

        /// <summary>
        /// Constants used by the class
        /// </summary>
        private static class Constants
        {
            // XML element and attribute names
            internal const string ATTRIBUTE_NAME_VERSION = "Version";
        }
#endregion
#region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public OnPremisesSettings() : this(true) { }
#endregion
#region Vars

        // Use the current version as the default
        private System.Version _version = CurrentVersion;
#endregion
#region Constructor(applyDefaultConfiguration)

/// <summary>
/// Constructor
/// </summary>
/// <param name="applyDefaultConfiguration">Indicates whether to apply default configuration values corresponding to <see cref="CurrentVersion" /></param>
private OnPremisesSettings(bool applyDefaultConfiguration)
{
    if (applyDefaultConfiguration)
        this.ApplyDefaultConfiguration();
}
#endregion
#region Properties

#region Type property (read-only)

/// <summary>
/// Returns the runtime type of the settings
/// </summary>
public override EWSSettingsType Type
{
    get { return EWSSettingsType.OnPremises; }
}
#endregion

#region CanConfigureNoScpLookup property (read-only)

/// <summary>
/// Indicates whether certain service connection point (SCP)-based lookups can be skipped
/// </summary>
public override bool CanConfigureNoScpLookup
{
    get { return true; }
}
#endregion

#region CurrentVersion property (read-only)

/// <summary>
/// Gets the current configuration version
/// </summary>
private static System.Version CurrentVersion
{
    get { return new System.Version(2, 0); }
}
#endregion

#endregion
#region SerialiseAttributes() method

/// <summary>
/// Serialises attributes to the specified XML writer
/// </summary>
/// <param name="writer">XML writer to serialise to</param>
protected override void SerialiseAttributes(XmlWriter writer)
{
    writer.WriteAttributeString(Constants.ATTRIBUTE_NAME_VERSION, _version);
    base.SerialiseAttributes(writer);
}
#endregion
#region Deserialise(xml) method

/// <summary>
/// Deserialises XML producing an on-premises settings object
/// </summary>
/// <param name="xml">XML string to deserialise</param>
/// <returns><see cref="OnPremisesSettings" /> object</returns>
public static OnPremisesSettings Deserialise(string xml)
{
    using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true))
    {
        return Deserialise(reader);
    }
}
#endregion
#region Deserialise(reader) method

/// <summary>
/// Deserialises XML producing an on-premises settings object
/// </summary>
/// <param name="reader">XML reader to deserialise from</param>
/// <returns><see cref="OnPremisesSettings" /> object</returns>
public static OnPremisesSettings Deserialise(XmlReader reader)
{
    Guard.NotNull("reader", reader);

    OnPremisesSettings settings = new OnPremisesSettings(false);
    settings.DeserialiseInstance(reader);
    return settings;
}
#endregion
#region DeserialiseInstance(reader) method

/// <summary>
/// Deserialises the configuration from an XML reader
/// </summary>
/// <param name="reader">XML reader</param>
protected override void DeserialiseInstance(XmlReader reader)
{
    _version = reader.GetVersionAttribute(Constants.ATTRIBUTE_NAME_VERSION, "1.0");
    base.DeserialiseInstance(reader);

    // If explicit values were not deserialised; but the version is that of the earlier version indicating there was no attribute in the serialised data, apply a default which is that we skip certain lookups.
    if (_version.Major == 1 && !this.HasSkippedLookups())
    {
        this.ApplyDefaultConfiguration();
    }

    _version = CurrentVersion;
}
#endregion
#region ApplyDefaultConfiguration() method

/// <summary>
/// Applies the default values corresponding to <see cref="CurrentVersion" /> to this object
/// </summary>
private void ApplyDefaultConfiguration()
{
    this.NoScpLookup = false;
    this.NoHttpRedirect = true;
    this.NoHttpsAutoDiscoverDomain = true;
    this.NoHttpsRootDomain = true;
    this.NoSrvLookup = true;
}
#endregion
#region HasSkippedLookups() method

/// <summary>
/// Indicates whether any lookups have been set to be skipped
/// </summary>
/// <returns>True if any lookups have been set to be skipped, false otherwise</returns>
private bool HasSkippedLookups()
{
    var skippedLookups = new bool[] { this.NoScpLookup, this.NoHttpRedirect, this.NoHttpsAutoDiscoverDomain, this.NoHttpsRootDomain, this.NoSrvLookup };
    return skippedLookups.Any(c => c == true);
}
#endregion
#region CloneImplementation() method

/// <summary>
/// Clones the underlying implementation
/// </summary>
/// <returns><see cref="EWSSettingsBase" /> instance</returns>
protected override EWSSettingsBase CloneImplementation()
{
    return Deserialise(this.Serialise("OnPremisesSettings"));
}
#endregion
    }
}
