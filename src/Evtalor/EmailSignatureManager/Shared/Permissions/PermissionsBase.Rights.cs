/*
 * Sets each of the fourteen permission flags from one rights XML element. The reader's content is
 * loaded into an XmlDocument, and each right is read from the child element of that name, with
 * false as the default.
 */
using System;
using System.Xml;

namespace Evtalor.EmailSignatureManager.Shared.Permissions
{
    public abstract partial class PermissionsBase
    {
        /// <summary>
        /// Reads the rights element written by SerialiseRights; a right that is missing is not granted.
        /// </summary>
        protected void DerialiseRights(XmlReader reader)
        {
            var document = new XmlDocument();
            document.Load(reader);
            XmlElement root = document.DocumentElement;

            // The null checks on root and on the child make a document with no root element, and
            // any absent right, read as false; for example, with no EditSignatures element,
            // EditSignatures becomes false.
            bool Right(string name) => (root?[name]?.InnerText).DeserialiseToBoolean(false);

            EditSignatures = Right(XML_ELEMENT_NAME_EDIT_SIGNATURES);
            EditDisclaimers = Right(XML_ELEMENT_NAME_EDIT_DISCLAIMERS);
            EditCampaigns = Right(XML_ELEMENT_NAME_EDIT_CAMPAIGNS);
            EditStationery = Right(XML_ELEMENT_NAME_EDIT_STATIONERY);
            ManageDeployment = Right(XML_ELEMENT_NAME_MANAGE_DEPLOYMENT);
            ManageEnvironmentConfiguration = Right(XML_ELEMENT_NAME_MANAGE_ENVIRONMENT_CONFIGURATION);
            ManageDomainConfiguration = Right(XML_ELEMENT_NAME_MANAGE_DOMAIN_CONFIGURATION);
            ManageDeploymentOptions = Right(XML_ELEMENT_NAME_MANAGE_DEPLOYMENT_OPTIONS);
            ConfigureMobileDeviceSignatures = Right(XML_ELEMENT_NAME_CONFIGURE_MOBILE_DEVICE_SIGNATURES);
            ConfigureDataSources = Right(XML_ELEMENT_NAME_CONFIGURE_DATA_SOURCES);
            ConfigureSettingsDatabase = Right(XML_ELEMENT_NAME_CONFIGURE_SETTINGS_DATABASE);
            ConfigureAccessControl = Right(XML_ELEMENT_NAME_CONFIGURE_ACCESS_CONTROL);
            ImportDatabase = Right(XML_ELEMENT_NAME_IMPORT_DATABASE);
            ChangeLicence = Right(XML_ELEMENT_NAME_CHANGE_LICENCE);
        }
    }
}
