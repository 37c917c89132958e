using System;
using System.Text;
using System.IO;
using System.Xml;

using System.Diagnostics;
using Microsoft.Win32;

using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Common;

using Evtalor.Licensing.Enumerations;

namespace Evtalor.Licensing
{
	/// <summary>
	/// Details of a license
	/// </summary>
	public class License : Evtalor.ExceptionHandling.IExtendedExceptionDetails
	{
		#region Events

		/// <summary>
		/// The event arguments for the <see cref="GenerateLegacyLicenseKey"/> event
		/// </summary>
		public class GenerateLegacyLicenseKeyEventArgs : EventArgs
		{
			internal GenerateLegacyLicenseKeyEventArgs(License licence)
			{
				License = licence;
				Handled = false;
				LicenseKey = null;
				LicenseData = null;
				LicenseText = null;
			}

			/// <summary>
			/// The licence
			/// </summary>
			/// <value>The license.</value>
			public License License { get; }

			/// <summary>
			/// Specifies that this event has been handled
			/// </summary>
			/// <value><c>true</c> if this instance handled; otherwise, <c>false</c>.</value>
			public bool Handled { get; set; }

			/// <summary>
			/// The license key in traditional format
			/// </summary>
			/// <value>The license key.</value>
			public string LicenseKey { get; set; }

			/// <summary>
			/// The license data, as a comma delimited string
			/// </summary>
			/// <value>The license data.</value>
			public string LicenseData { get; set; }

			/// <summary>
			/// The license text
			/// </summary>
			/// <value>The license text.</value>
			public string LicenseText { get; set; }
		}

		/// <summary>
		/// Represents a method that will handle a <see cref="GenerateLegacyLicenseKey"/> event
		/// </summary>
		public delegate void GenerateLegacyLicenseKeyHandler(object sender, GenerateLegacyLicenseKeyEventArgs e);

		/// <summary>
		/// Allows legacy license keys to be hooked
		/// </summary>
		public static event GenerateLegacyLicenseKeyHandler GenerateLegacyLicenseKey;

		/// <summary>
		/// Raises the <see cref="GenerateLegacyLicenseKey"/> event
		/// </summary>
		/// <param name="e">The <see cref="GenerateLegacyLicenseKeyEventArgs"/> instance containing the event data.</param>
		protected static void OnGenerateLegacyLicenseKey(GenerateLegacyLicenseKeyEventArgs e)
		{
			GenerateLegacyLicenseKey?.Invoke(null, e);
		}

		#endregion

		#region Public Instance Constructors
		/// <summary>
		/// Protected constructor used when overriding License for a custom product
		/// </summary>
		protected internal License()
		{
			// Default Data
			LicensedProduct = Products.NotSet;
			PrimaryId = 0;
			ProductLicenseVersion = null;
			LicenseSchemaVersion = CurrentSchemaVersion;
			Issued = DateTime.MinValue;
			OrganisationName = string.Empty;
			OrganisationCountry = string.Empty;
			OrganisationId = 0;
			IssueBasis = LicenceIssueBasis.Unknown;
			LicenseType = LicenceTypes.Unknown;
			LicenseDisplayType = LicenceDisplayTypes.Unknown;
			NumberOfLicenses = -1;
			NumberOfMailboxes = -1;
			CustomMessage = string.Empty;
			ValidFrom = DateTime.MinValue;
			ValidTo = DateTime.MaxValue;

			LicenseKey = null;
			DerivedKey = null;
			ValidLicense = TripleState.Unknown;

			DeserialisationSource = DeserialisationSources.NotDeserialised;
			IsReissued = TripleState.Unknown;

			LegacyText = null;
			LegacyData = null;
		}

		/// <summary>
		/// An object with the supplied product set (backing member; not intended for direct use)
		/// </summary>
		protected License(Products product)
		: this()
		{
			LicensedProduct = product;
		}

		/// <summary>
		/// An object with product and product version already set
		/// </summary>
		/// <param name="product"> </param>
		/// <param name="licenseVersion"> </param>
		public License(Products product, Version licenseVersion)
		: this(product)
		{
			ProductLicenseVersion = licenseVersion;
		}

		/// <summary>
		/// An object with product, product version and schema version already set
		/// </summary>
		/// <param name="product"> </param>
		/// <param name="licenseVersion"> </param>
		/// <param name="schemaVersion"> </param>
		public License(Products product, Version licenseVersion, Version schemaVersion)
		: this(product, licenseVersion)
		{
			LicenseSchemaVersion = schemaVersion;
		}

		#endregion

		#region Constructors

		private License(XmlReader reader)
		: this()
		{
			if (reader == null)
				throw new ArgumentNullException(nameof(reader));

			PrivateDeserialiseFromReader(reader);
		}

		static License()
		{
			CurrentSchemaVersion = new Version(Constants.CURRENT_SCHEMA_VERSION);
		}

		#endregion

		#region Data Members

		#region Version 1 Members

		/// <summary>
		/// The primary id, issued by the provider
		/// </summary>
		public int PrimaryId { get; protected set; }

		/// <summary>
		/// The product for the license
		/// </summary>
		public Products LicensedProduct { get; protected set; }

		/// <summary>
		/// The product edition
		/// </summary>
		public Version ProductLicenseVersion { get; protected set; }

		/// <summary>
		/// The schema version of the serialised licence data
		/// </summary>
		public Version LicenseSchemaVersion { get; protected set; }

