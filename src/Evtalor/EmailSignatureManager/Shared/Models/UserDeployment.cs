/*
 * Represents one row of the User_Deployment table as a change-tracked object tied to an Active
 * Directory user, and writes changes back through a DataChangeManager. Data comes in either from
 * an IDataReader through Populate, which then clears the change flag, or from an ADUser through
 * SetUser. Save compares every property with the matching row column and picks a path. If only
 * timestamps or Active differ on an existing row, a single UPDATE query is run; otherwise the row
 * is committed through the manager. GetUser resolves the ADUser lazily, only once. The nested
 * DeploymentInformation class holds account and data-source details and serialises them to XML,
 * reading back either of two root names.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Xml;

using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
   public partial class UserDeployment : DataObjectBase
   {
      #region Private fields

      /// <summary>
      /// The backing fields below are only written through their properties, whose setters raise
      /// IsChanged only when the value actually differs.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mName = null;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mDistinguishedName = null;

      /// <summary>
      /// Guid.Empty means no identifier is known; StringId is derived from this field, and GetUser
      /// skips the object-id lookup while it is empty.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Guid mIdentifier = Guid.Empty;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mDomainName = null;

      /// <summary>
      /// DateTime.MinValue is the unset value, the same default Populate passes to
      /// GetDateTimeFieldValue for these timestamp columns.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private DateTime mEWSDataStoredUtc = DateTime.MinValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private DateTime mEWSDataLastUsedUtc = DateTime.MinValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mEWSData = null;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private DateTime mMailboxDataStoredUtc = DateTime.MinValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private DateTime mMailboxDataLastUsedUtc = DateTime.MinValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mMailboxData = null;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private DateTime mLatestDeploymentLogFetchedUtc = DateTime.MinValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mLatestDeploymentLog = null;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mDeploymentInformation = null;

      /// <summary>
      /// Caches the resolved ADUser so GetUser does the directory lookups at most once.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private ADUser mUser = null;

      /// <summary>
      /// Set after the first GetUser attempt even when every lookup failed, so a null result is
      /// cached as well and later calls do no further lookups.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private bool mAttemptedUserLoad = false;

      #endregion

      #region Private constructors

      /// <summary>
      /// Active is a plain auto-property outside IsChanged tracking, so its initial value is set
      /// explicitly here.
      /// </summary>
      private UserDeployment()
      {
         Active = false;
      }

      #endregion

      #region Internal constructors
      
      /// <summary>
      /// Builds the object from the current reader row; Populate ends with MarkUnchanged, so the
      /// result starts out unchanged.
      /// </summary>
      internal UserDeployment(IDataReader reader)
         : this()
      {
         Populate(reader);
      }

      /// <summary>
      /// SetUser copies identity fields through the tracked setters, so an object built from a
      /// non-empty user starts out changed and will be written by Save.
      /// </summary>
      internal UserDeployment(ADUser user)
         : this()
      {
         SetUser(user);
      }
      
      #endregion

      #region Internal methods

      internal override void Populate(IDataReader reader)
      {
         Guard.NotNull(nameof(reader), reader);

         // Assigning StringId converts the text ID to a Guid and stores it in Identifier, which is
         // the only real storage for the key.
         StringId = reader.GetFieldValue<string>("ID");
         Name = reader.GetFieldValue<string>("Name");
         DistinguishedName = reader.GetFieldValue<string>("DN");
         DomainName = reader.GetFieldValue<string>("Domain");

         // Active has no change tracking; Save detects a status change only by comparing it with
         // the row's Active column.
         Active = reader.GetFieldValue<bool>("Active");

         // Null timestamp columns come back as DateTime.MinValue with Utc kind, matching the field
         // defaults.
         EWSDataStoredUtc = reader.GetDateTimeFieldValue("EWSDataStoredUtc", DateTime.MinValue, DateTimeKind.Utc);
         EWSDataLastUsedUtc = reader.GetDateTimeFieldValue("EWSDataLastUsedUtc", DateTime.MinValue, DateTimeKind.Utc);
         EWSData = reader.GetFieldValue<string>("EWSData");

         MailboxDataStoredUtc = reader.GetDateTimeFieldValue("MailboxDataStoredUtc", DateTime.MinValue, DateTimeKind.Utc);
         MailboxDataLastUsedUtc = reader.GetDateTimeFieldValue("MailboxDataLastUsedUtc", DateTime.MinValue, DateTimeKind.Utc);
         MailboxData = reader.GetFieldValue<string>("MailboxData");

         LatestDeploymentLogFetchedUtc = reader.GetDateTimeFieldValue("LatestDeploymentLogFetchedUtc", DateTime.MinValue, DateTimeKind.Utc);
         LatestDeploymentLog = reader.GetFieldValue<string>("LatestDeploymentLog");

         // The DeploymentInformation column is held in the Information property.
         Information = reader.GetFieldValue<string>("DeploymentInformation");

         ModifiedDateTime = reader.GetDateTimeFieldValue("ModifiedUtc", DateTime.MinValue, DateTimeKind.Utc);

         // Every setter above may have raised IsChanged; clearing it here makes a freshly loaded
         // object count as unchanged.
         MarkUnchanged();
      }

      /// <summary>
      /// Returns true when nothing differs from the row, when commit is false, or when the write
      /// succeeded; MarkUnchanged is called only after a successful write.
      /// </summary>
      internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
      {
         Guard.NotNull(nameof(manager), manager);
         Guard.EnumDefined<SaveObjectMode>(nameof(mode), mode);
         Guard.EnumIsNot<SaveObjectMode>(nameof(mode), mode, SaveObjectMode.Unknown);

         var successful = false;

         // Finds or creates the dataset row whose ID column equals StringId; isNew reports that no
         // row existed yet.
         manager.GetRowForObject(StringId, "ID", mode, out var row, out var isNew);

         if (isNew)
         {
            // A new row gets its key before any other column is written.
            row["ID"] = StringId;
         }

         // Check for non-key changes first.
         var hasNonMeteredChanges = false;

         // The non-short-circuiting |= means every UpdateFieldValue call still runs after the
         // first change, so the row always receives all current values.
         hasNonMeteredChanges |= row.UpdateFieldValue("Name", Name);
         hasNonMeteredChanges |= row.UpdateFieldValue("DN", DistinguishedName);
         hasNonMeteredChanges |= row.UpdateFieldValue("Domain", DomainName);
         hasNonMeteredChanges |= row.UpdateFieldValue("EWSData", EWSData);
         hasNonMeteredChanges |= row.UpdateFieldValue("MailboxData", MailboxData);
         hasNonMeteredChanges |= row.UpdateFieldValue("LatestDeploymentLog", LatestDeploymentLog);
         hasNonMeteredChanges |= row.UpdateFieldValue("DeploymentInformation", Information);

         var hasMeteredChanges = false;
         var hasActiveStatusChange = false;

         // The timestamp columns are grouped as metered, which lets an existing row with only
         // these changes be written by one direct query.
         hasMeteredChanges |= row.UpdateFieldValue("EWSDataStoredUtc", EWSDataStoredUtc);
         hasMeteredChanges |= row.UpdateFieldValue("EWSDataLastUsedUtc", EWSDataLastUsedUtc);
         hasMeteredChanges |= row.UpdateFieldValue("MailboxDataStoredUtc", MailboxDataStoredUtc);
         hasMeteredChanges |= row.UpdateFieldValue("MailboxDataLastUsedUtc", MailboxDataLastUsedUtc);
         hasMeteredChanges |= row.UpdateFieldValue("LatestDeploymentLogFetchedUtc", LatestDeploymentLogFetchedUtc);
         // Active is tracked separately so a lone status change can use the narrowest query below.
         hasActiveStatusChange = row.UpdateFieldValue("Active", Active);

         if (isNew || hasNonMeteredChanges || hasMeteredChanges || hasActiveStatusChange)
         {
            // Metered changes can be directly updated in the data store with a query without having to update the 
            // metered columns in the data set only.
            // We should use the direct query if there are any metered changes and nothing else that is not metered.

            var queryMadeChanges = false;
            var success = false;

            // The direct-query path needs an existing row, committing enabled, and no non-metered
            // differences; a new row or any other column change goes through the dataset commit
            // instead.
            if (commit && !isNew && !hasNonMeteredChanges)
            {
               // No non-metered changes       

               if (!hasMeteredChanges && hasActiveStatusChange)
               {
                  // Only a value in the active status has changed - should be a fairly common occurrence.

                  const string query = "UPDATE User_Deployment SET Active = @p1 " +
                                       "WHERE ID = @p2";

                  // The result is handled as a count: 1 means success; -2 is treated as no change
                  // made, so the dataset commit below runs instead; any other value leaves success
                  // false without a fallback.
                  var result = manager.ExecuteQuery(query, new object[] { Active, StringId });

                  queryMadeChanges = result != -2;
                  success = result == 1;
               }
               else if (hasMeteredChanges)
               {
                  // Update to metered properties.
                  // Important!  Modified date needs updating AFTER the metered changes flag has been checked.

                  ModifiedDateTime = DateTime.Now;
                  // ModifiedUtc is set only after the metered flag was computed, so it never
                  // counts as a metered change, and the row is updated too so the dataset agrees
                  // with the store.
                  row.UpdateFieldValue("ModifiedUtc", ModifiedDateTime);

                  const string query = "UPDATE User_Deployment " +
                                       "SET EWSDataStoredUtc = @p1, " +
                                       "EWSDataLastUsedUtc = @p2, " +
                                       "MailboxDataStoredUtc = @p3, " +
                                       "MailboxDataLastUsedUtc = @p4, " +
                                       "LatestDeploymentLogFetchedUtc = @p5, " +
                                       "Active = @p6, " +
                                       "ModifiedUtc = @p7 " +
                                       "WHERE ID = @p8";

                  // Timestamps are read from the row that UpdateFieldValue just wrote, and Active
                  // is included so a status change made alongside the timestamps is saved in the
                  // same statement.
                  var result = manager.ExecuteQuery(query, new object[] { row["EWSDataStoredUtc"], row["EWSDataLastUsedUtc"], row["MailboxDataStoredUtc"], row["MailboxDataLastUsedUtc"], row["LatestDeploymentLogFetchedUtc"], Active, ModifiedDateTime, StringId });

                  // Example: one row updated returns 1, so queryMadeChanges and success are both
                  // true and the dataset commit is skipped.
                  queryMadeChanges = result != -2;
                  success = result == 1;
               }
            }

            // Reached for new rows, non-metered changes, commit set to false, or a direct query
            // that returned -2.
            if (!queryMadeChanges)
            {
               if (isNew)
               {
                  // A new row has to be attached to its table before the commit can insert it.
                  manager.AddNewRowToTable(row);
               }

               // Update the modified value before committing.
               ModifiedDateTime = DateTime.Now;
               row["ModifiedUtc"] = ModifiedDateTime;

               if (commit)
               {
                  // With commit set to false, nothing is written here; the row keeps the staged
                  // values for a later commit by the caller.
                  success = manager.CommitChanges(false, !isDuringImport);
               }
            }

            if (success)
            {
               MarkUnchanged();

               successful = true;
            }
            else if (!commit)
            {
               // Without a commit the changes stay staged in the row, so the call counts as
               // successful while the object stays marked changed.
               successful = true;
            }
         }
         else
         {
            // No column differs from the row, so there is nothing to write.
            successful = true;
         }

         return successful;
      }

      /// <summary>
      /// Tries three lookups in turn: by object id in a domain, then by distinguished name, then by
      /// StringId as a name; a failing lookup is logged and the next one is tried.
      /// </summary>
      internal ADUser GetUser()
      {
         if (mUser is null && !mAttemptedUserLoad)
         {
            if (mUser is null && Identifier != Guid.Empty)
            {
               try
               {
                  var domainName = DomainName;

                  if (string.IsNullOrWhiteSpace(domainName))
                  {
                     // A blank DomainName falls back to the domain derived from the distinguished
                     // name.
                     domainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(DistinguishedName);
                  }

                  mUser = ADUser.GetUserFromObjectId(Identifier, domainName: domainName);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex);
               }
            }

            if (mUser is null && !string.IsNullOrEmpty(DistinguishedName))
            {
               try
               {
                  mUser = ADUser.GetUserFromDistinguishedName(DistinguishedName);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex);
               }
            }

            // StringId is derived from Identifier, so this last attempt retries the same identity
            // in its ID-text form as a name.
            if (mUser is null && !string.IsNullOrEmpty(StringId))
            {
               try
               {
                  mUser = ADUser.GetUserFromName(StringId);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex);
               }
            }

            // Set whether or not a user was found, so failed lookups are not repeated on later
            // calls.
            mAttemptedUserLoad = true;
         }

         return mUser;
      }

      /// <summary>
      /// The user must not be null, since it is dereferenced right away; it also fills the cache,
      /// so later GetUser calls return it without a lookup.
      /// </summary>
      internal void SetUser(ADUser user)
      {
         mUser = user;

         // Changing Identifier also changes StringId, and with it the row key that Save uses.
         Identifier = user.Identifier;
         Name = user.DisplayOrCommonName;
         DistinguishedName = user.DistinguishedName;
         DomainName = user.DomainName;
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Only Identifier's private setter and StringId's setter change the key; both go through
      /// this change check.
      /// </summary>
      public Guid Identifier
      {
         [DebuggerStepThrough]
         get => mIdentifier;
         private set
         {
            if (value != mIdentifier)
            {
               mIdentifier = value;
               IsChanged = true;
            }
         }
      }

      public string Name
      {
         [DebuggerStepThrough]
         get => mName;
         set
         {
            if (value != mName)
            {
               mName = value;
               IsChanged = true;
            }
         }
      }

      public string DistinguishedName
      {
         [DebuggerStepThrough]
         get => mDistinguishedName;
         private set
         {
            if (value != mDistinguishedName)
            {
               mDistinguishedName = value;
               IsChanged = true;
            }
         }
      }

      public string DomainName
      {
         [DebuggerStepThrough]
         get => mDomainName;
         private set
         {
            if (value != mDomainName)
            {
               mDomainName = value;
               IsChanged = true;
            }
         }
      }

      /// <summary>
      /// Not tracked by IsChanged; Save compares it with the Active column instead.
      /// </summary>
      public bool Active
      {
         get; internal set;
      }

      public DateTime EWSDataStoredUtc
      {
         [DebuggerStepThrough]
         get => mEWSDataStoredUtc;
         internal set
         {
            if (value != mEWSDataStoredUtc)
            {
               mEWSDataStoredUtc = value;
               IsChanged = true;
            }
         }
      }

      public DateTime EWSDataLastUsedUtc
      {
         [DebuggerStepThrough]
         get => mEWSDataLastUsedUtc;
         internal set
         {
            if (value != mEWSDataLastUsedUtc)
            {
               mEWSDataLastUsedUtc = value;
               IsChanged = true;
            }
         }
      }

      public string EWSData
      {
         [DebuggerStepThrough]
         get => mEWSData;
         internal set
         {
            if (value != mEWSData)
            {
               mEWSData = value;
               IsChanged = true;
            }
         }
      }

      public DateTime MailboxDataStoredUtc
      {
         [DebuggerStepThrough]
         get => mMailboxDataStoredUtc;
         internal set
         {
            if (value != mMailboxDataStoredUtc)
            {
               mMailboxDataStoredUtc = value;
               IsChanged = true;
            }
         }
      }

      public DateTime MailboxDataLastUsedUtc
      {
         [DebuggerStepThrough]
         get => mMailboxDataLastUsedUtc;
         internal set
         {
            if (value != mMailboxDataLastUsedUtc)
            {
               mMailboxDataLastUsedUtc = value;
               IsChanged = true;
            }
         }
      }

      public string MailboxData
      {
         [DebuggerStepThrough]
         get => mMailboxData;
         internal set
         {
            if (value != mMailboxData)
            {
               mMailboxData = value;
               IsChanged = true;
            }
         }
      }

      public DateTime LatestDeploymentLogFetchedUtc
      {
         [DebuggerStepThrough]
         get => mLatestDeploymentLogFetchedUtc;
         internal set
         {
            if (value != mLatestDeploymentLogFetchedUtc)
            {
               mLatestDeploymentLogFetchedUtc = value;
               IsChanged = true;
            }
         }
      }

      public string LatestDeploymentLog
      {
         [DebuggerStepThrough]
         get => mLatestDeploymentLog;
         internal set
         {
            if (value != mLatestDeploymentLog)
            {
               mLatestDeploymentLog = value;
               IsChanged = true;
            }
         }
      }

      public string Information
      {
         [DebuggerStepThrough]
         get => mDeploymentInformation;
         internal set
         {
            if (value != mDeploymentInformation)
            {
               mDeploymentInformation = value;
               IsChanged = true;
            }
         }
      }

      #endregion

      #region Internal properties

      /// <summary>
      /// Tells the base class that StringId, not a numeric ID, is this object's key.
      /// </summary>
      internal override bool IdIsString => true;

      /// <summary>
      /// Has no field of its own; reading converts Identifier to ID text, and writing converts the
      /// text back to a Guid.
      /// </summary>
      internal override string StringId
      {
         [DebuggerStepThrough]
         get => Utilities.ConvertGuidToId(Identifier);
         [DebuggerStepThrough]
         set => Identifier = Utilities.ConvertIdToGuid(value);
      }

      #endregion

      #region Nested type: DeploymentInformation

      public partial class DeploymentInformation
      {
         #region Public constants

         /// <summary>
         /// Only ELEMENT_NAME_ROOT is written; Deserialise also accepts ELEMENT_NAME_ROOT_OLD as a
         /// root.
         /// </summary>
         public const string ELEMENT_NAME_ROOT = "DeploymentInformation";
         public const string ELEMENT_NAME_ROOT_OLD = "UserDeploymentInformation";

         #endregion

         #region Private constants

         private const string ELEMENT_NAME_STATUS_ID = "StatusId";
         private const string ELEMENT_NAME_STATUS_NAME = "StatusName";
         private const string ELEMENT_NAME_ACCOUNT_DISTINGUISHED_NAME = "AccountDistinguishedName";
         private const string ELEMENT_NAME_ACCOUNT_IDENTIFIER = "AccountIdentifier";
         private const string ELEMENT_NAME_ACCOUNT_EMAIL_ADDRESS = "AccountEmailAddress";
         private const string ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE = "DeploymentDataSource";
         private const string ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_ID = "DeploymentDataSourceId";
         private const string ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_NAME = "DeploymentDataSourceName";
         private const string ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_RULE_BASED = "DeploymentDataSourceRuleBased";

         #endregion

         #region Private constructors

         /// <summary>
         /// Starting values: null strings, Guid.Empty, DeploymentDataSource.Unknown and false, so a
         /// null data argument leaves the source fields in these states.
         /// </summary>
         private DeploymentInformation()
         {
            StatusId = null;
            StatusName = null;
            AccountDistinguishedName = null;
            AccountIdentifier = Guid.Empty;
            AccountEmailAddress = null;
            DeploymentDataSource = DeploymentDataSource.Unknown;
            DeploymentDataSourceId = null;
            DeploymentDataSourceName = null;
            DeploymentDataSourceRuleBased = false;
         }

         #endregion

         #region Public constructors

         /// <summary>
         /// The user is required, because Update checks it; data is optional and only fills the
         /// four source fields.
         /// </summary>
         public DeploymentInformation(ADUser user, DeploymentData data)
            : this()
         {
            Update(user);

            if (data != null)
            {
               DeploymentDataSource = data.Source;
               DeploymentDataSourceId = data.SourceId;
               DeploymentDataSourceName = data.SourceName;
               DeploymentDataSourceRuleBased = data.SourceRuleBased;
            }
         }

         #endregion

         #region Public properties

         public string StatusId { get; private set; }

         public string StatusName { get; private set; }

         public string AccountDistinguishedName { get; private set; }

         public Guid AccountIdentifier { get; internal set; }

         public string AccountEmailAddress { get; internal set; }

         public DeploymentDataSource DeploymentDataSource { get; private set; }

         public string DeploymentDataSourceId { get; private set; }

         public string DeploymentDataSourceName { get; private set; }

         public bool DeploymentDataSourceRuleBased { get; private set; }

         #endregion

         #region Internal methods

         /// <summary>
         /// Serialises the <see cref="DeploymentInformation"/> message to an XML string.
         /// </summary>
         /// <param name="omitDeclaration">Omit the XML declaration.</param>
         /// <returns>Returns the XML representation of the data as an XML string.</returns>
         internal string Serialise(bool omitDeclaration)
         {
            // Writes into a StringBuilder using Unicode encoding, so the returned string contains
            // only the serialised element plus the declaration unless omitDeclaration is set.
            var builder = new StringBuilder();
            using (var writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, omitDeclaration))
            {
               Serialise(writer);
            }

            return builder.ToString();
         }

         /// <summary>
         /// Serialises the <see cref="DeploymentInformation"/> message to an XML writer.
         /// </summary>
         /// <param name="writer">The XML writer to write the XML document to.</param>
         public void Serialise(XmlWriter writer)
         {
            // Always writes the current root name, so XML written here never uses the old name.
            Serialise(writer, ELEMENT_NAME_ROOT);
         }

         /// <summary>
         /// Serialises the <see cref="DeploymentInformation"/> message to an XML writer.
         /// </summary>
         /// <param name="writer">The XML writer to write the XML document to.</param>
         /// <param name="elementName">Name of element to use as the root element.</param>
         internal void Serialise(XmlWriter writer, string elementName)
         {
            Guard.NotNull(nameof(writer), writer);
            Guard.NotNullEmptyOrWhitespace(nameof(elementName), elementName);

            // Each property becomes a child element of the given root, in the same order for every
            // call.
            writer.WriteStartElement(elementName);

            writer.WriteElementString(ELEMENT_NAME_STATUS_ID, StatusId);
            writer.WriteElementString(ELEMENT_NAME_STATUS_NAME, StatusName);
            writer.WriteElementString(ELEMENT_NAME_ACCOUNT_DISTINGUISHED_NAME, AccountDistinguishedName);

            writer.WriteElementString(ELEMENT_NAME_ACCOUNT_IDENTIFIER, AccountIdentifier);
            writer.WriteElementString(ELEMENT_NAME_ACCOUNT_EMAIL_ADDRESS, AccountEmailAddress, true);

            writer.WriteElementString(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE, DeploymentDataSource, DeploymentDataSource.Unknown);
            writer.WriteElementString(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_ID, DeploymentDataSourceId);
            writer.WriteElementString(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_NAME, DeploymentDataSourceName);
            writer.WriteElementString(ELEMENT_NAME_DEPLOYMENT_DATA_SOURCE_RULE_BASED, DeploymentDataSourceRuleBased);

            writer.WriteEndElement();
         }

         /// <summary>
         /// Returns null for null, empty or whitespace input, or when no root element with either
         /// accepted name is found.
         /// </summary>
         internal static DeploymentInformation Deserialise(string xml)
         {
            DeploymentInformation information = null;

            if (!string.IsNullOrWhiteSpace(xml))
            {
               using (var reader = XmlSerialisationUtilities.GetXmlReaderForString(xml))
               {
                  // The reader starts on the root element (GetXmlReaderForString moves to it), so that node is looked at first.
                  for (bool read = true; read; read = reader.Read())
                  {
                     if (reader.NodeType == XmlNodeType.Element)
                     {
                        var elementName = reader.Name;

                        // Every matching root element is parsed, so if several appear, the last
                        // one read is the result.
                        if (elementName == ELEMENT_NAME_ROOT || elementName == ELEMENT_NAME_ROOT_OLD)
                        {
                           information = Deserialise(reader);
                        }
                     }
                  }
               }
            }

            return information;
         }

         #endregion

         #region Public methods

         /// <summary>
         /// Refreshes the account fields from the user and leaves the data-source fields untouched;
         /// StatusId comes from Store.MakeDeploymentId for that user.
         /// </summary>
         public void Update(ADUser user)
         {
            Guard.NotNull(nameof(user), user);

            StatusId = Store.MakeDeploymentId(user);
            StatusName = user.DisplayOrCommonName;
            AccountDistinguishedName = user.DistinguishedName;
            AccountIdentifier = user.Identifier;
            AccountEmailAddress = user.GetPrimarySMTPAddress();
         }

         #endregion
      }
      #endregion
   }
}
