namespace Evtalor.EmailSignatureManager.Shared.Models
{
   using Enumerations;
   using System;
   using System.Xml;

   public partial class DeploymentStatus
   {
      /// <summary>
      /// Reads the form written by <see cref="Serialise()"/> (as kept in a status file).
      /// </summary>
      internal static DeploymentStatus Deserialise(string xml)
      {
         var document = new XmlDocument();
         document.LoadXml(xml);
         XmlElement root = document.DocumentElement;

         string Text(string name) => root[name]?.InnerText;

         var status = new DeploymentStatus();
         status.Id = Text(Constants.XML_ELEMENT_NAME_ID);
         status.Name = Text(Constants.XML_ELEMENT_NAME_NAME);
         status.EmailAddress = Text(Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS);
         status.ModifiedDateTime = Text(Constants.XML_ELEMENT_NAME_MODIFIED_DATE_TIME).DeserialiseToDateTime(DateTimeKind.Local, DateTime.MinValue);
         status.Active = Text(Constants.XML_ELEMENT_NAME_ACTIVE).DeserialiseToBoolean(true);

         DeploymentStatusResult result = Text(Constants.XML_ELEMENT_NAME_OVERALL_RESULT).DeserialiseCaseInsensitive(DeploymentStatusResult.Error);
         status.Populate(Text(Constants.XML_ELEMENT_NAME_STATUS), Text(Constants.XML_ELEMENT_NAME_DATA), result);
         status.MarkUnchanged();

         return status;
      }
   }

   public partial class DeploymentStatusDetails
   {
      /// <summary>
      /// Reads a Details element as written by <see cref="Serialise(XmlWriter, bool)"/>; the source is the caller's
      /// (older statuses name it differently in the Source attribute).
      /// </summary>
      internal static DeploymentStatusDetails Deserialise(XmlNode node, DeploymentStatusDetailsSource source)
      {
         if (node == null) throw new ArgumentNullException(nameof(node));

         string Text(string name) => node[name]?.InnerText;

         var details = new DeploymentStatusDetails(source);
         details.Text = Text(XML_ELEMENT_NAME_TEXT);
         details.Result = Text(XML_ELEMENT_NAME_RESULT).DeserialiseCaseInsensitive(DeploymentStatusResult.Error);
         details.WhenDeployed = Text(XML_ELEMENT_NAME_WHEN_DEPLOYED).DeserialiseToDateTime(DateTimeKind.Local, DateTime.MinValue);
         details.ExecutableFullFileName = Text(XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME);
         details.ExecutableVersion = Version.TryParse(Text(XML_ELEMENT_NAME_EXECUTABLE_VERSION), out Version version) ? version : null;
         details.MarkUnchanged();

         return details;
      }

      /// <summary>
      /// Gives details that carry no executable version the one supplied, or (when none is supplied) the version of
      /// the executable they name, when that file can be read. Returns this instance.
      /// </summary>
      internal DeploymentStatusDetails TrySetVersion(Version version)
      {
         if (ExecutableVersion == null)
         {
            if (version == null && !string.IsNullOrWhiteSpace(ExecutableFullFileName) && System.IO.File.Exists(ExecutableFullFileName))
            {
               Version.TryParse(System.Diagnostics.FileVersionInfo.GetVersionInfo(ExecutableFullFileName).FileVersion, out version);
            }

            if (version != null)
            {
               ExecutableVersion = version;
            }
         }

         return this;
      }
   }
}