		private DateTime mIssued = DateTime.MinValue;
		/// <summary>
		/// The date on which the license was issued
		/// </summary>
		public DateTime Issued
		{
			[DebuggerStepThrough]
			get
			{
				return mIssued;
			}

			set
			{
				// remove fractions of a second
				mIssued = value.RemoveMilliseconds(DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// The schema version of this serialisation code
		/// </summary>
		public static Version CurrentSchemaVersion { get; private set; }

		/// <summary>
		/// The name of the organization to whom the license was issued
		/// </summary>
		public string OrganisationName { get; set; }


		/// <summary>
		/// The country of the organization to whom the license was issued
		/// </summary>
		public string OrganisationCountry { get; set; }

		/// <summary>
		/// The unique organisation identifier
		/// </summary>
		public int OrganisationId { get; set; }

		/// <summary>
		/// The license basis(perSite, perUser)
		/// </summary>
		public LicenceIssueBasis IssueBasis { get; set; }

		/// <summary>
		/// Is it standard or trial or academic license?
		/// </summary>
		public LicenceTypes LicenseType { get; set; }

		/// <summary>
		/// What display message should be shown?
		/// </summary>
		public LicenceDisplayTypes LicenseDisplayType { get; set; }

		/// <summary>
		/// Message to display
		/// </summary>
		public string CustomMessage { get; set; }

		/// <summary>
		/// The number of licences, 0 indicates unlimited
		/// </summary>
		public int NumberOfLicenses { get; set; }

		/// <summary>
		/// The number of mailboxes, 0 indicates unlimited
		/// </summary>
		public int NumberOfMailboxes { get; set; }

		private DateTime mValidFrom = DateTime.MinValue;

		/// <summary>
		/// The date from which the license is valid
		/// </summary>
		public DateTime ValidFrom
		{
			[DebuggerStepThrough]
			get
			{
				return mValidFrom;
			}

			set
			{
				mValidFrom = value.RemoveMilliseconds(DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Has the license not yet started?
		/// </summary>
		public bool IsPending
		{
			get
			{
				return ValidFrom != DateTime.MinValue && ValidFrom.MakeLocalDate() > DateTime.Today;
			}
		}


		private DateTime mValidTo = DateTime.MinValue;

		/// <summary>
		/// The date until which the license is valid
		/// </summary>
		public DateTime ValidTo
		{
			[DebuggerStepThrough]
			get
			{
				return mValidTo;
			}

			set
			{
				mValidTo = value.RemoveMilliseconds(DateTimeKind.Utc);
			}
		}

		/// <summary>
		/// Has the license expired?
		/// </summary>
		public bool HasExpired
		{
			get
			{
				return ValidTo != DateTime.MaxValue && ValidTo.MakeLocalDate() <= DateTime.Today;
			}
		}

		/// <summary>
		/// The license key
		/// </summary>
		public string LicenseKey { get; protected set; }

		/// <summary>
		/// Is the license valid?
		/// </summary>
		public TripleState ValidLicense { get; protected set; }

		/// <summary>
		/// The key derived from the license details
		/// </summary>
		public string DerivedKey { get; protected set; }

		#endregion

		#region Version 2 Members

		/// <summary>
		/// How was this licence De-Serialised?
		/// </summary>
		public DeserialisationSources DeserialisationSource { get; protected set; }

		/// <summary>
		/// Is the license being reissued?
		/// </summary>
		public TripleState IsReissued { get; protected set; }

		#endregion

		#endregion

		#region Calculated Values

		/// <summary>
		/// Is this a legacy licence or a new style (version 2) licence?
		/// </summary>
		public bool IsLegacy
		{
			get
			{
				var result = true;

				if (LicenseSchemaVersion != null)
				{
					if (LicenseSchemaVersion.Major >= 2)
						result = false; // new schema
				}

				return result;
			}
		}

		#endregion

		#region Serialisation XmlStream Members

		/// <summary>
		/// Serialises the license to an existing
		/// Xml Node
		/// </summary>
		/// <param name="parentNode"> </param>
		/// <param name="nodeName"> </param>
		public void SerialiseToNode(XmlNode parentNode, string nodeName)
		{
			var licenseNode = parentNode.OwnerDocument.CreateElement(nodeName);

			PrivateSerialiseToRootNode(licenseNode);

			// Annoying necessity
			parentNode.AppendChild(licenseNode);
		}

		/// <summary>
		/// Core Write method
		/// </summary>
		/// <param name="writer"> </param>
		void PrivateSerialiseToWriter(XmlWriter writer)
		{
			var document = BuildObjectDocument();

			document.Save(writer);
		}

		/// <summary>
		/// Adds this object to the current node
		/// </summary>
		/// <param name="rootNode"> </param>
		void PrivateSerialiseToRootNode(XmlElement rootNode)
		{
			var document = rootNode.OwnerDocument;

			// license attributes
			// ==================
			rootNode.AppendAttribute("Version", LicenseSchemaVersion);

			// license data
			// ============

			var detailsDataNode = document.CreateElement(Constants.XML_ELEMENT_NAME_LICENSE_DETAILS);

			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_PRIMARY_ID, PrimaryId);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_PRODUCT, (Enum)LicensedProduct);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_PRODUCT_LICENSE_VERSION, ProductLicenseVersion);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_ISSUE_DATE, Issued, DateTime.MinValue);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_ORGANISATION_NAME, OrganisationName);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_ORGANISATION_COUNTRY, OrganisationCountry);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_ORGANISATION_ID, OrganisationId);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_ISSUE_BASIS, (Enum)IssueBasis);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_LICENSE_TYPE, (Enum)LicenseType);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_LICENSE_DISPLAY_TYPE, (Enum)LicenseDisplayType);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_MESSAGE, CustomMessage); // intentionally not above the License type
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_NUMBER_OF_LICENSES, NumberOfLicenses);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_NUMBER_OF_MAILBOXES, NumberOfMailboxes);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_VALID_FROM, ValidFrom, DateTime.MinValue);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_VALID_TO, ValidTo, DateTime.MaxValue);
			detailsDataNode.AppendChild(Constants.XML_ELEMENT_NAME_REQUIRES_ACTIVIATION, false, OnlyWriteBooleanWhen.ValueTrue); // obsolete/unsupported
			rootNode.AppendChild(detailsDataNode);

			// essential licence data
			// ======================

			// The validation node contains the License Key and any other items
			// that are required to derive the license key.
			// The License Key contains a SHA1 key for the license data

			//License Data and Validation Nodes must be calculated as a seperate object
			//because they depend on the licence data

			LicenseKey = null;
			DerivedKey = null;
			LegacyText = null;
			LegacyData = null;

			if (IsLegacy)
			{
				var args = new GenerateLegacyLicenseKeyEventArgs(this);

				OnGenerateLegacyLicenseKey(args);

				if (args.Handled)
				{
					LicenseKey = args.LicenseKey;
					LegacyText = args.LicenseText;
					LegacyData = args.LicenseData;
				}
			}
			else
			{
				LicenseKey = GenerateLicenseKey(detailsDataNode);
				DerivedKey = GenerateDerivedKey(rootNode);

				var licenseDataNode = document.CreateElement(Constants.XML_ELEMENT_NAME_LICENSE_VALIDATION);

				licenseDataNode.AppendChild(Constants.XML_ELEMENT_NAME_LICENSE_KEY, LicenseKey);

				rootNode.AppendChild(licenseDataNode);
			}
		}

		/// <summary>
		/// Create the object based upon a saved xml file.
		/// </summary>
		/// <param name="reader"> </param>
		void PrivateDeserialiseFromReader(XmlReader reader)
		{
			var readerDocument = new XmlDocument();

			readerDocument.Load(reader);

			var rootNode = readerDocument.SelectSingleNode(Constants.XML_ELEMENT_NAME_ROOT);

			PrivateDeserialiseFromNode(rootNode);
		}

		/// <summary>
		/// Read License from existing Xml node
		/// </summary>
		/// <param name="rootNode"> </param>
		public static License DeserialiseFromNode(XmlNode rootNode)
		{
			var result = new License();

			result.PrivateDeserialiseFromNode(rootNode);

			return result;
		}

		/// <summary>
		/// Read License from existing Xml node
		/// </summary>
		/// <param name="rootNode"> </param>
		void PrivateDeserialiseFromNode(XmlNode rootNode)
		{
			// license attributes
			// ==================
			var attribute = rootNode.Attributes[Constants.XML_ATTRIBUTE_NAME_SCHEMA_VERSION];
			if (attribute != null)
				LicenseSchemaVersion = new Version(attribute.Value);

			// license data
			// ============
			var dataNode = rootNode.SelectSingleNode(Constants.XML_ELEMENT_NAME_LICENSE_DETAILS);

			if (dataNode != null)
				DeserialisationSource = DeserialisationSources.Xml;
			else
				throw new InvalidOperationException("Input Xml is not in the expected format");

			foreach (XmlNode item in dataNode)
			{
				var name = item.Name;
				string value = item.InnerText;

				// beginning of PLF details
				if (name == Constants.XML_ELEMENT_NAME_PRIMARY_ID)
					PrimaryId = Convert.ToInt32(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_PRODUCT)
					LicensedProduct = value.Deserialise(Products.NotSet);
				else
				if (name == Constants.XML_ELEMENT_NAME_PRODUCT_LICENSE_VERSION)
					ProductLicenseVersion = new Version(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_ISSUE_DATE)
					SetIssued(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_ORGANISATION_NAME)
					OrganisationName = value;
				else
				if (name == Constants.XML_ELEMENT_NAME_ORGANISATION_COUNTRY)
					OrganisationCountry = value;
				else
				if (name == Constants.XML_ELEMENT_NAME_ORGANISATION_ID)
					OrganisationId = Convert.ToInt32(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_ISSUE_BASIS)
					IssueBasis = value.Deserialise(LicenceIssueBasis.Unknown);
				else
				if (name == Constants.XML_ELEMENT_NAME_LICENSE_TYPE)
					LicenseType = value.Deserialise(LicenceTypes.Unknown);
				else
				if (name == Constants.XML_ELEMENT_NAME_LICENSE_DISPLAY_TYPE)
					LicenseDisplayType = value.Deserialise(LicenceDisplayTypes.Unknown);
				else
				if (name == Constants.XML_ELEMENT_NAME_MESSAGE)
					CustomMessage = value;
				else
				if (name == Constants.XML_ELEMENT_NAME_NUMBER_OF_LICENSES)
					NumberOfLicenses = Convert.ToInt32(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_NUMBER_OF_MAILBOXES)
					NumberOfMailboxes = Convert.ToInt32(value);
				else
				if (name == Constants.XML_ELEMENT_NAME_VALID_FROM)
					ValidFrom = value.DeserialiseToDateTime(DateTimeKind.Unspecified);
				else
				if (name == Constants.XML_ELEMENT_NAME_VALID_TO)
					ValidTo = value.DeserialiseToDateTime(DateTimeKind.Unspecified);
				// end of PLF details
			}

			var validationNode = rootNode.SelectSingleNode(Constants.XML_ELEMENT_NAME_LICENSE_VALIDATION);

			if (validationNode != null)
			{
				// See if key matches generated key

				var keyNode = validationNode.SelectSingleNode(Constants.XML_ELEMENT_NAME_LICENSE_KEY);

				if (keyNode != null)
				{
					var detailsKey = keyNode.InnerText;

					var generatedKey = GenerateLicenseKey(dataNode);

					if (string.Compare(detailsKey, generatedKey, false) == 0)
					{
						// store the key
						LicenseKey = generatedKey;

						ValidLicense = TripleState.Yes;
					}
					else
					{
						ValidLicense = TripleState.No;
					}
				}

				// Ok, the license key has verified ok.

				// Now we pass these details to generate the derived key


				if (ValidLicense == TripleState.Yes)
				{
					// need to make a copy of the rootNode without its ValidationNode

					XmlNode clonedRootNode = rootNode.Clone();
					var clonedValidationNode = clonedRootNode.SelectSingleNode(Constants.XML_ELEMENT_NAME_LICENSE_VALIDATION);
					if (clonedValidationNode != null)
						clonedRootNode.RemoveChild(clonedValidationNode);

					DerivedKey = GenerateDerivedKey(clonedRootNode);
				}
			}
		}

		private XmlDocument BuildObjectDocument()
		{
			var document = new XmlDocument();

			var rootNode = document.CreateElement(Constants.XML_ELEMENT_NAME_ROOT);

			PrivateSerialiseToRootNode(rootNode);

			document.AppendChild(rootNode);

			return document;
		}

		/// <summary>
		/// Call this to force validation of the key pair used by the licence to
		/// protect essential data from casual tampering.
		/// </summary>
		public void GenerateLicenseKeys()
		{
			BuildObjectDocument();
		}

		/// <summary>
		/// Call this to "Re-Issue" an existing license
		/// </summary>
		/// <param name="primaryId"> </param>
		/// <param name="issued"> </param>
		public void GenerateLicenseKeys(int primaryId, DateTime issued)
		{
			PrimaryId = primaryId;
			Issued = issued;

			GenerateLicenseKeys();
		}

		#endregion

		#region Essential Data - Protection Details

		static string GenerateLicenseKey(XmlNode detailsNode)
		{
			// 1) Get License Data Xml string
			// ==============================
			var detailsNodeXml = detailsNode.OuterXml;

			var detailsNodeBytes = LicensingUtilities.StandardEncoding.GetBytes(detailsNodeXml);

			// 2) Start with the 1024 byte License Key block
			// =============================================
			var licenseKeyBytes = GetLicenseKeyBytes();

			// 3) Insert Details at the start of the License Key block
			// =======================================================

			licenseKeyBytes = Utilities.InsertBytes(licenseKeyBytes, detailsNodeBytes, 0);

			// 4) Insert Details at position 512 of the License Key block
			// ==========================================================

			licenseKeyBytes = Utilities.InsertBytes(licenseKeyBytes, detailsNodeBytes, 512, true);

			// 5) Now add in the product name, to help protect against
			// using keys with the wrong software
			// =======================================================
			var productNode = detailsNode.SelectSingleNode(Constants.XML_ELEMENT_NAME_PRODUCT);
			if (productNode != null)
			{
				var product = productNode.InnerText;

				if (!string.IsNullOrEmpty(product))
				{
					var productBytes = LicensingUtilities.StandardEncoding.GetBytes(product);

					// This should help to protect against using other product licenses based upon the
					// same encrypted input data for other products
					licenseKeyBytes = Utilities.InsertBytes(licenseKeyBytes, productBytes, 256);
					licenseKeyBytes = Utilities.InsertBytes(licenseKeyBytes, productBytes, 768, true);
				}
			}


			// 6) Generate SHA1 hash from the combined bytes
			// =============================================

			return ByteExtensions.GenerateFormattedSha1Hash(licenseKeyBytes, true);

		}

		/// <summary>
		/// The contentsxmlReader should contain the License
		/// contents node and the Schema Version node, but nothing
		/// else.
		/// </summary>
		/// <param name="contentsNode"> </param>
		static string GenerateDerivedKey(XmlNode contentsNode)
		{
			// 1) Get Contents Node Xml string
			// ===============================
			var contentsNodeXml = contentsNode.InnerXml;

			var contentsNodeBytes = LicensingUtilities.StandardEncoding.GetBytes(contentsNodeXml);

			// 2) Get Key 1
			// ============
			var key1Bytes = LicensingUtilities.KeyBytesBlockOne();

			// 3) Insert Key 1 at the beginning of the contents
			// ================================================
			var derivedKeyBytes = Utilities.InsertBytes(contentsNodeBytes, key1Bytes, 0, true);

			// 4) Insert Key 2 at position 200
			// ===============================
			var key2Bytes = LicensingUtilities.KeyBytesBlockTwo();

			derivedKeyBytes = Utilities.InsertBytes(derivedKeyBytes, key2Bytes, 200, true);

			// 5) Generate MD5 hash from the combined bytes
			// ============================================
			var md5Bytes = ChecksumUtilities.GenerateMd5Hash(derivedKeyBytes);

			return ChecksumUtilities.FormatBytesFromMD5(md5Bytes, false);
		}

		static byte[] GetLicenseKeyBytes()
		{
			// Create 1024 block of bytes
			var keyBytes = new byte[1024];

			// Replace key values in the relevant positions
			// 256 byte segments start at {0, 256, 512, 768}
			for (var blockNumber = 1; blockNumber <= 4; blockNumber++)
			{
				// now we have to get the individual block
				byte[] singleKeyBytes = null;

				if (blockNumber == 1)
					singleKeyBytes = LicensingUtilities.KeyBytesBlockOne();
				else
				if (blockNumber == 2)
					singleKeyBytes = LicensingUtilities.KeyBytesBlockTwo();
				else
				if (blockNumber == 3)
					singleKeyBytes = LicensingUtilities.KeyBytesBlockThree();
				else
				if (blockNumber == 4)
					singleKeyBytes = LicensingUtilities.KeyBytesBlockFour();

				// copy to the relevant position in keyBytes
				if (singleKeyBytes != null)
				{
					var position = (blockNumber - 1) * 256;
					singleKeyBytes.CopyTo(keyBytes, position);
				}
			} // for loop

			return keyBytes;
		}
		#endregion

		#region File Streaming


		/// <summary>
		/// Serialises the license to a new Xml file
		/// </summary>
		/// <param name="filePath"> </param>
		public void SerialiseToFile(string filePath, bool encodeAsBase64 = false)
		{
			if (LicensedProduct == Products.NotSet)
				throw new InvalidOperationException("The Product type is not valid for serialisation");

			if (encodeAsBase64)
			{
				var xmlString = SerialiseToString(true, true, false);

				using (var output = new StreamWriter(filePath, false, System.Text.Encoding.ASCII))
				{
					output.Write(xmlString);
				}
			}
			else
			{
				using (var writer = LicensingUtilities.GetXmlWriter(filePath))
				{
					PrivateSerialiseToWriter(writer);
				}
			}
		}

		/// <summary>
		/// Create a license object from the supplied file
		/// </summary>
		/// <param name="filePath"> </param>
		/// <param name="isEncodedToBase64"> </param>
		public static License DeserialiseFromFile(string filePath, TripleState isEncodedToBase64 = TripleState.Unknown)
		{
			if (isEncodedToBase64 == TripleState.Yes)
			{
				using (var input = new StreamReader(filePath))
				{
					return DeserialiseFromString(input.ReadToEnd(), TripleState.Yes);
				}
			}

			if (isEncodedToBase64 == TripleState.No)
			{
				using (var reader = XmlSerialisationUtilities.GetXmlReader(filePath))
				{
					return new License(reader);
				}
			}

			try
			{
				var fileInfo = new FileInfo(filePath);

				if (fileInfo.Exists)
					ApplicationLog.WriteLine(ReportLogLevel.Debug, true, "De-serialising licence from file '{0}' ({1:#,##0} bytes)", filePath, fileInfo.Length);
				else
					ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "File '{0}' does not exist; de-serialisation will fail", filePath);
			}
			catch
			{
				ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "Unable to determine details of licence file '{0}'", filePath);
			}

			try
			{
				return DeserialiseFromFile(filePath, TripleState.No); // attempt xml-style
			}
			catch (Exception exception)
			{
				ApplicationLog.WriteFrameworkException(exception);
			}

			try
			{
				return DeserialiseFromFile(filePath, TripleState.Yes); // attempt Base64
			}
			catch (Exception exception)
			{
				ApplicationLog.WriteFrameworkException(exception);
			}

			throw new ArgumentException("Specified file is not in a recognised format", nameof(filePath));
		}

		#endregion

		#region Stream String Serialisation

		/// <summary>
		/// Serialise the License to an Xml String
		/// </summary>
		public string SerialiseToString(bool encodeToBase64 = false, bool indent = true, bool omitDeclaration = false)
		{
			if (LicensedProduct == Products.NotSet)
				throw new InvalidOperationException("The Product type is not valid for serialisation");

			indent &= !encodeToBase64;

			var stringBuilder = new StringBuilder();

			using (var writer = LicensingUtilities.GetXmlWriter(stringBuilder, indent, omitDeclaration))
			{
				PrivateSerialiseToWriter(writer);
			}

			var xmlString = stringBuilder.ToString();

			if (encodeToBase64)
			{
				var base64EncodedString = LicensingUtilities.EncodeToBase64(xmlString);

				// the encoded licence is split into lines of 50 characters
				var returnString = new StringBuilder();

				for (var i = 0; i < base64EncodedString.Length; i = i + 50)
				{
					var remainingDataLength = Math.Min(50, base64EncodedString.Length - i);

					returnString.AppendLine(base64EncodedString.Substring(i, remainingDataLength));
				} //for

				return returnString.ToString();
			} // if(encodeToBase64)

			return xmlString;
		}

		/// <summary>
		/// Create a License from the supplied XML string
		/// </summary>
		/// <param name="licenseString"> </param>
		/// <param name="isEncodedToBase64"> </param>
		// This is for the registry entry solution, so that you can
		// re-distribute using the registry or licence files
		public static License DeserialiseFromString(string licenseString, TripleState isEncodedToBase64 = TripleState.Unknown)
		{
			// String -> Xml -> License

			string xml = null;

			if (isEncodedToBase64 == TripleState.No)
			{
				xml = licenseString;
			}
			else
			if (isEncodedToBase64 == TripleState.Yes)
			{
				xml = LicensingUtilities.DecodeFromBase64(licenseString);
			}
			else
			{
				if (!string.IsNullOrEmpty(licenseString))
					ApplicationLog.WriteLine(ReportLogLevel.Debug, true, "De-serialising licence from string ({0:#,##0} characters)", licenseString.Length);
				else
					ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "String for de-serialising licence is empty; de-serialisation will fail");

				try
				{
					return DeserialiseFromString(licenseString, TripleState.No); // attempt xml-style
				}
				catch (Exception exception)
				{
					ApplicationLog.WriteFrameworkException(exception);
				}

				try
				{
					return DeserialiseFromString(licenseString, TripleState.Yes); // attempt Base64
				}
				catch (Exception exception)
				{
					ApplicationLog.WriteFrameworkException(exception);
				}

				throw new ArgumentException("Supplied string is not in a recognised format", nameof(licenseString));
			}

			License license = null;

			if (xml != null)
			{
				using (var xmlReader = XmlSerialisationUtilities.GetXmlReaderForString(xml, false))
				{
					license = new License(xmlReader);
				}
			}

			return license;
		}
		#endregion

		#region Validation
		/// <summary>
		/// Is the product license valid for the candidate?
		/// </summary>
		/// <param name="candidate"> </param>
		public bool IsValidForProductLicenseVersion(Version candidate)
		{
			// compares only major and minor version numbers
			// so 7.11 == 7.11.1
			return ProductLicenseVersion.Major == candidate.Major && ProductLicenseVersion.Minor >= candidate.Minor;
		}

		/// <summary>
		/// Sets a custom license key, which will be distinct form the derived
		/// key which is created automatically from base license information.
		/// </summary>
		/// <param name="customKey"> </param>
		/// <remarks>Useful for legacy implementations of the License</remarks>
		public void SetCustomLicenseKey(string customKey)
		{
			LicenseKey = customKey;
			DerivedKey = null;
			ValidLicense = TripleState.Yes;
		}

		/// <summary>
		/// Sets the Issued date from a string
		/// </summary>
		/// <param name="issued"></param>
		protected void SetIssued(string issued)
		{
			Issued = issued.DeserialiseToDateTime(DateTimeKind.Utc);
		}

		#endregion

		#region License Description

		/// <summary>
		/// Build a string from the License.
		/// </summary>
		public string GetDescription()
		{
			var stringBuilder = new StringBuilder();

			if (!LicenseKey.IsNullOrWhiteSpace())
			{
				stringBuilder.Append("License Key: ");
				stringBuilder.AppendLine(LicenseKey);
			}
			else
			{
				stringBuilder.AppendLine("License key not available");
			}

			if (!DerivedKey.IsNullOrWhiteSpace())
			{
				stringBuilder.Append("Derived Key: ");
				stringBuilder.AppendLine(DerivedKey);
			}
			else
			{
				stringBuilder.AppendLine("Derived key not available");
			}

			stringBuilder.Append("License Schema Version: ");
			if (LicenseSchemaVersion != null)
				stringBuilder.Append(LicenseSchemaVersion);
			else
				stringBuilder.Append("<Unknown>");
			stringBuilder.AppendLine();

			stringBuilder.Append("Product: ");
			stringBuilder.AppendLine(LicensedProduct.ToEnglishName());

			stringBuilder.Append("Product License Version: ");
			if (ProductLicenseVersion != null)
				stringBuilder.Append(ProductLicenseVersion);
			else
				stringBuilder.Append("<Unknown>");
			stringBuilder.AppendLine();

			if (Issued != DateTime.MinValue)
			{
				stringBuilder.Append("Issued: ");
				stringBuilder.AppendLine(Issued.FormatInEnglish("dd MMM yyyy HH:mm:ss"));
			}
			else
			{
				stringBuilder.AppendLine("License has not been issued");
			}

			stringBuilder.Append("Organisation Name: ");
			stringBuilder.AppendLine(OrganisationName);

			stringBuilder.Append("Organisation Country: ");
			stringBuilder.AppendLine(OrganisationCountry);

			if (OrganisationId > 0)
			{
				stringBuilder.Append("Organisation ID: ");
				stringBuilder.AppendLine(Convert.ToString(OrganisationId));
			}
			else
			{
				stringBuilder.AppendLine("No Organisation Id stored in licence");
			}

			stringBuilder.Append("License Type: ");
			stringBuilder.AppendLine(LicenseType.ToEnglishName());

			stringBuilder.Append("License Display Type: ");
			stringBuilder.AppendLine(LicenseDisplayType.ToEnglishName());

			if (NumberOfLicenses == 0)
			{
				stringBuilder.AppendLine("Unlimited Licenses");
			}
			else
			{
				stringBuilder.Append("Number of Licenses: ");
				stringBuilder.AppendLine(NumberOfLicenses.ToString("#,##0"));
			}

			if (NumberOfMailboxes == 0)
			{
				stringBuilder.AppendLine("Unlimited Mailboxes");
			}
			else
			{
				stringBuilder.Append("Number of Mailboxes: ");
				stringBuilder.AppendLine(NumberOfMailboxes.ToString("#,##0"));
			}

			if (ValidFrom == DateTime.MinValue)
			{
				stringBuilder.AppendLine("No Valid From Date");
			}
			else
			{
				stringBuilder.Append("Valid From: ");
				stringBuilder.AppendLine(ValidFrom.ToLongDateString());
			}

			if (ValidTo == DateTime.MaxValue)
			{
				stringBuilder.AppendLine("No Valid To Date");
			}
			else
			{
				stringBuilder.Append("Valid To: ");
				stringBuilder.AppendLine(ValidTo.ToLongDateString());
			}

			if (!CustomMessage.IsNullOrWhiteSpace())
			{
				stringBuilder.Append("Message: ");
				stringBuilder.AppendLine(CustomMessage);
			}

			return stringBuilder.ToString();
		}

		internal static License GenerateEvaluationLicense(ILicensedApplication application, License basisLicense)
		{
			var license = new License(application.Product, application.ProductLicenceVersion);

			if (
				basisLicense != null
				&& basisLicense.LicensedProduct == application.Product
				&& basisLicense.LicenseDisplayType != LicenceDisplayTypes.EvaluationVersion
			)
			{
				license.OrganisationName = basisLicense.OrganisationName;
				license.OrganisationCountry = basisLicense.OrganisationCountry;
				license.OrganisationId = basisLicense.OrganisationId;
			}
			else
			{
				license.OrganisationName = "Evaluation License";
				license.OrganisationCountry = string.Empty;
				license.OrganisationId = 0;
			}

			license.LicenseType = LicenceTypes.Standard;
			license.LicenseDisplayType = LicenceDisplayTypes.EvaluationVersion;
			license.NumberOfMailboxes = application.EvaluationLicenceNumberOfMailboxes;
			license.NumberOfLicenses = application.EvaluationLicenceNumberOfLicences;
			license.CustomMessage = "For evaluation purposes only";
			license.Issued = DateTime.UtcNow;
			license.IssueBasis = application.EvaluationLicenceIssueBasis;
			license.ValidFrom = DateTime.Today;
			license.ValidTo = license.ValidFrom.AddDays(30);

			license.GenerateLicenseKeys(); // This method creates a license key and a derived key
			license.ValidLicense = TripleState.Yes;

			return license;
		}
		#endregion

		#region Upload Location Name
		/// <summary>
		/// Builds a filename suitable for uploading a license to a central server
		/// based upon primary id and derived key.
		/// This can be overridden to ensure that each product has a unique
		/// filename.
		/// </summary>
		public string GenerateUploadBasisFileName()
		{
			return GenerateUploadBasisFileName(this);
		}

		/// <summary>
		/// Builds a filename suitable for uploading a license to a central server based upon primary id and
		/// derived key. This can be overridden to ensure that each product has a unique filename.
		/// </summary>
		/// <param name="licence"> </param>
		public static string GenerateUploadBasisFileName(License licence)
		{
			return GenerateUploadBasisFileName(licence.PrimaryId, licence.DerivedKey);
		}

		/// <summary>
		/// Builds a filename suitable for uploading a license to a central server based upon primary id and
		/// derived key. This can be overridden to ensure that each product has a unique filename.
		/// </summary>
		/// <param name="primaryId"> </param>
		/// <param name="derivedKey"> </param>
		public static string GenerateUploadBasisFileName(int primaryId, string derivedKey)
		{
			return string.Format("{0:00000000}-{1}", primaryId, derivedKey);
		}
		#endregion

		#region ExceptionHandling.IExtendedExceptionDetails Members

		void Evtalor.ExceptionHandling.IExtendedExceptionDetails.AddToStringBuilder(StringBuilder sb)
		{
			sb.Append("License: ");

			if (LicenseDisplayType == LicenceDisplayTypes.EvaluationVersion)
			{
				var organisationId = OrganisationId;

				if (organisationId == 0)
				{
					sb.AppendLine("Evaluation License (Default)");
				}
				else
				{
					sb.Append(OrganisationName);
					sb.AppendLine(" (Evaluation License)");
				}
			}
			else
			{
				sb.Append(LicenseKey);
				sb.Append(", issued to ");
				sb.AppendLine(OrganisationName);
			}
		}

		#endregion

		#region De-serialise From Legacy Text

		/// <summary>
		/// The legacy license text.
		/// </summary>
		public string LegacyText { get; private set; }

		/// <summary>
		/// The legacy license data.
		/// </summary>
		public string LegacyData { get; private set; }

		#endregion

		#region Registry Location

		private static class Constants
		{
			// Root Node
			internal const string XML_ELEMENT_NAME_ROOT = "License";

			// Root Attributes
			internal const string XML_ATTRIBUTE_NAME_SCHEMA_VERSION = "Version";

			// License Details
			internal const string XML_ELEMENT_NAME_LICENSE_DETAILS = "LD";

			internal const string XML_ELEMENT_NAME_PRIMARY_ID = "PID";
			internal const string XML_ELEMENT_NAME_PRODUCT = "P";
			internal const string XML_ELEMENT_NAME_PRODUCT_LICENSE_VERSION = "PLV";
			internal const string XML_ELEMENT_NAME_ISSUE_DATE = "ID";
			internal const string XML_ELEMENT_NAME_ORGANISATION_NAME = "ON";
			internal const string XML_ELEMENT_NAME_ORGANISATION_COUNTRY = "OC";
			internal const string XML_ELEMENT_NAME_ORGANISATION_ID = "OID";
			internal const string XML_ELEMENT_NAME_ISSUE_BASIS = "IB";
			internal const string XML_ELEMENT_NAME_LICENSE_TYPE = "LT";
			internal const string XML_ELEMENT_NAME_LICENSE_DISPLAY_TYPE = "LDT";
			internal const string XML_ELEMENT_NAME_NUMBER_OF_LICENSES = "NL";
			internal const string XML_ELEMENT_NAME_NUMBER_OF_MAILBOXES = "NM";
			internal const string XML_ELEMENT_NAME_MESSAGE = "M";
			internal const string XML_ELEMENT_NAME_VALID_FROM = "VF";
			internal const string XML_ELEMENT_NAME_VALID_TO = "VT";
			// ReSharper disable once InconsistentNaming
			[Obsolete("Activation is no longer supported but this element is retained for backwards compatibility")]
			internal const string XML_ELEMENT_NAME_REQUIRES_ACTIVIATION = "RA";

			// License Data
			internal const string XML_ELEMENT_NAME_LICENSE_VALIDATION = "LV";
			internal const string XML_ELEMENT_NAME_LICENSE_KEY = "LK";

			// Old style xml schema attributes
			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ELEMENT_FRIENDLY_NAME_LICENSE_KEY = "Key";
			internal const string XML_ELEMENT_FRIENDLY_NAME_ISSUED_TO = "IssuedTo";
			internal const string XML_ELEMENT_FRIENDLY_NAME_VALID_FROM = "ValidFrom";
			internal const string XML_ELEMENT_FRIENDLY_NAME_VALID_TO = "ValidTo";

			// Registry keys
			internal const string KEY_NAME_LICENSE = "License";

			// Registry Values
			internal const string VALUE_NAME_LICENSE_ID = "License Id";
			internal const string VALUE_NAME_LICENSE_KEY = "License Key";
			internal const string VALUE_NAME_LICENSE_SCHEMA_VERSION = "License Schema Version";
			internal const string VALUE_NAME_PRODUCT_LICENSE_VERSION = "Product License Version";
			internal const string VALUE_NAME_ISSUED = "Issued";
			internal const string VALUE_NAME_ORGANISATION_NAME = "Organisation Name";
			internal const string VALUE_NAME_ORGANISATION_COUNTRY = "Organisation Country";
			internal const string VALUE_NAME_ORGANISATION_ID = "Organisation Id";
			internal const string VALUE_NAME_ISSUE_BASIS = "Issue Basis";
			internal const string VALUE_NAME_LICENSE_TYPE = "License Type";
			internal const string VALUE_NAME_LICENSE_DISPLAY_TYPE = "License Display Type";
			internal const string VALUE_NAME_NUMBER_OF_LICENSES = "Number of Licenses";
			internal const string VALUE_NAME_NUMBER_OF_MAILBOXES = "Number of Mailboxes";
			internal const string VALUE_NAME_MESSAGE = "Message";
			internal const string VALUE_NAME_VALID_FROM = "Valid From";
			internal const string VALUE_NAME_VALID_TO = "Valid To";
			internal const string VALUE_NAME_IS_REISSUED = "Is Reissued";


			// Schema Version
			internal const string CURRENT_SCHEMA_VERSION = "2.0";
		}

		/// <summary>
		/// Store the license in the registry
		/// </summary>
		public void SerialiseToRegistry(ILicensedApplication application)
		{
			SerialiseToRegistry(application, false);
		}

		/// <summary>
		/// Store the license in the registry
		/// </summary>
		public void SerialiseToRegistry(ILicensedApplication application, bool isReissued)
		{
			if (LicensedProduct == Products.NotSet)
				throw new InvalidOperationException("The Product type is not valid for serialisation");

			var fullKeyName = RegistryUtilities.Combine(application.RootRegistryKeyName, Constants.KEY_NAME_LICENSE);

			var registryHive = RegistryHive.LocalMachine;
			if (IssueBasis == LicenceIssueBasis.PerUser)
				registryHive = RegistryHive.CurrentUser;

			using (var key = RegistryKeyEx.CreateKey(registryHive, fullKeyName))
			{
				key.SetValue(Constants.VALUE_NAME_LICENSE_ID, PrimaryId);

				key.SetOrDeleteValue(Constants.VALUE_NAME_LICENSE_SCHEMA_VERSION, LicenseSchemaVersion);
				key.SetOrDeleteValue(Constants.VALUE_NAME_PRODUCT_LICENSE_VERSION, ProductLicenseVersion);
				key.SetOrDeleteValue(Constants.VALUE_NAME_ISSUED, Issued, DateTime.MinValue);
				key.SetOrDeleteValue(Constants.VALUE_NAME_ORGANISATION_NAME, OrganisationName);
				key.SetOrDeleteValue(Constants.VALUE_NAME_ORGANISATION_COUNTRY, OrganisationCountry);
				key.SetValue(Constants.VALUE_NAME_ORGANISATION_ID, OrganisationId);
				key.SetValue(Constants.VALUE_NAME_ISSUE_BASIS, (Enum)IssueBasis);
				key.SetValue(Constants.VALUE_NAME_LICENSE_TYPE, (Enum)LicenseType);
				key.SetValue(Constants.VALUE_NAME_LICENSE_DISPLAY_TYPE, (Enum)LicenseDisplayType);
				key.SetOrDeleteValue(Constants.VALUE_NAME_MESSAGE, CustomMessage);
				key.SetValue(Constants.VALUE_NAME_NUMBER_OF_LICENSES, NumberOfLicenses);
				key.SetValue(Constants.VALUE_NAME_NUMBER_OF_MAILBOXES, NumberOfMailboxes);
				key.SetOrDeleteValue(Constants.VALUE_NAME_VALID_FROM, ValidFrom, DateTime.MinValue);
				key.SetOrDeleteValue(Constants.VALUE_NAME_VALID_TO, ValidTo, DateTime.MaxValue);

				// generate keys
				GenerateLicenseKeys();

				// write to registry
				key.SetOrDeleteValue(Constants.VALUE_NAME_LICENSE_KEY, LicenseKey);

				if (isReissued)
				{
					IsReissued = TripleState.Yes;
					key.SetValue(Constants.VALUE_NAME_IS_REISSUED, true);
				}
				else
				{
					IsReissued = TripleState.No;
					key.DeleteValue(Constants.VALUE_NAME_IS_REISSUED);
				}
			} // using RegistryKey
		}

		/// <summary>
		/// Gets an instance of the License class from the registry, but searches both
		/// local machine and current user. This returns local machine where local machine
		/// keys exist and are not for an evaluation version. If current user might be
		/// valid then current user is returned, as long as local machine is not for an
		/// evaluation version.
		/// </summary>
		public static License DeserialiseFromRegistry(ILicensedApplication application)
		{
			Guard.NotNull(nameof(application), application);

			if (application.Product == Products.NotSet)
				throw new InvalidOperationException("The application product is not a valid type for de-serialisation");

			return DeserialiseFromRegistry(application.Product, application.RootRegistryKeyName, out _, out _);
		}

		private static License DeserialiseFromRegistry(Products product, string rootKeyName, out License licenseLocalMachine, out License licenseCurrentUser)
		{
			var fullKeyName = RegistryUtilities.Combine(rootKeyName, Constants.KEY_NAME_LICENSE);

			using (var key = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, fullKeyName, false))
			{
				if (key != null)
					licenseLocalMachine = DeserialiseFromRegistry(product, key, StorageLocation.RegistryLocalMachine);
				else
					licenseLocalMachine = null;
			}

			using (var key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, fullKeyName, false))
			{
				if (key != null)
					licenseCurrentUser = DeserialiseFromRegistry(product, key, StorageLocation.RegistryCurrentUser);
				else
					licenseCurrentUser = null;
			}

			License result = null;

			if (licenseLocalMachine != null && licenseCurrentUser != null)
			{
				// this is the "complex" case, where we have two license objects and must pick one
				// to use

				var machineEvaluation = licenseLocalMachine.LicenseDisplayType == LicenceDisplayTypes.EvaluationVersion;
				var userEvaluation = licenseCurrentUser.LicenseDisplayType == LicenceDisplayTypes.EvaluationVersion;

				// if only one is an evaluation licence, use the other licence object
				// if both are evaluation licences, or both are NOT evaluation licences, use logic below

				// 1)
				if (!machineEvaluation && userEvaluation)
					result = licenseLocalMachine;

				// 2)
				else if (machineEvaluation && !userEvaluation)
					result = licenseCurrentUser;

				// 3)
				if (result == null)
				{
					if (licenseLocalMachine.Issued >= licenseCurrentUser.Issued)
						result = licenseLocalMachine;
					else
						result = licenseCurrentUser;
				}
			}
			else if (licenseLocalMachine != null)
			{
				result = licenseLocalMachine;
			}
			else if (licenseCurrentUser != null)
			{
				result = licenseCurrentUser;
			}

			return result;
		}

		private static License DeserialiseFromRegistry(Products product, RegistryKeyEx key, StorageLocation storageLocation)
		{
			License license = null;

			if (key.GetValueCount() > 0)
			{
				license = new License(product);

				var issued = key.GetValue(Constants.VALUE_NAME_ISSUED) as string;
				if (issued != null)
					license.SetIssued(issued);

				license.PrimaryId = key.GetValue<int>(Constants.VALUE_NAME_LICENSE_ID, license.PrimaryId);

				license.LicenseSchemaVersion = key.GetValue(Constants.VALUE_NAME_LICENSE_SCHEMA_VERSION,
					license.LicenseSchemaVersion);
				license.ProductLicenseVersion = key.GetValue(Constants.VALUE_NAME_PRODUCT_LICENSE_VERSION,
					license.ProductLicenseVersion);

				license.OrganisationName = key.GetValue<string>(Constants.VALUE_NAME_ORGANISATION_NAME,
					license.OrganisationName);
				license.OrganisationCountry = key.GetValue<string>(Constants.VALUE_NAME_ORGANISATION_COUNTRY,
					license.OrganisationCountry);
				license.OrganisationId = key.GetValue<int>(Constants.VALUE_NAME_ORGANISATION_ID, license.OrganisationId);

				license.IssueBasis = key.GetValue(Constants.VALUE_NAME_ISSUE_BASIS, license.IssueBasis);
				license.LicenseType = key.GetValue(Constants.VALUE_NAME_LICENSE_TYPE, license.LicenseType);

				license.LicenseDisplayType = key.GetValue(Constants.VALUE_NAME_LICENSE_DISPLAY_TYPE, license.LicenseDisplayType);
				license.CustomMessage = key.GetValue<string>(Constants.VALUE_NAME_MESSAGE, license.CustomMessage);

				license.NumberOfLicenses = key.GetValue<int>(Constants.VALUE_NAME_NUMBER_OF_LICENSES,
					license.NumberOfLicenses);
				license.NumberOfMailboxes = key.GetValue<int>(Constants.VALUE_NAME_NUMBER_OF_MAILBOXES,
					license.NumberOfMailboxes);

				license.ValidFrom = key.GetDateTime(Constants.VALUE_NAME_VALID_FROM, license.ValidFrom, DateTimeKind.Unspecified);
				license.ValidTo = key.GetDateTime(Constants.VALUE_NAME_VALID_TO, license.ValidTo, DateTimeKind.Unspecified);

				// generate keys
				license.GenerateLicenseKeys();

				// check license key in registry matches generated key
				var keyInReg = key.GetValue<string>(Constants.VALUE_NAME_LICENSE_KEY, string.Empty);
				if (string.Equals(keyInReg, license.LicenseKey))
				{
					license.ValidLicense = TripleState.Yes;
				}
				else
				{
					license.ValidLicense = TripleState.No;
					license.LicenseKey = null;
					license.DerivedKey = null;
				}

				var isReissued = key.GetValue(Constants.VALUE_NAME_IS_REISSUED, false);
				license.IsReissued = isReissued ? TripleState.Yes : TripleState.No;

				if (storageLocation == StorageLocation.RegistryLocalMachine)
					license.DeserialisationSource = DeserialisationSources.RegistryLocalMachine;
				else if (storageLocation == StorageLocation.RegistryCurrentUser)
					license.DeserialisationSource = DeserialisationSources.RegistryCurrentUser;
			}

			return license;
		}

		/// <summary>
		/// Deletes the license from the registry.
		/// </summary>
		/// <param name="application"></param>
		/// <param name="storageLocation"></param>
		public static void DeleteFromRegistry(ILicensedApplication application, StorageLocation storageLocation)
		{
			Guard.NotNull(nameof(application), application);

			try
			{
				if (storageLocation == StorageLocation.RegistryLocalMachine)
				{
					using (var product = RegistryKeyEx.OpenKey(RegistryHive.LocalMachine, application.RootRegistryKeyName, true))
					{
						product?.DeleteSubKey(Constants.KEY_NAME_LICENSE);
					}
				}
				else if (storageLocation == StorageLocation.RegistryCurrentUser)
				{
					using (var product = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, application.RootRegistryKeyName, true))
					{
						product?.DeleteSubKey(Constants.KEY_NAME_LICENSE);
					}
				}
			}
			catch (Exception exception)
			{
				throw new InvalidOperationException("Failed to delete licence details from the registry", exception);
			}
		}
		#endregion
	}
}
