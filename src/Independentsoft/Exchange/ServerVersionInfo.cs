using System;

namespace Independentsoft.Exchange
{
    /// <summary>  
    /// This element contains information about the version of Exchange used to create the item.  
    /// </summary>  
    public class ServerVersionInfo
    {
        private int majorVersion;
        private int minorVersion;
        private int majorBuildNumber;
        private int minorBuildNumber;
        private string version;

        internal ServerVersionInfo()
        {

        }

        internal ServerVersionInfo(int majorVersion, int minorVersion, int majorBuildNumber, int minorBuildNumber, string version)
        {
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            this.majorBuildNumber = majorBuildNumber;
            this.minorBuildNumber = minorBuildNumber;
            this.version = version;
        }

        internal ServerVersionInfo(System.Xml.XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(System.Xml.XmlTextReader reader)
        {
            // Reads the attributes first, while the reader is still positioned on the
            // ServerVersionInfo start element. Once the loop below moves the reader, those
            // attributes are no longer available.
            version = reader.GetAttribute("Version");

            string majorVersionValue = reader.GetAttribute("MajorVersion");
            string minorVersionValue = reader.GetAttribute("MinorVersion");
            string majorBuildNumberValue = reader.GetAttribute("MajorBuildNumber");
            string minorBuildNumberValue = reader.GetAttribute("MinorBuildNumber");

            // A missing or empty attribute leaves the number at zero. Non-numeric text makes
            // Int32.Parse throw.
            if (majorVersionValue != null && majorVersionValue.Length > 0)
            {
                this.majorVersion = Int32.Parse(majorVersionValue);
            }

            if (minorVersionValue != null && minorVersionValue.Length > 0)
            {
                this.minorVersion = Int32.Parse(minorVersionValue);
            }

            if (majorBuildNumberValue != null && majorBuildNumberValue.Length > 0)
            {
                this.majorBuildNumber = Int32.Parse(majorBuildNumberValue);
            }

            if (minorBuildNumberValue != null && minorBuildNumberValue.Length > 0)
            {
                this.minorBuildNumber = Int32.Parse(minorBuildNumberValue);
            }

            // Skips any child content until the end of ServerVersionInfo, or stops at once if the
            // element is empty. The reader is left on that node for the caller.
            while (true)
            {
                if (reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
                    (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>  
        /// The major release version of Exchange on which the item was created.  
        /// </summary>  
        public int MajorVersion
        {
            get { return majorVersion; }
        }

        /// <summary>  
        /// The minor release version of Exchange on which the item was created.  
        /// </summary>  
        public int MinorVersion
        {
            get { return minorVersion; }
        }

        /// <summary>  
        /// The major build number of the server on which the item was created.  
        /// </summary>  
        public int MajorBuildNumber
        {
            get { return majorBuildNumber; }
        }

        /// <summary>  
        /// The minor build number of the server on which the item was created.  
        /// </summary>  
        public int MinorBuildNumber
        {
            get { return minorBuildNumber; }
        }

        /// <summary>  
        /// The returned version of the server.  
        /// </summary>  
        public string Version
        {
            get { return version; }
        }
    }
}
