/*
 * Holds the settings for connecting to an EWS server: credentials, autodiscover and fixed EWS
 * URLs, flags that turn off discovery steps, and the connectivity test choice. Subclasses supply
 * the settings type and the clone. Serialise writes a root element and then calls three
 * overridable hooks, for attributes, credentials and properties. DeserialiseInstance reads the
 * child elements back and passes unknown ones to DeserialiseUnhandled. Credentials are stored only
 * as an ICredentials object. The account name and password are recovered from it when it is a
 * NetworkCredential, and the password goes through LegacyEncryption on write and on read.
 */
using System;
using System.Diagnostics;
using System.Net;
using Evtalor.Common;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices
{
   public abstract class EWSSettingsBase
   {	
	  /// <summary>
	  /// These are the element names that both serialisation and deserialisation match on. Renaming
	  /// one means XML written earlier no longer fills that property.
	  /// </summary>
	  private static class Constants
	  {
		internal const string GENERIC_ROOT_ELEMENT_NAME			= "Settings";
		
		internal const string ELEMENT_NAME_ACCOUNT_NAME			= "AccountName";
		internal const string ELEMENT_NAME_PASSWORD				= "Password";
		internal const string ELEMENT_NAME_FIXED_AUTODISCOVER_URL = "AutodiscoverUrl";
		internal const string ELEMENT_NAME_FIXED_EWS_URL		= "FixedEwsUrl";
		internal const string ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL = "UseFirstGoodEwsUrl";
		internal const string ELEMENT_NAME_NO_SCP_LOOKUP		= "NoScpLookup";
		internal const string ELEMENT_NAME_NO_HTTP_REDIRECT		= "NoHttpRedirect";
		internal const string ELEMENT_NAME_NO_HTTPS_AUTODISCOVER_DOMAIN = "NoHttpsAutoDiscoverDomain";
		internal const string ELEMENT_NAME_NO_HTTPS_ROOT_DOMAIN	= "NoHttpsRootDomain";
		internal const string ELEMENT_NAME_NO_SRV_LOOKUP		= "NoSrvLookup";
	  }

		/// <summary>
		/// Backing field for NoScpLookup. It is read or written only while CanConfigureNoScpLookup
		/// is true.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool	_noScpLookup;

		public abstract Enumerations.EWSSettingsType	Type
		{
			get;
		}

		protected abstract EWSSettingsBase CloneImplementation();
   
		internal bool								ReadPublicFolderInformation		{ get; set; }
		/// <summary>
		/// Null means the connectivity test is skipped. The constructor sets it to the default
		/// mechanism.
		/// </summary>
		internal EWSServer.TestConnectivityMechanism?	TestMechanism				{ get; private set; }

		/// <summary>
		/// The last step selects EWSServer.DefaultTestConnectivityMechanism, so new settings run
		/// the connectivity test unless SetSkipConnectivityTest is called.
		/// </summary>
		protected EWSSettingsBase()
	  {
		  Credentials				= null;
		  NoHttpRedirect			= false;
		  NoHttpsAutoDiscoverDomain = false;
		  NoHttpsRootDomain			= false;
		  NoSrvLookup				= false;
		  AutodiscoverUrl			= null;
		  FixedEwsUrl				= null;
		  UseFirstGoodEwsUrl		= false;

		  SetUseConnectivityTest();
	  }

	  public bool IsOnPremises
	  {
		  get { return Type == Enumerations.EWSSettingsType.OnPremises; }
	  }

	  /// <summary>
	  /// When the type cannot configure it, reads return true and writes are dropped. For example,
	  /// in the base class setting it to false still reads back as true.
	  /// </summary>
	  public bool NoScpLookup
	  {
		get { return !CanConfigureNoScpLookup || _noScpLookup; }
		set
		{
			if (CanConfigureNoScpLookup)
			{
				_noScpLookup = value;
			}
		}
	  }

	  /// <summary>
	  /// The base returns false. An override that returns true enables the NoScpLookup setter and
	  /// its XML element.
	  /// </summary>
	  public virtual bool CanConfigureNoScpLookup
	  {
		get { return false; }
	  }

	  public bool								NoHttpRedirect						{ get; set; }
	  public bool								NoHttpsAutoDiscoverDomain			{ get; set; }
	  public bool								NoHttpsRootDomain					{ get; set; }
	  public bool								NoSrvLookup							{ get; set; }
	  public virtual System.Net.ICredentials	Credentials							{ get; protected set; }

	  public virtual string AutodiscoverUrl
	  {
		get;
		set;
	  }
	  
	  public virtual string FixedEwsUrl
	  {
		get;
		set;
	  }

	  public bool UseFirstGoodEwsUrl
	  {
		get;
		set;
	  }

	  public virtual bool		CanAcquireOAuthToken		{ get { return false; } }

	  /// <summary>
	  /// A null or whitespace account name leaves the current Credentials untouched. On-premises
	  /// settings build credentials through Utilities.GetCredentials, and all other settings get a
	  /// plain NetworkCredential.
	  /// </summary>
	  public void SetCredentials(string accountName, string password)
	  {
         if (!accountName.IsNullOrWhiteSpace())
		 {
			System.Net.ICredentials credentials = null;
            
			if (IsOnPremises)
			{
			   credentials = RuntimeSupport.Utilities.GetCredentials(accountName, password);
			}
            else
            {
               credentials = new System.Net.NetworkCredential(accountName, password);
            }
            
			SetCredentials(credentials);
		}
	  }
    
	  public void SetCredentials(System.Net.ICredentials credentials)
	  {
		Credentials = credentials;
	  }
    
	  /// <summary>
	  /// This succeeds only when Credentials is a NetworkCredential with a non-blank user name. The
	  /// account name is passed through GetFullUserName, and on failure both outputs are null.
	  /// </summary>
	  public bool GetCredentials(out string accountName, out string password)
	  {
         System.Net.NetworkCredential networkCredential = Credentials as System.Net.NetworkCredential;

         if (networkCredential != null && !networkCredential.UserName.IsNullOrWhiteSpace())
         {
            accountName = networkCredential.GetFullUserName(networkCredential.UserName);
            password = networkCredential.Password;
            return true;
         }
        
         accountName = null;
         password = null;
         return false;
      }

	  /// <summary>
	  /// The base implementation throws, so callers should check CanAcquireOAuthToken before
	  /// calling this.
	  /// </summary>
	  public virtual MSAL.AcquireTokenResult AcquireTokenSilently()
	  {
		throw new System.NotImplementedException("These settings do not support acquiring an OAuth token");
	  }

	  public string Serialise()
	  {
		return Serialise(Constants.GENERIC_ROOT_ELEMENT_NAME);
	  }

	  /// <summary>
	  /// Disposing the writer at the end of the using block flushes its output into sb before sb is
	  /// read.
	  /// </summary>
	  protected string Serialise(string elementName)
	  {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		using (System.Xml.XmlWriter writer = RuntimeSupport.XmlSerialisationUtilities.GetXmlWriter(sb, encoding: System.Text.Encoding.Unicode, indent: false))
		{
		  Serialise(writer, elementName);
		}

		return sb.ToString();
	  }

	  /// <summary>
	  /// Attributes are written first because XmlWriter accepts attributes only directly after the
	  /// start element and before any child element.
	  /// </summary>
	  public virtual void Serialise(System.Xml.XmlWriter writer, string elementName)
	  {
		Guard.NotNull(nameof(writer), writer);

		writer.WriteStartElement(elementName);

		SerialiseAttributes(writer);
		SerialiseCredentials(writer);
		SerialiseProperties(writer);

		writer.WriteEndElement();
	  }

	  protected virtual void SerialiseAttributes(System.Xml.XmlWriter writer)
	  {
	  }

	  /// <summary>
	  /// Nothing is written when GetCredentials fails. Credentials that are not a
	  /// NetworkCredential, or that have a blank user name, are therefore not persisted.
	  /// </summary>
	  protected virtual void SerialiseCredentials(System.Xml.XmlWriter writer)
	  {
		string	accountName;
		string	password;
		if (GetCredentials(out accountName, out password))
		{
		  writer.WriteElementString(Constants.ELEMENT_NAME_ACCOUNT_NAME, accountName);

		  string encryptedPassword = Cryptography.LegacyEncryption.EncryptPassword(password, transcode: false);
		  
		  writer.WriteElementString(Constants.ELEMENT_NAME_PASSWORD, encryptedPassword);
		}
	  }

	  /// <summary>
	  /// The URL elements are left out when the value is null or empty. Every flag is always
	  /// written except NoScpLookup, which is written only when it is configurable.
	  /// </summary>
	  protected virtual void SerialiseProperties(System.Xml.XmlWriter writer)
	  {
		writer.WriteElementString(Constants.ELEMENT_NAME_FIXED_AUTODISCOVER_URL, AutodiscoverUrl, omitIfNullOrEmpty: true);
		writer.WriteElementString(Constants.ELEMENT_NAME_FIXED_EWS_URL, FixedEwsUrl, omitIfNullOrEmpty: true);

		if (CanConfigureNoScpLookup)
		{
			writer.WriteElementString(Constants.ELEMENT_NAME_NO_SCP_LOOKUP, NoScpLookup);
		}

		writer.WriteElementString(Constants.ELEMENT_NAME_NO_HTTP_REDIRECT, NoHttpRedirect);
		writer.WriteElementString(Constants.ELEMENT_NAME_NO_HTTPS_AUTODISCOVER_DOMAIN, NoHttpsAutoDiscoverDomain);
		writer.WriteElementString(Constants.ELEMENT_NAME_NO_HTTPS_ROOT_DOMAIN, NoHttpsRootDomain);
		writer.WriteElementString(Constants.ELEMENT_NAME_NO_SRV_LOOKUP, NoSrvLookup);
		writer.WriteElementString(Constants.ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL, UseFirstGoodEwsUrl);
	  }
	  
	  /// <summary>
	  /// For an empty element, Skip moves past it and nothing changes, including the credentials.
	  /// Otherwise the first Read moves to the first child and initialLevel records that child's
	  /// depth. The loop ends at the parent's end tag, whose depth is lower.
	  /// </summary>
	  protected virtual void DeserialiseInstance(System.Xml.XmlReader reader)
	  {
		Guard.NotNull(nameof(reader), reader);

		if (reader.IsEmptyElement)
		{
		  reader.Skip();
		  return;
		}

		string	accountName	= null;
		string	password	= null;

		bool	readSucceeded	= reader.Read();
		int initialLevel = reader.Depth;

		while (readSucceeded && reader.Depth >= initialLevel)
		{
		  bool getNextNode = false;
		 
		  if (reader.NodeType == System.Xml.XmlNodeType.Element)
		  {
			string elementName = reader.Name;
			
			switch (elementName)
			{
			  case Constants.ELEMENT_NAME_ACCOUNT_NAME:
				// ReadElementContentAsString already leaves the reader on the node after the
				// element. getNextNode therefore suppresses the extra Read, which would otherwise
				// skip a sibling.
				accountName = reader.ReadElementContentAsString();
				break;

			  case Constants.ELEMENT_NAME_PASSWORD:
				password = Cryptography.LegacyEncryption.DecryptPassword(reader.ReadElementContentAsString());
				break;

			  case Constants.ELEMENT_NAME_FIXED_AUTODISCOVER_URL:
				AutodiscoverUrl = reader.ReadElementContentAsString();
				break;

			  case Constants.ELEMENT_NAME_FIXED_EWS_URL:
				FixedEwsUrl = reader.ReadElementContentAsString();
				break;

			  case Constants.ELEMENT_NAME_NO_SCP_LOOKUP:
				string noScpLookup		= reader.ReadElementContentAsString();
				// The NoScpLookup setter ignores this value when the type cannot configure it.
				NoScpLookup				= noScpLookup.DeserialiseToBoolean();
				break;

			  case Constants.ELEMENT_NAME_NO_HTTP_REDIRECT:
				string noHttpRedirect	= reader.ReadElementContentAsString();
				NoHttpRedirect			= noHttpRedirect.DeserialiseToBoolean();
				break;

			  case Constants.ELEMENT_NAME_NO_HTTPS_AUTODISCOVER_DOMAIN:
				string noHttpsAutoDiscoverDomain = reader.ReadElementContentAsString();
				NoHttpsAutoDiscoverDomain		 = noHttpsAutoDiscoverDomain.DeserialiseToBoolean();
				break;

			  case Constants.ELEMENT_NAME_NO_HTTPS_ROOT_DOMAIN:
				string noHttpsRootDomain	= reader.ReadElementContentAsString();
				NoHttpsRootDomain			= noHttpsRootDomain.DeserialiseToBoolean();
				break;

			  case Constants.ELEMENT_NAME_NO_SRV_LOOKUP:
				string noSrvLookup		= reader.ReadElementContentAsString();
				NoSrvLookup				= noSrvLookup.DeserialiseToBoolean();
				break;

			  case Constants.ELEMENT_NAME_USE_FIRST_GOOD_EWS_URL:
				string useFirstGoodEwsUrl	= reader.ReadElementContentAsString();
				UseFirstGoodEwsUrl			= useFirstGoodEwsUrl.DeserialiseToBoolean();
				break;

			  default:
				// Unknown content is still consumed so that the reader advances. The result of
				// DeserialiseUnhandled is not used.
				string value = reader.ReadElementContentAsString();
				DeserialiseUnhandled(elementName, value);
				break;
			}

			getNextNode = true;
		  }

		  if (!getNextNode)
		  {
			// Nodes that are not elements, such as whitespace or comments, are stepped over here.
			readSucceeded = reader.Read();
		  }
		}

		// Credentials are applied only after all children are read, because AccountName and
		// Password may appear in either order. With no AccountName element, the existing
		// Credentials stay as they are.
		SetCredentials(accountName, password);
	  }

	  protected virtual bool DeserialiseUnhandled(string name, string value)
	  {
		return false;
	  }

		/// <summary>
		/// GetCredentials already rejects a blank account name, so this check adds the requirement
		/// for a non-blank password.
		/// </summary>
		public virtual bool	IsValid()
		{
			string accountName;
			string password;

			return GetCredentials(out accountName, out password) && !accountName.IsNullOrWhiteSpace() && !password.IsNullOrWhiteSpace();
		}

		public void SetSkipConnectivityTest()
		{ 
			TestMechanism = null;
		}

	  public void SetUseConnectivityTest()
	  {
		  SetUseConnectivityTest(EWSServer.DefaultTestConnectivityMechanism);
	  }

	  public void SetUseConnectivityTest(EWSServer.TestConnectivityMechanism mechanism)
	  {
		TestMechanism = mechanism;
	  }

		/// <summary>
		/// Only the exact runtime type or EWSSettingsBase is accepted. Asking for an intermediate
		/// base class throws even though the cast would work. If CloneImplementation returns a
		/// different type, the `as` cast yields null.
		/// </summary>
		public TSettingsType Clone<TSettingsType>() where TSettingsType : EWSSettingsBase
		{
		  if (typeof(TSettingsType) == GetType() ||
			  typeof(TSettingsType) == typeof(EWSSettingsBase))
		  {
			EWSSettingsBase clone = CloneImplementation();

			return clone as TSettingsType;
		  }

		  throw new System.ArgumentException("The specified type must match the type if this class.");
		}
	}
}
