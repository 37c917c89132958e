using System;
using System.Linq;
using System.Text;

using System.DirectoryServices;
using System.Xml;

using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
	/// <summary>
	/// Encapsulates a set of configuration settings that control the search algorithm used when searching Active Directory
	/// </summary>
	public class ADSearchConfiguration
	{
		/// <summary>
		/// Defines the mode for this configuration object
		/// </summary>
        public enum QueryMode
		{
			/// <summary>
			/// Searches the domain locally using it's own LDAP server
			/// </summary>
            [SerialisableEnum("LDAP")]
			LDAP = 0,
			/// <summary>
            /// Searches the Global Catalog
			/// </summary>
            [SerialisableEnum("GC")]
            GlobalCatalog = 1,
			/// <summary>
			/// Searches a specific location within Active Directory
			/// </summary>
            [SerialisableEnum("Custom")]
            Custom = 2,
            /// <summary>
            /// Queries AD to generate a list of all known domains and calls searches all the domains in turn
            /// </summary>
            [SerialisableEnum("QAKD")]
            QueryAllKnownDomains = 3,
            // The name the Exchange code (016) uses.
            AllDomains = QueryAllKnownDomains
		}

        /// <summary>
        /// Used to control how to convert a domain name into an active directory root path, when the full LDAP pathname of the root
        /// has been determined for searching
        /// </summary>
        public enum ConvertDomainNameMode
        {
            /// <summary>
            /// Used to convert the source name into the distinguished name of the domain root
            /// </summary>
            ConvertToDefaultNamingContext,

            /// <summary>
            /// Used to convert the source name into the distinguished name of the configuration naming context
            /// </summary>
            ConvertToConfigurationNamingContext,

            /// <summary>
            /// Used to resolve the source name using the local active directory domain cache; unresolvable domains will throw
            /// and exception
            /// </summary>
            Resolve,

            /// <summary>
            /// Uses the domain name as is, without modification
            /// </summary>
            DoNotChange
        }

		/// <summary>
		/// These shared instances are built during type initialisation, so each copies
		/// DefaultTimeout as it stands then, which is null, and later changes to DefaultTimeout do
		/// not reach them. Timeout has a public setter, so setting it on a shared instance changes
		/// it for every caller.
		/// </summary>
		public static readonly ADSearchConfiguration LDAP = new ADSearchConfiguration( ADSearchConfiguration.QueryMode.LDAP );

		public static readonly ADSearchConfiguration GlobalCatalog = new ADSearchConfiguration( ADSearchConfiguration.QueryMode.GlobalCatalog );

        public static readonly ADSearchConfiguration QueryAllKnownDomains = new ADSearchConfiguration( ADSearchConfiguration.QueryMode.QueryAllKnownDomains );

        /// <summary>
        /// Creates a new ADSearchConfiguration object with the specified query mode and no custom root path
        /// </summary>
        /// <param name="mode">The initial query mode</param>
        /// <param name="useSSL">The SSL configuration</param>
        /// <param name="customRoot">The custom root path used for custom query mode</param>
        public ADSearchConfiguration( QueryMode mode, bool useSSL = false, string customRoot = null )
        {
            // Mode, UseSSL and CustomRoot can only be set here or by Deserialise, so an instance's
            // search target does not change once it has been handed out.
            this.Mode = mode;
            this.UseSSL = useSSL;

            this.CustomRoot = customRoot;

            // The default is copied, not referenced, so changing DefaultTimeout afterwards leaves
            // existing instances as they are.
            this.Timeout = DefaultTimeout;
        }

        /// <summary>
        /// Creates a new ADSearchConfiguration object for custom query mode, with the specified custom root path.  Equivalent to 
        /// calling the standard constructor ADSearchConfiguration( ADSearchConfiguration.QueryMode.Custom, customRoot )
        /// </summary>
        /// <param name="customRoot">The custom root path used for custom query mode</param>
        public ADSearchConfiguration( string customRoot )
            : this( ADSearchConfiguration.QueryMode.Custom, false, customRoot )
        {
        }

        /// <summary>
        /// Returns the query mode associated with this configuration object
        /// </summary>
        public ADSearchConfiguration.QueryMode Mode { get; private set; }

		/// <summary>
		/// Indicates whether this configuration instructs the use of an SSL connection, only applicable in "Global Catalog" or "Custom" mode
		/// Note that the actual secure port used by LDAP is 636, but in this instance it instructs the searching algorithm to use the native port
		/// for global catalog callouts, which is port 3269
		/// </summary>
		public bool UseSSL { get; private set; }

        private string _customRoot;
        /// <summary>
        /// Returns the custom root path string to be used when "Custom" mode is being used
        /// </summary>
        public string CustomRoot
        {
            get
            {
                return _customRoot;
            }
            private set
            {
                // Blank or whitespace-only input is stored as null, so later checks only need to
                // handle one empty state.
                if ( value.IsNullOrWhiteSpace() )
                {
                    _customRoot = null;
                }
                else
                {
                    if ( value.StartsWith( "LDAP://", StringComparison.OrdinalIgnoreCase ) )
                    {
                        _customRoot = "LDAP://" + value.Substring( "LDAP://".Length );
                    }
                    else if ( value.StartsWith( "GC://", StringComparison.OrdinalIgnoreCase ) )
                    {
                        _customRoot = "GC://" + value.Substring( "GC://".Length );
                    }
                    else
                    {
                        _customRoot = value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the search timeout value
        /// </summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// Returns the default search timeout value
        /// </summary>
        public static TimeSpan? DefaultTimeout { get; set; }

        /// <summary>
        /// The mode decides how the domain name is converted. Global Catalog resolves the name,
        /// Custom keeps the custom root untouched, and LDAP, like any other mode, converts the name
        /// to the default naming context.
        /// </summary>
        internal string GetRootPath( string domainName, AuditedBlock auditedBlock )
        {
            if ( this.Mode == QueryMode.GlobalCatalog )
            {
                return GetRootPath( domainName, ConvertDomainNameMode.Resolve, auditedBlock );
            }
            else if ( this.Mode == QueryMode.Custom )
            {
                return GetRootPath( domainName, ConvertDomainNameMode.DoNotChange, auditedBlock );
            }
            else
            {
                return GetRootPath( domainName, ConvertDomainNameMode.ConvertToDefaultNamingContext, auditedBlock );
            }
        }

        /// <summary>
        /// In every mode except Custom, domainName is the input. In Custom mode, domainName is
        /// ignored and only the domain part of CustomRoot is converted.
        /// </summary>
        internal string GetRootPath( string domainName, ConvertDomainNameMode convertMode, AuditedBlock auditedBlock )
        {
            string toReturn = null;

            if ( this.Mode == QueryMode.LDAP )
            {
                if ( convertMode == ConvertDomainNameMode.ConvertToDefaultNamingContext )
                {
                    string defaultNamingContext = ActiveDirectoryUtilities.GetDefaultNamingContext( domainName, auditedBlock );
                    toReturn = "LDAP://" + defaultNamingContext;
                }
                else if ( convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext )
                {
                    string defaultNamingContext = ActiveDirectoryUtilities.GetConfigurationNamingContext( domainName, auditedBlock );
                    toReturn = "LDAP://" + defaultNamingContext;
                }
                else if ( convertMode == ConvertDomainNameMode.Resolve )
                {
                    string resolvedDomainName = ActiveDirectoryUtilities.GetResolvedDomainName( domainName, false );
                    toReturn = "LDAP://" + resolvedDomainName;
                }
                else
                {
                    toReturn = "LDAP://" + domainName;
                }
            }
            else if ( this.Mode == QueryMode.GlobalCatalog )
            {
                // Handle explicit override
                string domainNameToUse = domainName;

                // A Global Catalog path cannot be aimed at the default naming context, so that
                // combination is rejected rather than quietly given a different root.
                if ( convertMode == ConvertDomainNameMode.ConvertToDefaultNamingContext )
                {
                    throw new ApplicationException( "Cannot query the Global Catalog using the Default Naming Context" );
                }
                else if ( convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext )
                {
                    domainNameToUse = ActiveDirectoryUtilities.GetConfigurationNamingContext( domainNameToUse, auditedBlock );
                }
                else if ( convertMode == ConvertDomainNameMode.Resolve
                    && !domainNameToUse.IsNullOrWhiteSpace() )
                {
                    // Resolve only applies to a non-blank name. A blank name falls through to the
                    // next branch and uses the current user's domain.
                    domainNameToUse = ActiveDirectoryUtilities.GetResolvedDomainName( domainNameToUse, false );
                }
                else if ( domainNameToUse.IsNullOrWhiteSpace() )
                {
                    // No domain name specified
                    domainNameToUse = ActiveDirectoryUtilities.CurrentUserDomainName;
                }

                // This must use GC
                if (this.UseSSL)
                {
                    if ( convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext )
                    {
                        // The port belongs to the server, so the naming context follows it as the path
                        string serverName = domainName.IsNullOrWhiteSpace() ? ActiveDirectoryUtilities.CurrentUserDomainName : domainName;
                        toReturn = "GC://" + serverName + ":3269/" + domainNameToUse;
                    }
                    else
                    {
                        toReturn = "GC://" + domainNameToUse + ":3269";
                    }
                }
                else
                {
                    toReturn = "GC://" + domainNameToUse;
                }
            }
            else if ( this.Mode == QueryMode.Custom )
            {
                if ( this.CustomRoot.IsNullOrWhiteSpace() )
                {
                    // Custom mode has no fallback root, so a missing CustomRoot stops the search
                    // here instead of producing an empty path.
                    throw new NullReferenceException( "The Custom Root has not been specified" );
                }
                toReturn = this.CustomRoot;

                // Without a "://" scheme, or with DoNotChange, the custom root is returned exactly
                // as stored.
                int protocolIndex = toReturn.IndexOf( "://", StringComparison.OrdinalIgnoreCase );

                // Is the protocol prefixed?
                if ( convertMode != ConvertDomainNameMode.DoNotChange
                    && protocolIndex != -1 )
                {
                    string resolvedDomainName = null;

                    // Where does the path start?  "DC=" indicates the default naming context is specified, "," indicates
                    // a container within the domain has been specified, otherwise we assume it's just the domain name
                    string remainder = toReturn.Substring( protocolIndex + "://".Length );

                    // Is there a port specified?
                    if ( remainder.Contains( ":" ) )
                    {
                        remainder = remainder.Substring( 0, remainder.IndexOf( ":" ) );
                    }

                    // Trim off any trailing path
                    if ( remainder.Contains( "/" ) )
                    {
                        remainder = remainder.Substring( 0, remainder.IndexOf( "/" ) );
                    }

                    // Checking for a leading "DC=" must come before the ",DC=" check, because a
                    // domain root such as "DC=a,DC=b" also contains ",DC=" and would otherwise be
                    // treated as a container.
                    if ( remainder.StartsWith( "DC=", StringComparison.OrdinalIgnoreCase ) ) // Default naming context specified
                    {
                        string defaultNamingContext = remainder;

                        if ( auditedBlock != null )
                        {
                            auditedBlock.WriteLine( "Custom root '{0}' specifies the default naming context", this.CustomRoot );
                        }
                        
                        // The root is already the default naming context, so null means no
                        // replacement and the custom root is returned unchanged.
                        if ( convertMode == ConvertDomainNameMode.ConvertToDefaultNamingContext )
                        {
                            // Nothing to do
                            defaultNamingContext = null;
                        }
                        else if ( convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext)
                        {
                            string rootDomainName = ActiveDirectoryUtilities.GetDomainNameFromDefaultNamingContext( defaultNamingContext );
                            defaultNamingContext = ActiveDirectoryUtilities.GetConfigurationNamingContext( rootDomainName, auditedBlock );
                        }
                        else if ( convertMode == ConvertDomainNameMode.Resolve )
                        {
                            string rootDomainName = ActiveDirectoryUtilities.GetDomainNameFromDefaultNamingContext( defaultNamingContext );
                            defaultNamingContext = ActiveDirectoryUtilities.GetResolvedDomainName( rootDomainName, false );
                        }
                        
                        // In DoNotChange mode defaultNamingContext still holds remainder. The
                        // equality check below then stops any splice.
                        if ( defaultNamingContext != null )
                        {
                            resolvedDomainName = defaultNamingContext;
                        }
                    }
                    else if ( remainder.Contains( ",DC=", StringComparison.OrdinalIgnoreCase ) ) // Container within a domain
                    {
                        if ( auditedBlock != null )
                        {
                            auditedBlock.WriteLine( "Custom root '{0}' specifies a container within a domain", this.CustomRoot );
                        }
                        string defaultNamingContext;

                        if ( convertMode == ConvertDomainNameMode.ConvertToDefaultNamingContext )
                        {
                            string rootDomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName( remainder );
                            defaultNamingContext = ActiveDirectoryUtilities.GetDefaultNamingContext( rootDomainName, auditedBlock );

                            resolvedDomainName = defaultNamingContext;
                        }
                        else
                        {
                            string rootDomainName;

                            if (convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext)
                            {
                                rootDomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName( remainder );
                                resolvedDomainName = ActiveDirectoryUtilities.GetConfigurationNamingContext( rootDomainName, auditedBlock );
                            }
                            else
                            {
                                rootDomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName( remainder );
                                resolvedDomainName = ActiveDirectoryUtilities.GetResolvedDomainName( rootDomainName, false );
                            }
                        }
                    }
                    else // Just a domain name
                    {
                        // A remainder with no "DC=" part is treated as a plain domain or server
                        // name and is passed to the lookups as is.
                        if ( auditedBlock != null )
                        {
                            auditedBlock.WriteLine( "Custom root '{0}' specifies domain name", this.CustomRoot );
                        }
                        if ( convertMode == ConvertDomainNameMode.ConvertToDefaultNamingContext )
                        {
                            resolvedDomainName = ActiveDirectoryUtilities.GetDefaultNamingContext( remainder, auditedBlock );
                        }
                        else if ( convertMode == ConvertDomainNameMode.ConvertToConfigurationNamingContext )
                        {
                            resolvedDomainName = ActiveDirectoryUtilities.GetConfigurationNamingContext( remainder, auditedBlock );
                        }
                        else if ( convertMode == ConvertDomainNameMode.Resolve )
                        {
                            resolvedDomainName = ActiveDirectoryUtilities.GetResolvedDomainName( remainder, false );
                        }
                    }

                    // If any resolved domain name was defined
                    if ( resolvedDomainName != null
                        && !remainder.Equals( resolvedDomainName ) )
                    {
                        // Get the protocol prefix and append with the resolved domain name
                        string prefix = toReturn.Substring( 0, protocolIndex + "://".Length );
                        string suffix = toReturn.Substring(
                            protocolIndex
                                + "://".Length
                                + remainder.Length );
                        toReturn = prefix + resolvedDomainName + suffix;
                    }
                }
            }
            else if ( this.Mode == QueryMode.QueryAllKnownDomains )
            {
                // This mode searches each domain in turn and has no single root, so callers must
                // build per-domain paths with another mode.
                throw new ApplicationException( "Unable to build root path for the 'Query All Known Domains' mode" );
            }
            else
            {
                throw new ApplicationException( "Unable to determine the root path from the configuration of this object" );
            }

            // Logging is optional. A null auditedBlock only skips the messages and never changes
            // the returned path.
            if (auditedBlock != null)
            {
                if ( this.Mode == QueryMode.Custom )
                {
                    auditedBlock.WriteLine( "Querying Active Directory using custom root path '{0}'", toReturn );
                }
                else
                {
                    auditedBlock.WriteLine( "Querying Active Directory using root path '{0}'", toReturn );
                }
            }
            
            return toReturn;
        }

		private static class Constants
		{
			public const string XML_ELEMENT_NAME_CONFIGURATION = "Configuration";
			public const string XML_ELEMENT_NAME_QUERY_MODE = "QueryMode";
			public const string XML_ELEMENT_NAME_USE_SSL = "UseSSL";
            public const string XML_ELEMENT_NAME_CUSTOM_ROOT = "CustomRoot";
		}

		/// <summary>
		/// Deserialises a new instance of the ADSearchConfiguration class using XML initialisation data
		/// </summary>
		/// <param name="xml">The XML configuration data</param>
		/// <param name="returnDefaultIfNotDefined">Indicates whether to return a default configuration object if the configuration xml data is empty; if true, the default will be an LDAP configuration object</param>
		/// <returns>An initialised instance of an ADSearchConfiguration object</returns>
        public static ADSearchConfiguration Deserialise( string xml, bool returnDefaultIfNotDefined = true )
		{
            // With blank XML and returnDefaultIfNotDefined set to false, the result is null, so
            // callers must handle a null return.
            ADSearchConfiguration configurationToReturn = null;

            if ( !xml.IsNullOrWhiteSpace() )
            {
                using ( XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString( xml, true ) )
                {
                    // The reader is disposed when this returns, so the string overload owns the
                    // reader it creates.
                    configurationToReturn = Deserialise( reader );
                }
            }
            else if ( returnDefaultIfNotDefined )
            {
                configurationToReturn = new ADSearchConfiguration( QueryMode.LDAP );
            }

            return configurationToReturn;
		}

		/// <summary>
		/// Deserialises a new instance of the ADSearchConfiguration class using initialisation data contained by the provided XmlReader
		/// </summary>
        /// <param name="reader">The XmlReader containing the XML configuration data for this object</param>
		/// <returns>An initialised instance of an ADSearchConfiguration object</returns>
        public static ADSearchConfiguration Deserialise( XmlReader reader )
		{
            Guard.NotNull( "reader", reader );

            // Parsing starts from an LDAP configuration, so any element missing from the XML keeps
            // that default. Timeout is not part of the XML and always takes DefaultTimeout.
            ADSearchConfiguration configurationToReturn = new ADSearchConfiguration( QueryMode.LDAP );

            bool read = reader.Read();
            // The depth of the first node marks the scope. Reading stops once the reader moves
            // above it, so a caller's reader positioned inside a larger document is not read past
            // this element's siblings.
            int depth = reader.Depth;

            while ( read && reader.Depth >= depth )
            {
                bool readNext = false;

                if ( reader.NodeType == XmlNodeType.Element )
                {
                    // ReadElementContentAsString already moves the reader past the element.
                    // Calling Read again would skip the next node.
                    readNext = true;

                    switch ( reader.Name )
                    {
                        case Constants.XML_ELEMENT_NAME_QUERY_MODE:
                        {
                            string readString = reader.ReadElementContentAsString();
                            // An unrecognised mode value falls back to LDAP rather than failing.
                            configurationToReturn.Mode = readString.Deserialise<QueryMode>( QueryMode.LDAP );
                        }
                        break;

                        case Constants.XML_ELEMENT_NAME_USE_SSL:
                        {
                            string readString = reader.ReadElementContentAsString();
                            configurationToReturn.UseSSL = readString.DeserialiseToBoolean( false );
                        }
                        break;

                        case Constants.XML_ELEMENT_NAME_CUSTOM_ROOT:
                        {
                            // This goes through the CustomRoot setter, so whitespace becomes null
                            // and the scheme casing is normalised, just as in the constructor.
                            configurationToReturn.CustomRoot = reader.ReadElementContentAsString();
                            break;
                        }

                        default:
                        {
                            // Unknown elements are stepped into by a plain Read. Their child nodes
                            // are then visited, so a child with a known name would also be
                            // applied.
                            readNext = false;
                            break;
                        }
                    }
                }

                if ( !readNext )
                {
                    read = reader.Read();
                }
            }

			return configurationToReturn;
		}

		/// <summary>
		/// Serialises this instance of an ADSearchConfiguration object into XML configuration data
		/// </summary>
		/// <returns>The XML data representing this object</returns>
        public string Serialise( bool omitDeclaration )
		{
			StringBuilder builder = new StringBuilder();

			// The writer is disposed before ToString, so all buffered output is flushed into the
			// builder first.
			using ( XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter( builder, false, Encoding.Unicode, omitDeclaration ) )
			{
				this.Serialise( writer, Constants.XML_ELEMENT_NAME_CONFIGURATION );
			}

			return builder.ToString();
		}

		/// <summary>
		/// Serialises this object using the provided XmlWriter
		/// </summary>
		/// <param name="writer">The XmlWriter used to write the XML data</param>
		public void Serialise( XmlWriter writer, string elementName )
		{
			writer.WriteStartElement( elementName );

			writer.WriteElementString( Constants.XML_ELEMENT_NAME_QUERY_MODE, this.Mode, null );
			// UseSSL is written only when it is true. An absent element reads back as false, so
			// the round trip keeps the value.
			writer.WriteElementString( Constants.XML_ELEMENT_NAME_USE_SSL, this.UseSSL, default( BooleanSerialisationMode ), OnlyWriteBooleanWhen.True );
            // An empty CustomRoot is still written as an element. Reading it back goes through the
            // setter and gives null again.
            writer.WriteElementString( Constants.XML_ELEMENT_NAME_CUSTOM_ROOT, this.CustomRoot, omitIfNullOrEmpty: false );

			writer.WriteEndElement();
		}
	}
}
