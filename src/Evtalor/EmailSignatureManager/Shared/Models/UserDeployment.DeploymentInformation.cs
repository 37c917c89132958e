/*
 * Rebuilds a DeploymentInformation from its XML element. Deserialise copies the element at the
 * reader's position into an XmlDocument and reads each field from the child element of the same
 * name. Empty text becomes null, the account identifier goes through a three-way parse, and the
 * data source and rule-based flag fall back to the defaults passed in.
 */
using System;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
   public partial class UserDeployment
   {
      public partial class DeploymentInformation
      {
         /// <summary>
         /// Reads the element (current or old root name) at the reader's position, as written by Serialise; the reader
         /// is left on the element's end (or on the element when it is empty).
         /// </summary>
         internal static DeploymentInformation Deserialise(XmlReader reader)
         {
            var document = new XmlDocument();
            // Closing this subtree reader when the using block ends is what moves the outer reader
            // to the element's end tag.
            using (XmlReader subtree = reader.ReadSubtree())
            {
               document.Load(subtree);
            }

            XmlElement root = document.DocumentElement;
            // Gives null when the child element is absent and an empty string when it is present
            // but empty.
            string Text(string name) => root[name]?.InnerText;

            var information = new DeploymentInformation();
            information.StatusId = NullIfEmpty(Text(ELEMENT_NAME_STATUS_ID));
            information.StatusName = NullIfEmpty(Text(ELEMENT_NAME_STATUS_NAME));
            information.AccountDistinguishedName = NullIfEmpty(Text(ELEMENT_NAME_ACCOUNT_DISTINGUISHED_NAME));
            string identifier = Text(ELEMENT_NAME_ACCOUNT_IDENTIFIER);
            // Text that Guid.TryParse accepts is used as it is, a missing or blank value gives
            // Guid.Empty, and any other text is passed to Utilities.ConvertIdToGuid.
            information.AccountIdentifier = Guid.TryParse(identifier, out Guid guid) ? guid
               : string.IsNullOrWhiteSpace(identifier) ? Guid.Empty : Utilities.ConvertIdToGuid(identifier);
            information.AccountEmailAddress = NullIfEmpty(Text(ELEMENT_NAME_ACCOUNT_EMAIL_ADDRESS));
            // The default passed in is DeploymentDataSource.Unknown.
            information.DeploymentDataSource = Text(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE).DeserialiseCaseInsensitive(DeploymentDataSource.Unknown);
            information.DeploymentDataSourceId = NullIfEmpty(Text(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_ID));
            information.DeploymentDataSourceName = NullIfEmpty(Text(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_NAME));
            information.DeploymentDataSourceRuleBased = Text(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_RULE_BASED).DeserialiseToBoolean(false);

            return information;
         }

         /// <summary>
         /// Makes an absent element and an empty one both read as null; whitespace-only text is
         /// kept.
         /// </summary>
         private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;
      }
   }
}
