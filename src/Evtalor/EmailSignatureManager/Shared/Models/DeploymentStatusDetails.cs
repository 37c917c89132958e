/*
 * Holds one deployment source's outcome for a user (result, text, time, executable path and
 * version) and converts it to and from a Details XML element. Every property setter raises
 * IsChanged only when its value really differs, and MarkUnchanged clears it. SetAfterDeployment
 * and CopyTo both go through SetProperties, so they raise the flag the same way direct property
 * sets do. Serialise writes nothing until WhenDeployed is set. Deserialise parses the text and
 * hands the root element to the element-level overload, then applies any date the caller keeps
 * outside the XML.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.Common.Singleton;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class DeploymentStatusDetails
    {
        /// <summary>
        /// Serialise writes these names, so each one is part of the stored XML format, and renaming
        /// one changes what is written.
        /// </summary>
        internal const string XML_ELEMENT_NAME_ROOT = "Details";
        internal const string XML_ATTRIBUTE_NAME_SOURCE = "Source";
        private const string XML_ELEMENT_NAME_TEXT = "Text";
        private const string XML_ELEMENT_NAME_RESULT = "Result";
        private const string XML_ELEMENT_NAME_WHEN_DEPLOYED = "WhenDeployed";
        private const string XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME = "ExecutableFullFileName";
        private const string XML_ELEMENT_NAME_EXECUTABLE_VERSION = "ExecutableVersion";

        /// <summary>
        /// Names for deployment sources; members marked Obsolete raise a compiler warning on use,
        /// and their messages name the replacement where there is one.
        /// </summary>
        internal const string SOURCE_NAME_SERVICE = "Service";
        [Obsolete("Signature generation is now combined complete with deployment and recorded as such")]
        internal const string SOURCE_NAME_SIGNATURE_GENERATION = "Generation";
        [Obsolete("The sign.exe deployment tool has been retired")]
        internal const string SOURCE_NAME_SIGN_EXE = "sign.exe";
        [Obsolete("Use 'SOURCE_NAME_SERVICE' instead")]
        internal const string SOURCE_NAME_SIGNSERV_EXE = "signserv.exe";
        internal const string SOURCE_NAME_AGENT = "Agent";
        [Obsolete("Use 'SOURCE_NAME_AGENT' instead")]
        internal const string SOURCE_NAME_SIGN_AGENT = "SignAgent";
        internal const string SOURCE_NAME_SIGNATURE_INJECTION = "Injection";

        /// <summary>
        /// Holds the outcome of one deployment source for a user, and records whether any value has
        /// changed since it was loaded.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private string mText;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private DeploymentStatusResult mResult;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private DateTime mWhenDeployed = DateTime.MinValue;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private string mExecutableFullFileName;
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Version mExecutableVersion;

        /// <summary>
        /// A new object has the default result, no text, no executable details, is never deployed
        /// and starts unchanged; Source is fixed here and has no public way to change it.
        /// </summary>
        internal DeploymentStatusDetails(DeploymentStatusDetailsSource source)
        {
            Source = source;
            MarkUnchanged();
        }

        /// <summary>
        /// Returns null when nothing was written, which happens whenever WhenDeployed was never
        /// set.
        /// </summary>
        internal string Serialise(bool includeWhenDeployed)
        {
            var stringBuilder = new StringBuilder();

            using (var writer = XmlSerialisationUtilities.GetXmlWriter(stringBuilder, false, Encoding.Unicode, false))
            {
                Serialise(writer, includeWhenDeployed);
            }

            if (stringBuilder.Length > 0)
            {
                return stringBuilder.ToString();
            }

            return null;
        }

        /// <summary>
        /// Writes nothing for details that were never deployed, so readers must allow the element
        /// to be absent.
        /// </summary>
        internal void Serialise(XmlWriter writer, bool includeWhenDeployed)
        {
            if (WhenDeployed != DateTime.MinValue)
            {
                writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
                writer.WriteAttributeString(XML_ATTRIBUTE_NAME_SOURCE, Source);
                writer.WriteElementString(XML_ELEMENT_NAME_TEXT, Text);
                writer.WriteElementString(XML_ELEMENT_NAME_RESULT, Result);

                // Leaving the date out relies on the caller storing it elsewhere and passing it
                // back through Deserialise's whenDeployed argument. Otherwise the loaded details
                // would read as never deployed unless the XML carries a date.
                if (includeWhenDeployed)
                {
                    writer.WriteElementString(XML_ELEMENT_NAME_WHEN_DEPLOYED, WhenDeployed, false);
                }

                writer.WriteElementString(XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME, ExecutableFullFileName, true);
                writer.WriteElementString(XML_ELEMENT_NAME_EXECUTABLE_VERSION, ExecutableVersion);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A non-minimum whenDeployed overrides any date held in the XML, letting callers store the
        /// date outside the XML.
        /// </summary>
        internal static DeploymentStatusDetails Deserialise(string xml, DateTime whenDeployed, DeploymentStatusDetailsSource source)
        {
            // LoadXml throws on malformed XML, so a damaged stored string fails here before any
            // details are built.
            var doc = new XmlDocument();
            doc.LoadXml(xml);

            var details = Deserialise(doc.DocumentElement, source);

            // The override is applied after loading, so it marks the details changed.
            if (whenDeployed != DateTime.MinValue)
            {
                details.WhenDeployed = whenDeployed;
            }

            return details;
        }

        /// <summary>
        /// After this, only a later property set that alters a value raises IsChanged again.
        /// </summary>
        internal void MarkUnchanged()
        {
            IsChanged = false;
        }

        /// <summary>
        /// Stamps the current time and the running executable's path and version.
        /// </summary>
        public void SetAfterDeployment(DeploymentStatusResult result, string text)
        {
            // The time is local (DateTime.Now), which matches IsOutOfDate, as that also measures
            // age from DateTime.Now.
            SetProperties(result, text, DateTime.Now, ApplicationDetails.ExecutableFullFileName, ApplicationDetails.ExecutableVersion);
        }

        /// <summary>
        /// Because each assignment goes through its setter, setting the same five values again
        /// leaves IsChanged as it was. The method returns this so calls can be chained.
        /// </summary>
        public DeploymentStatusDetails SetProperties(
            DeploymentStatusResult result,
            string text,
            DateTime whenDeployed,
            string executableFullFileName,
            Version executableVersion)
        {
            Result = result;
            Text = text;
            WhenDeployed = whenDeployed;
            ExecutableFullFileName = executableFullFileName;
            ExecutableVersion = executableVersion;

            return this;
        }

        /// <summary>
        /// Copies unconditionally and requires matching sources.
        /// </summary>
        public bool CopyTo(DeploymentStatusDetails target)
        {
            return CopyTo(target, false);
        }

        /// <summary>
        /// Requires matching sources; validateIsNewer is passed through unchanged.
        /// </summary>
        public bool CopyTo(DeploymentStatusDetails target, bool validateIsNewer)
        {
            return CopyTo(target, validateIsNewer, false);
        }

        /// <summary>
        /// With validateIsNewer the copy is made only when the target was never deployed or this
        /// one is the same age or newer; the return value says whether it copied.
        /// </summary>
        internal bool CopyTo(DeploymentStatusDetails target, bool validateIsNewer, bool allowSourceMismatch)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            // Details from different sources are not mixed unless the caller asks for it.
            if (!allowSourceMismatch && target.Source != Source)
            {
                throw new ArgumentException("The source of the target does not match this object", nameof(target));
            }

            var copyAllowed = false;

            if (validateIsNewer)
            {
                // For example, if the target was deployed at 10:00 and this one at 09:00, nothing
                // is copied and false is returned. Equal times copy. A never-deployed target
                // always accepts the copy, even from details that were never deployed either.
                copyAllowed = target.WhenDeployed == DateTime.MinValue || WhenDeployed >= target.WhenDeployed;
            }
            else
            {
                copyAllowed = true;
            }

            if (copyAllowed)
            {
                // Source is not part of the copy, so with allowSourceMismatch the target keeps its
                // own source.
                target.SetProperties(Result, Text, WhenDeployed, ExecutableFullFileName, ExecutableVersion);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Written as the Source attribute of the Details element.
        /// </summary>
        public DeploymentStatusDetailsSource Source { get; private set; }

        public string Text
        {
            [DebuggerStepThrough]
            get { return mText; }
            // Each setter marks the object changed only when the value really differs; Version and
            // string are compared by value.
            set
            {
                if (mText != value)
                {
                    mText = value;
                    IsChanged = true;
                }
            }
        }

        public DeploymentStatusResult Result
        {
            [DebuggerStepThrough]
            get { return mResult; }
            set
            {
                if (mResult != value)
                {
                    mResult = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime WhenDeployed
        {
            [DebuggerStepThrough]
            get { return mWhenDeployed; }
            set
            {
                if (mWhenDeployed != value)
                {
                    mWhenDeployed = value;
                    IsChanged = true;
                }
            }
        }

        public string ExecutableFullFileName
        {
            [DebuggerStepThrough]
            get { return mExecutableFullFileName; }
            set
            {
                if (mExecutableFullFileName != value)
                {
                    mExecutableFullFileName = value;
                    IsChanged = true;
                }
            }
        }

        public Version ExecutableVersion
        {
            [DebuggerStepThrough]
            get { return mExecutableVersion; }
            set
            {
                if (mExecutableVersion != value)
                {
                    mExecutableVersion = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Only the property setters raise this flag, and only the constructor and MarkUnchanged
        /// clear it.
        /// </summary>
        public bool IsChanged { get; private set; }
    }
}
