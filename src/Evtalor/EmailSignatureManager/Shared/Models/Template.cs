/*
 * Holds a signature template as a tracked data object: one database row fills it, and it is
 * written back through a DataChangeManager. Every property setter sets IsChanged only when the
 * value really differs, and Populate, Save and cloning end with MarkUnchanged so that the flag
 * reflects only edits made since then. HTML and Text can be fetched later from the source Store on
 * first access instead of being read with the row. Extra properties travel as XML in the row's
 * Data column, with a fallback to a legacy settings format. The nested group types write directory
 * group references to XML and read them back, and the template itself can be exported as limited
 * XML to a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
	public abstract partial class Template : DataObjectBase, ITemplate
	{
		#region Constructors

		protected Template()
		{
			FileName = null;
		}

		/// <summary>
		/// Builds a template from a row. Some definitions are deferred when loadDefinitionsOnDemand
		/// is set, and sourceStore is then the only place they can come from later.
		/// </summary>
		protected Template(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
			: this()
		{
			// Both fields must be set before Populate runs, because Populate reads
			// mLoadDefinitionsOnDemand to decide whether to read the HTML and Text columns.
			mSourceStore = sourceStore;
			mLoadDefinitionsOnDemand = loadDefinitionsOnDemand;

			Populate(reader);
		}

		#endregion

		#region Constants

		[SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Must be consistent with DB column names")]
		public static class Constants
		{
			/// <summary>
			/// Probably an AppendTo value meaning the template applies to every group.
			/// </summary>
			public const string TEMPLATE_APPEND_TO_ALL = "ALL";

			#region Data Sources

			/// <summary>
			/// Template is from Active Directory
			/// </summary>
			public const Int32 TEMPLATE_DATA_SOURCE_ACTIVE_DIRECTORY = 0;


			#endregion

			#region Settings

			internal const String BLANK_SIGNATURE_HTML = "<html><body></body></html>";

			// Use in templates that are created from scratch, add &nbsp; for Outlook Web
			public const string NEW_TEMPLATE_HTML = "<html>\r\n<body>\r\n<div>&nbsp;</div>\r\n</body>\r\n</html>";

			internal const String KEY_HTML_DESIGNED_IN_SOURCE = "HTMLDesignedInSource";

			#endregion

			#region Serialisation

			internal const String XML_ELEMENT_NAME_ROOT = "Template";
			internal const String XML_ATTRIBUTE_NAME_LIMITED = "Limited";

			internal const String XML_ELEMENT_NAME_ID = "Id";
			internal const String XML_ELEMENT_NAME_NAME = "Name";
			internal const String XML_ELEMENT_NAME_TYPE = "Type";
			internal const String XML_ELEMENT_NAME_HTML = "HTML";
			internal const String XML_ELEMENT_NAME_TEXT = "Text";
			internal const String XML_ELEMENT_NAME_SETTINGS = "Settings";

			internal const String XML_ELEMENT_NAME_DATA_ROOT = "Data";
			/// <summary>
			/// Same text as the legacy settings key, so the legacy format and the XML format use
			/// one name for this flag.
			/// </summary>
			internal const String XML_ELEMENT_NAME_DATA_HTML_DESIGNED_IN_SOURCE = KEY_HTML_DESIGNED_IN_SOURCE;
			internal const String XML_ELEMENT_NAME_DATA_ACTIVE = "Active";
			internal const String XML_ELEMENT_NAME_DATA_ENABLED_GROUPS = "EnabledGroups";
			internal const String XML_ELEMENT_NAME_DATA_APPEND_TO = "AppendTo";
			internal const String XML_ELEMENT_NAME_DATA_SCHEDULE_START = "ScheduleStart";
			internal const String XML_ELEMENT_NAME_DATA_SCHEDULE_END = "ScheduleEnd";

			#endregion
		}

		#endregion

		#region Nested Classes

		/// <summary>
		/// Stores a copy of a directory group's identifying values, so a template can keep group
		/// references as XML without holding the live group.
		/// </summary>
		public class SerialisableGroup
		{
			private SerialisableGroup()
			{
				DisplayName = null;
				DistinguishedName = null;
				Identifier = Guid.Empty;
				DomainName = null;
			}

			internal const String XML_ELEMENT_NAME_ROOT = "SerialisableGroup";
			private const String XML_ELEMENT_NAME_DISPLAY_NAME = "DisplayName";
			private const String XML_ELEMENT_NAME_DISTINGUISHED_NAME = "DistinguishedName";
			private const String XML_ELEMENT_NAME_IDENTIFIER = "Identifier";
			private const String XML_ELEMENT_NAME_DOMAIN_NAME = "DomainName";

			public String DisplayName { get; private set; }

			public String DistinguishedName { get; private set; }

			public Guid Identifier { get; private set; }

			public String DomainName { get; private set; }

			/// <summary>
			/// Writes the four values as child elements of one SerialisableGroup element, in the
			/// order that Deserialise accepts in any order.
			/// </summary>
			internal void Serialise(XmlWriter writer)
			{
				Guard.NotNull(nameof(writer), writer);

				writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);

				writer.WriteElementString(XML_ELEMENT_NAME_DISPLAY_NAME, DisplayName);
				writer.WriteElementString(XML_ELEMENT_NAME_DISTINGUISHED_NAME, DistinguishedName);
				writer.WriteElementString(XML_ELEMENT_NAME_IDENTIFIER, Identifier);
				writer.WriteElementString(XML_ELEMENT_NAME_DOMAIN_NAME, DomainName, true);

				writer.WriteEndElement();
			}

			internal static SerialisableGroup Deserialise(XmlReader reader)
			{
				Guard.NotNull(nameof(reader), reader);

				SerialisableGroup returnThis = new SerialisableGroup();

				// The first Read moves onto the first child, and that child's depth becomes the
				// floor. The loop ends once the reader climbs back to the group's own end tag,
				// leaving the reader positioned there.
				Boolean read = reader.Read();
				Int32 expectedDepth = reader.Depth;
				while (read && reader.Depth >= expectedDepth)
				{
					Boolean elementProcessed = false;

					if (reader.NodeType == XmlNodeType.Element)
					{
						elementProcessed = true;

						String elementName = reader.Name;

						switch (elementName)
						{
							case XML_ELEMENT_NAME_DISPLAY_NAME:
								// ReadElementContentAsString already moves past the element, so
								// elementProcessed stops the extra Read at the bottom of the loop
								// from skipping the next sibling.
								returnThis.DisplayName = reader.ReadElementContentAsString();
								break;

							case XML_ELEMENT_NAME_DISTINGUISHED_NAME:
								returnThis.DistinguishedName = reader.ReadElementContentAsString();
								break;

							case XML_ELEMENT_NAME_IDENTIFIER:
								String identifierString = reader.ReadElementContentAsString();
								// The Guid constructor throws FormatException if the stored text
								// is not a valid GUID.
								returnThis.Identifier = new Guid(identifierString);
								break;

							case XML_ELEMENT_NAME_DOMAIN_NAME:
								returnThis.DomainName = reader.ReadElementContentAsString();
								break;

							default:
								elementProcessed = false;
								break;
						}
					}

					// Unknown elements, text and end tags are stepped over one node at a time.
					if (!elementProcessed)
					{
						read = reader.Read();
					}
				}

				return returnThis;
			}

			#region Comparisons

			/// <summary>
			/// Counts as a match on either a case-insensitive distinguished name or an equal
			/// identifier. If both distinguished names are null, String.Equals returns true, so
			/// that also counts as a match.
			/// </summary>
			public Boolean Equals(ADGroup group)
			{
				if (group == null)
				{
					return false;
				}

				if (String.Equals(DistinguishedName, group.DistinguishedName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}

				if (Object.Equals(Identifier, group.Identifier))
				{
					return true;
				}

				return false;
			}

			#endregion

			#region Conversion

			/// <summary>
			/// Takes a snapshot of the group's display (or common) name, distinguished name,
			/// identifier and domain. basis is dereferenced without a check, so it must not be
			/// null.
			/// </summary>
			public static SerialisableGroup FromGroup(ADGroup basis)
			{
				SerialisableGroup returnThis = new SerialisableGroup
				{
					DisplayName = basis.DisplayOrCommonName,
					DistinguishedName = basis.DistinguishedName,
					Identifier = basis.Identifier,
					DomainName = basis.DomainName,
				};

				return returnThis;
			}

			#endregion
		}

		/// <summary>
		/// A subclass to provide support for XML serialisation that is less restrictive than the standard <see cref="List{T}"/>
		/// collection. In particular we want it to be possible to round-trip the value when stored in an <see cref="XmlTemplate"/>
		/// object.
		/// </summary>
		public partial class SerialisableGroupCollection : List<SerialisableGroup>
        {
            private SerialisableGroupCollection()
            {

            }

            internal SerialisableGroupCollection(SerialisableGroupCollection collection) : base(collection)
            {
            }

			public SerialisableGroupCollection(int capacity) : base(capacity)
			{
			}

			/// <summary>
			/// Produces the XML text of the whole collection under a fixed root name. Equal
			/// compares collections by this text.
			/// </summary>
			internal String Serialise()
			{
				StringBuilder buildHere = new StringBuilder();

				using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(buildHere, false, Encoding.Unicode, true))
				{
					Serialise(writer, "SerialisableGroupCollection");
				}

				String returnThis = buildHere.ToString();

				return returnThis;
			}

			internal void Serialise(XmlWriter writer, String elementName)
			{
				Guard.NotNull(nameof(writer), writer);
				Guard.NotNullEmptyOrWhitespace(nameof(elementName), elementName);

				writer.WriteStartElement(elementName);

				foreach (SerialisableGroup group in this)
				{
					group.Serialise(writer);
				}

				writer.WriteEndElement();
			}

			internal static SerialisableGroupCollection Deserialise(XmlReader reader)
			{
				Guard.NotNull(nameof(reader), reader);

				SerialisableGroupCollection returnThis = new SerialisableGroupCollection();

				// An empty element has no children to walk, so Skip moves past it and an empty
				// collection is returned.
				if (reader.IsEmptyElement)
				{
					reader.Skip();
				}
				else
				{
					Boolean read = reader.Read();
					// Steps through the child nodes of the collection element.
					// SerialisableGroup.Deserialise leaves the reader on each group's end tag, and
					// the for-loop's Read then moves on to the next sibling.
					for (Int32 expectedDepth = reader.Depth; read && reader.Depth >= expectedDepth; read = reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element && reader.Name == SerialisableGroup.XML_ELEMENT_NAME_ROOT)
						{
							SerialisableGroup serialisableGroup = SerialisableGroup.Deserialise(reader);

							returnThis.Add(serialisableGroup);
						}
					}
				}

				return returnThis;
			}

			#region Comparisons

			/// <summary>
			/// Two nulls are equal, and one null is not. Otherwise the counts must match and the
			/// serialised XML must match ordinally, so order matters: [A,B] and [B,A] have equal
			/// counts but produce different strings, so they are unequal.
			/// </summary>
			internal static Boolean Equal(SerialisableGroupCollection one, SerialisableGroupCollection two)
			{
				Boolean returnThis = true;

				if (one != null && two != null)
				{
					if (one.Count == two.Count)
					{
						String oneSerialised = one.Serialise();
						String twoSerialised = two.Serialise();

						returnThis = String.Equals(oneSerialised, twoSerialised, StringComparison.Ordinal);
					}
					else
					{
						returnThis = false;
					}
				}
				else if (one != null || two != null)
				{
					returnThis = false;
				}

				return returnThis;
			}

			#endregion
		}

		#endregion

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Int32 mId;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mHTML;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean mHTMLDesignedInSource;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mText;
		/// <summary>
		/// Three states: null means no load has been attempted, and true or false is the outcome of
		/// the last load or assignment.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Boolean? mDefinitionsLoaded = null;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mDescription;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mComments;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EmbeddedImageCollection mImagesToEmbed;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mCreatedBy;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String mModifiedBy;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Store mSourceStore;
		/// <summary>
		/// Fixed at construction; when true, HTML and Text come from mSourceStore on first use.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Boolean mLoadDefinitionsOnDemand;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime mCreatedDateTime = DateTime.MinValue;

		/// <summary>
		/// Null means usage is unknown, which IsInUse reports as null rather than false.
		/// </summary>
		protected ICollection<TemplateUser> _inUseBy;

		public abstract TemplateType Type { get; }

		public abstract TemplateCharacteristics Characteristics { get; }

		#region Internal methods

		/// <summary>
		/// Reads the core and extended columns through the property setters, which mark the object
		/// changed. The MarkUnchanged call at the end clears that, so a freshly loaded template
		/// starts unchanged.
		/// </summary>
		internal override void Populate(IDataReader reader)
		{
			Guard.NotNull(nameof(reader), reader);

			// Core properties
			Id = reader.GetFieldValue<Int32>("ID");
			Name = reader.GetFieldValue<String>("Name");

			// Extended properties
			DataSourceId = reader.GetFieldValue<Int32>("Data_Source");
			Description = reader.GetFieldValue<String>("Description");
			Comments = reader.GetFieldValue<String>("Comments");
			// The base Settings setter ignores the value, so this only has effect in types that
			// override Settings.
			Settings = reader.GetFieldValue<String>("Settings");
			CreatedDateTime = reader.GetDateTimeFieldValue("Created_Time", DateTime.MinValue, DateTimeKind.Unspecified);
			CreatedBy = reader.GetFieldValue<String>("Created_By");
			ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);
			ModifiedBy = reader.GetFieldValue<String>("Modified_By");

			// To avoid reading in the definition when we don't actually need it, we can load it on-demand
			if (!mLoadDefinitionsOnDemand)
			{
				// Setting these through the properties is safe here: LoadDefinitions returns at
				// once when loading on demand is off.
				HTML = reader.GetFieldValue<String>("Template_HTML");
				Text = reader.GetFieldValue<String>("Template_Text");
				DefinitionsAvailable = true;
			}

			// Optional, can be empty or missing
			String data = reader.GetFieldValue<String>("Data");
			if (!String.IsNullOrWhiteSpace(data))
			{
				// The Data column is first parsed as XML, with each element offered to
				// ReadExtendedProperty. When ReadExtendedProperty returns true, this loop does not
				// advance the reader itself, so that call must have moved past the element.
				Boolean readStandardGenericFormat = true;

				try
				{
					using (XmlReader xmlReader = XmlSerialisationUtilities.GetXmlReaderForString(data, true))
					{
						Boolean read = xmlReader.Read();
						while (read)
						{
							Boolean elementProcessed = false;

							if (xmlReader.NodeType == XmlNodeType.Element)
							{
								elementProcessed = ReadExtendedProperty(xmlReader);
							}

							if (!elementProcessed)
							{
								read = xmlReader.Read();
							}
						}
					}
				}
				catch
				{
					// Any parse failure switches to the legacy packed-settings format. Properties
					// already set by a partial XML read before the failure stay set unless the
					// legacy values replace them.
					readStandardGenericFormat = false;
				}

				if (!readStandardGenericFormat)
				{
					SettingCollection settings = SettingCollection.Unpack(data);

					if (settings != null)
					{
						// ReSharper disable once VirtualMemberCallInConstructor
						PopulateFromLegacy(settings);
					}
				}
			}

			MarkUnchanged();
		}

		protected virtual void PopulateFromLegacy(SettingCollection settings)
		{
			// ReSharper disable once VirtualMemberCallInConstructor
			HTMLDesignedInSource = GetValueFromSetting<Boolean>(settings, Constants.KEY_HTML_DESIGNED_IN_SOURCE, false);
		}

		/// <summary>
		/// Loads at most once per object. It returns early when loading on demand is off or after
		/// any earlier attempt, even a failed one, so a false result is never retried. The loaded
		/// values go straight into the fields, bypassing the setters, so loading does not mark the
		/// template changed.
		/// </summary>
		private void LoadDefinitions()
		{
			if (!mLoadDefinitionsOnDemand)
			{
				return;
			}

			if (mDefinitionsLoaded != null)
			{
				return;
			}

			if (mSourceStore != null)
			{
				mDefinitionsLoaded = mSourceStore.LoadTemplateDefinition(Id, out mHTML, out mText);
			}
			else
			{
				throw new ApplicationException("Unable to load template definitions on-demand");
			}
		}

		/// <summary>
		/// Copies every column into the manager's row for this Id. A new row is added and committed
		/// whatever commit says, so that its database identity can be read back. The method returns
		/// whether the data was committed, and it returns true when commit is false for an existing
		/// row.
		/// </summary>
		internal override Boolean Save(DataChangeManager manager, SaveObjectMode mode, Boolean commit = true, Boolean isDuringImport = false)
		{
			Boolean returnThis = false;

			Guard.NotNull(nameof(manager), manager);
			Guard.EnumDefined(nameof(mode), mode);
			Guard.EnumIsNot(nameof(mode), mode, SaveObjectMode.Unknown);

			// ReSharper disable once RedundantAssignment
			Boolean committed = false;

			DataRow objectRow;
			Boolean isNewObject;
			manager.GetRowForObject((Object)Id, "ID", mode, out objectRow, out isNewObject);

			String currentUser = SignUtilities.GetCurrentUserName();

			// Users should not be able directly update the Created by either, but it does no harm to check for NullOrEmpty then
			if (isNewObject || String.IsNullOrWhiteSpace(CreatedBy))
			{
				this.SetCreatedBy(currentUser, isDuringImport);
			}
			else
			{
				this.SetModifiedBy(currentUser, isDuringImport);
			}

			// We use XML because otherwise long strings can get jumbled up in the string form of GUIDs
			StringBuilder extendedProps = new StringBuilder();
			// The XML is built under a Data root through the virtual WriteExtendedProperties,
			// which is the format that Populate parses first.
			using (XmlWriter xmlWriter = XmlSerialisationUtilities.GetXmlWriter(extendedProps, false, Encoding.Unicode, true))
			{
				xmlWriter.WriteStartElement(Constants.XML_ELEMENT_NAME_DATA_ROOT);
				WriteExtendedProperties(xmlWriter);
				xmlWriter.WriteEndElement();
			}

			returnThis |= objectRow.UpdateFieldValue("Name", Name);
			Int32 type = Convert.ToInt32(Type);
			returnThis |= objectRow.UpdateFieldValue("Type", type);
			// Reading HTML and Text here triggers LoadDefinitions, so a template loaded on demand
			// fetches its definitions from the store before they are written.
			returnThis |= objectRow.UpdateFieldValue("Template_HTML", HTML);
			returnThis |= objectRow.UpdateFieldValue("Template_Text", Text);
			returnThis |= objectRow.UpdateFieldValue("Data_Source", DataSourceId);
			returnThis |= objectRow.UpdateFieldValue("Description", Description);
			returnThis |= objectRow.UpdateFieldValue("Comments", Comments);
			returnThis |= objectRow.UpdateFieldValue("Settings", Settings);
			returnThis |= objectRow.UpdateFieldValue("Data", extendedProps);
			returnThis |= objectRow.UpdateFieldValue("Created_Time", CreatedDateTime);
			returnThis |= objectRow.UpdateFieldValue("Created_By", CreatedBy);
			returnThis |= objectRow.UpdateFieldValue("Modified_Time", ModifiedDateTime);
			returnThis |= objectRow.UpdateFieldValue("Modified_By", ModifiedBy);

			if (isNewObject)
			{
				manager.AddNewRowToTable(objectRow);
			}

			// The handler is subscribed only around the commit, and the finally block unsubscribes
			// it even if CommitChanges throws.
			if (commit || isNewObject)
			{
				try
				{
					manager.SubscribeToRowUpdatedHandler();

					committed = manager.CommitChanges(false, !isDuringImport);

					if (committed)
					{
						if (isNewObject)
						{
							// Re-set the group id to the new one just created
							// Pre-SQL 2008 R2 need to use @@Identity
							Id = manager.LastIdentity;

							// Need this for updating relationship tables later
							objectRow["ID"] = Id;

							// Accepting the row after writing the new ID stops that ID from being
							// seen as a pending change on the next commit.
							objectRow.AcceptChanges();
						}

						// Only a successful commit clears the changed flag, so a failed save
						// leaves the template marked changed.
						MarkUnchanged();
					}
				}
				finally
				{
					manager.UnsubscribeFromRowUpdatedHandler();
				}
			}
			else
			{
				committed = true;
			}

			return committed;
		}

		/// <summary>
		/// Derived types can override this to add their own elements; each element must be one that
		/// ReadExtendedProperty can read back.
		/// </summary>
		protected virtual void WriteExtendedProperties(XmlWriter writer)
		{
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_DATA_HTML_DESIGNED_IN_SOURCE, HTMLDesignedInSource);
		}

		#endregion

		#region Properties

		public Int32 Id
		{
			get { return mId; }
			internal set
			{
				if (value != mId)
				{
					mId = value;
					IsChanged = true;
				}
			}
		}

		public String Name
		{
			get { return mName; }
			set
			{
				if (value != mName)
				{
					mName = value;
					IsChanged = true;
				}
			}
		}

		/// <summary>
		/// NOTE: If this is false, no attempt should be made to save the definitions to the store as
		/// we can't rely upon what will be returned by the the HTML and Text properties in this case.
		/// </summary>
		public Boolean DefinitionsAvailable
		{
			// An unattempted load (null) reads as false.
			get { return mDefinitionsLoaded ?? false; }
			internal set { mDefinitionsLoaded = value; }
		}

		public String HTML
		{
			get
			{
				LoadDefinitions();
				return mHTML;
			}
			set
			{
				// The definitions are loaded before the comparison, so the new value is compared
				// with the stored one. A later lazy load also cannot overwrite the value, because
				// mDefinitionsLoaded is then already set.
				LoadDefinitions();
				if (value != mHTML)
				{
					mHTML = value;
					IsChanged = true;
				}
			}
		}

		public virtual String Text
		{
			get
			{
				LoadDefinitions();
				return mText;
			}
			set
			{
				LoadDefinitions();
				if (value != mText)
				{
					mText = value;
					IsChanged = true;
				}
			}
		}

		/// <summary>
		/// The base type always reports source 0, which is TEMPLATE_DATA_SOURCE_ACTIVE_DIRECTORY,
		/// and ignores assignments.
		/// </summary>
		public virtual Int32 DataSourceId
		{
			get { return 0; }
			set { }
		}

		public String Description
		{
			get { return mDescription; }
			set
			{
				if (value != mDescription)
				{
					mDescription = value;
					IsChanged = true;
				}
			}
		}

		public String Comments
		{
			get { return mComments; }
			set
			{
				if (value != mComments)
				{
					mComments = value;
					IsChanged = true;
				}
			}
		}

		/// <summary>
		/// The base type has no settings: it returns null and drops assignments.
		/// </summary>
		public virtual String Settings
		{
			get { return null; }
			set { }
		}

		public Boolean HTMLDesignedInSource
		{
			get { return mHTMLDesignedInSource; }
			set
			{
				if (value != mHTMLDesignedInSource)
				{
					mHTMLDesignedInSource = value;
					IsChanged = true;
				}
			}
		}

		public EmbeddedImageCollection ImagesToEmbed
		{
			get { return mImagesToEmbed; }
			internal set
			{
				// Compared by reference, so adding to or removing from the same collection
				// instance does not mark the template changed.
				if (!ReferenceEquals(value, mImagesToEmbed))
				{
					mImagesToEmbed = value;
					IsChanged = true;
				}
			}
		}

		public Boolean HasImagesToEmbed
		{
			get { return ImagesToEmbed != null && ImagesToEmbed.Count > 0; }
		}

		public DateTime CreatedDateTime
		{
			get { return mCreatedDateTime; }
			internal set
			{
				if (value != mCreatedDateTime)
				{
					mCreatedDateTime = value;
					IsChanged = true;
				}
			}
		}

		public String CreatedBy
		{
			get { return mCreatedBy; }
			internal set
			{
				if (value != mCreatedBy)
				{
					mCreatedBy = value;
					IsChanged = true;
				}
			}
		}

		public String ModifiedBy
		{
			get { return mModifiedBy; }
			internal set
			{
				if (value != mModifiedBy)
				{
					mModifiedBy = value;
					IsChanged = true;
				}
			}
		}

		public ICollection<TemplateUser> InUseBy
		{
			get { return _inUseBy; }
		}

		/// <summary>
		/// Null when usage has not been loaded; otherwise true exactly when at least one user is
		/// listed.
		/// </summary>
		public Boolean? IsInUse
		{
			get
			{
				if (_inUseBy != null)
				{
					return _inUseBy.Count != 0;
				}
				return null;
			}
		}

		public String FileName { get; private set; }

		DateTimeOffset ITemplate.WhenCreatedLocal => CreatedDateTime.ToDateTimeOffset().ToLocalTime();

		DateTimeOffset ITemplate.LastModifiedLocal => ModifiedDateTime.ToDateTimeOffset().ToLocalTime();

		#endregion

		#region Key overrides

		internal override bool IdIsString
		{
			get { return false; }
		}

		/// <summary>
		/// Maps the base class's numeric key onto Id, so setting it goes through Id and marks the
		/// template changed.
		/// </summary>
		internal override int NumericId
		{
			get { return Id; }
			set { Id = value; }
		}

		#endregion

		#region Cloning

		public Template Clone()
		{
			return Clone(TemplateFactory.Instance);
		}

		public Template Clone(TemplateFactory factory)
		{
			// The factory supplies an empty template of the same Type, and ClonePropertiesFrom
			// then fills it in.
			Template returnThis = factory.BuildNewTemplate(Type).ClonePropertiesFrom(this);

			return returnThis;
		}

		/// <summary>
		/// Copies the interface members from any ITemplate, and the Template-only members only when
		/// the source is a Template. The Id is copied too, so the clone refers to the same row.
		/// Reading source.HTML can trigger the source's lazy load. InUseBy is not copied here;
		/// CloneInUseBy does that.
		/// </summary>
		protected virtual Template ClonePropertiesFrom(ITemplate source)
		{
			Id = source.Id;
			Name = source.Name;
			Description = source.Description;

			HTML = source.HTML;
			Text = source.Text;

			// Composite interface :-(
			Template templateSource = source as Template;
			if(templateSource != null)
			{
				DataSourceId = templateSource.DataSourceId;
				HTMLDesignedInSource = templateSource.HTMLDesignedInSource;

				Comments = templateSource.Comments;
				Settings = templateSource.Settings;

				CreatedDateTime = templateSource.CreatedDateTime;
				CreatedBy = templateSource.CreatedBy;
				ModifiedDateTime = templateSource.ModifiedDateTime;
				ModifiedBy = templateSource.ModifiedBy;
			}

			// All the setter calls above mark the clone changed, and this resets it so the clone
			// starts unchanged.
			MarkUnchanged();

			return this;
		}

		protected Template CloneInUseBy(ITemplate source)
		{
			Template templateSource = source as Template;
			if (templateSource?.InUseBy != null)
			{
				// Copies the list into a new one, so the clone's list can change without affecting
				// the source's. The TemplateUser items themselves are shared.
				_inUseBy = new List<TemplateUser>(templateSource.InUseBy);
			}

			return this;
		}

		#endregion

		#region Serialisation

		/// <summary>
		/// It is expected that we will only ever want to serialise templates when limited is set to True. Please leave the
		/// parameter in place unless you know exactly what you're doing!
		/// </summary>
		internal void Serialise(XmlWriter writer, Boolean limited)
		{
			Guard.NotNull(nameof(writer), writer);
			// limited must be true; the Limited attribute records it in the output.
			Guard.IsTrue(nameof(limited), limited, "This method can currently only serialise limited properties");

			writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
			writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_LIMITED, limited);

			writer.WriteElementString(Constants.XML_ELEMENT_NAME_ID, Id);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_NAME, Name);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_TYPE, Type);
			// Writing HTML and Text reads the properties, which can load the definitions from the
			// store.
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_HTML, HTML, true);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_TEXT, Text, true);
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_SETTINGS, Settings, true);

			writer.WriteEndElement();
		}

		internal FileInfo Serialise(WorkingFolder folder, String basisFileName, Boolean limited = true, DateTime? whenGeneratedUtc = null)
		{
			// The file name is the basis name plus ".xml" inside folder.
			FileInfo returnThis = folder.GetFile(basisFileName + ".xml");

			using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(returnThis.FullName, Encoding.Unicode, false))
			{
				Serialise(writer, limited);
			}

			// The timestamps are set after the writer has been disposed, because closing the file
			// would otherwise update the last-write time again.
			if (whenGeneratedUtc != null)
			{
				returnThis.CreationTimeUtc = whenGeneratedUtc.Value;
				returnThis.LastWriteTimeUtc = whenGeneratedUtc.Value;
			}

			return returnThis;
		}

		public static Template Deserialise(FileInfo file)
		{
			Guard.NotNull(nameof(file), file);

			Template returnThis = null;

			using (XmlReader reader = XmlSerialisationUtilities.GetXmlReader(file.FullName))
			{
				// MoveToContent skips the XML declaration and whitespace, so the reader-based
				// overload starts on the root element.
				reader.MoveToContent();

				returnThis = Deserialise(reader);

				// Records where the template came from; FileName has no other setter outside the
				// constructor.
				returnThis.FileName = file.FullName;
			}

			return returnThis;
		}

		#endregion

		#region Other

		/// <summary>
		/// True when every bit of characteristic is set in Characteristics. For example, asking for
		/// the flags A|B when only A is set gives false. Because of how Enum.HasFlag works, a zero
		/// value always gives true.
		/// </summary>
		public Boolean HasCharacteristic(TemplateCharacteristics characteristic)
		{
			return Characteristics.HasFlag(characteristic);
		}

		#endregion
	}
}
