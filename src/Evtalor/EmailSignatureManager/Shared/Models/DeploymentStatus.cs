/*
 * Holds one user's deployment status record and moves it between a database row, an in-memory
 * object and a Base64 file form. State is split between identity fields (Id, Identifier,
 * DistinguishedName, Name, EmailAddress, Active) and four DeploymentStatusDetails objects
 * (service, agent, injection and sign). The parameterless constructor creates all four through
 * ResetDetailObjects, and every other constructor chains to it. Populate(reader) reads the
 * identity columns, decodes the Status/Data pair, then fills details from the per-source XML
 * columns only if the Status XML gave none. Save rebuilds the Status XML through PrepareForSave
 * and writes every column, while GetUser resolves the Active Directory account lazily.
 */
using Evtalor.Cryptography;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
   using Enumerations;
   using Evtalor.Common;
   using Evtalor.DataAccessShared;
   using Evtalor.DataAccessShared.Enumerations;
   using Evtalor.RuntimeSupport;
   using Evtalor.RuntimeSupport.ActiveDirectory;
   using Evtalor.RuntimeSupport.Enumerations;
   using System;
   using System.Data;
   using System.Diagnostics;
   using System.IO;
   using System.Text;
   using System.Xml;


   /// <summary>
   /// Represents the status for a <see cref="T:DeploymentConfiguration" /> object's deployment to a <see cref="T:User" />.
   /// </summary>
   public partial class DeploymentStatus : DataObjectBase
   {
      // Fields =================================================================================

      private class Constants
      {
         // INTERNAL ============================================================================

         internal const string KEY_IS_XML = "IS_XML";

         /// <summary>
         /// Element names for the outer document written by Serialise; the Status element there
         /// carries the whole inner status XML as escaped text.
         /// </summary>
         internal const string XML_ELEMENT_NAME_ROOT = "DeploymentStatus";
         internal const string XML_ELEMENT_NAME_ID = "Id";
         internal const string XML_ELEMENT_NAME_IDENTIFIER = "Identifier";
         internal const string XML_ELEMENT_NAME_DISTINGUISHED_NAME = "DistinguishedName";
         internal const string XML_ELEMENT_NAME_NAME = "Name";
         internal const string XML_ELEMENT_NAME_EMAIL_ADDRESS = "EmailAddress";
         internal const string XML_ELEMENT_NAME_OVERALL_RESULT = "OverallResult";
         internal const string XML_ELEMENT_NAME_STATUS = "Status";
         internal const string XML_ELEMENT_NAME_DATA = "Data";
         internal const string XML_ELEMENT_NAME_MODIFIED_DATE_TIME = "ModifiedDateTime";

         /// <summary>
         /// Root of the inner status XML built by PrepareForSave; it shares its text with
         /// XML_ELEMENT_NAME_STATUS but lives one level deeper.
         /// </summary>
         internal const string XML_ELEMENT_NAME_STATUS_ROOT = "Status";

         internal const string XML_ELEMENT_NAME_ACTIVE = "Active";

         [Obsolete("Use the OverallResult property instead")]
         internal const string XML_ELEMENT_NAME_LATEST_RESULT = "LatestResult";
      }

      // PRIVATE =============================================================================

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mId;
      /// <summary>
      /// Guid.Empty means no object identifier is known, and GetUser then skips the lookup by
      /// object id.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private Guid mIdentifier = Guid.Empty;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mDistinguishedName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private string mEmailAddress;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private bool mActive;

      /// <summary>
      /// Cached result of GetUser; together with mAttemptedUserLoad it keeps Active Directory from
      /// being queried on every call.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private ADUser mUser;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      private bool mAttemptedUserLoad;


      // CONSTRUCTION ===========================================================================

      public DeploymentStatus() : base()
      {
         // All four detail objects must exist before anything else runs, because IsChanged,
         // MarkUnchanged and Save use them without null checks.
         this.ResetDetailObjects();
         this.IsXml = false;
      }

      internal DeploymentStatus(IDataReader reader, bool safeMode)
          : this()
      {
         // safeMode is passed straight through; see Populate(IDataReader, bool) for how read
         // errors are handled.
         this.Populate(reader, safeMode);
      }

      internal DeploymentStatus(ADUser user) : this()
      {
         // The id comes from Store.MakeDeploymentId, and SetUser with updateProperties true copies
         // the identifier, distinguished name, name and e-mail from the user, so user must not be
         // null.
         this.Id = Store.MakeDeploymentId(user);
         this.SetUser(user, true);
      }

      public DeploymentStatus(UserDeployment.DeploymentInformation info) : this()
      {
         // Active is not set here and stays false, unlike Populate, which treats a missing Active
         // column as true.
         Guard.NotNull("info", info);

         this.Id = info.StatusId;
         this.Identifier = info.AccountIdentifier;
         this.Name = info.StatusName;
         this.DistinguishedName = info.AccountDistinguishedName;
         this.EmailAddress = info.AccountEmailAddress;
      }


      // BASE METHODS ===========================================================================

      internal override void Populate(IDataReader reader)
      {
         // The base contract uses strict mode, so any field read error propagates to the caller.
         this.Populate(reader, false);
      }


      // INTERNAL METHODS =======================================================================

      /// <summary>
      /// Populates this object from the specified data reader.  If <paramref name="safeMode" /> is
      /// set to TRUE, no exceptions will be thrown if there is a problem reading some of the data
      /// fields.  Instead, the errors will be recorded in the details of this status.
      /// </summary>
      internal void Populate(IDataReader reader, bool safeMode)
      {
         Guard.NotNull("reader", reader);

         // Id and Name are read before the safe-mode block, so a failure on either one throws even
         // when safeMode is TRUE.
         this.Id = reader.GetFieldValue<string>("ID");
         this.Name = reader.GetFieldValue<string>("Name");

         // A missing or null value becomes DateTime.MinValue, which also makes any details that
         // take this time as WhenDeployed count as absent.
         this.ModifiedDateTime = reader.GetDateTimeFieldValue("Modified_Time", DateTime.MinValue, DateTimeKind.Unspecified);

         // We don't actually want to fetch the user at this stage, as then we'll get an invalid
         // user back because we have connected to the wrong domain.  The loading code will rely
         // on the DistinguishedName and other properties in Load Update etc.

         // Populate information about the status details, accounting for different versions of the 
         // status file

         string statusRaw = null;
         string dataRaw = null;
         // Error is the fallback result if the Result field cannot be read in safe mode.
         DeploymentStatusResult resultField = DeploymentStatusResult.Error;
         // TRUE means the corrupt-record branch has already filled the details, so the Status/Data
         // decoding below is skipped.
         bool isPopulationComplete = false;

         if (safeMode)
         {
            // Collects every read error; a non-empty builder afterwards is the only signal that
            // the record is corrupt.
            StringBuilder sb = new StringBuilder();
            bool gotResultField = false;

            // Attempt to read each field separately
            try
            {
               // Each field is read in its own try block, so one bad field still lets the others
               // be read and reported.
               dataRaw = reader.GetFieldValue<string>("Data");
            }
            catch (Exception ex)
            {
               sb.AppendLineIfNotEmpty();
               sb.AppendLine("An error occurred reading the 'Data' field:");
               sb.AppendLine(ex.Message);
            }

            try
            {
               statusRaw = reader.GetFieldValue<string>("Status");
            }
            catch (Exception ex)
            {
               sb.AppendLineIfNotEmpty();
               sb.AppendLine("An error occurred reading the 'Status' field:");
               sb.AppendLine(ex.Message);
            }

            try
            {
               resultField = reader.GetFieldValue<DeploymentStatusResult>("Result");
               gotResultField = true;
            }
            catch (Exception ex)
            {
               sb.AppendLineIfNotEmpty();
               sb.AppendLine("An error occurred reading the 'Result' field:");
               sb.AppendLine(ex.Message);
            }

            // Handle an error
            if (sb.Length > 0)
            {
               // On any error the raw Data and Status values are discarded, and the corruption
               // report becomes the sign details text.
               this.ResetDetailObjects();

               this.SignDeployment.Text =
                   "The information contained in this status record has been corrupted." + Environment.NewLine +
                   "Please use the 'Repair & Compact' function to repair this database." + Environment.NewLine +
                   "The following data errors were found:" + Environment.NewLine +
                   Environment.NewLine +
                   sb.ToString();

               // A Result value that was read successfully is kept even though other fields
               // failed.
               if (gotResultField)
               {
                  this.SignDeployment.Result = resultField;
               }
               else
               {
                  // Explicitly mark this one as an error in case it failed to process
                  this.SignDeployment.Result = DeploymentStatusResult.Error;
               }

               // Using the modified time as WhenDeployed makes HasSignDeployment TRUE, so the
               // report is shown, unless Modified_Time itself was MinValue.
               this.SignDeployment.WhenDeployed = this.ModifiedDateTime;
               this.SignDeployment.ExecutableFullFileName = null;
               this.SignDeployment.ExecutableVersion = null;

               isPopulationComplete = true;
            }
         }
         else
         {
            // Strict mode: exceptions from these reads reach the caller.
            dataRaw = reader.GetFieldValue<string>("Data");
            statusRaw = reader.GetFieldValue<string>("Status");
            resultField = reader.GetFieldValue<DeploymentStatusResult>("Result");
         }


         if (!isPopulationComplete)
         {
            // Decodes the Status and Data pair into the detail objects and sets IsXml.
            Populate(statusRaw, dataRaw, resultField);
         }


         // Details decoded from the Status XML take priority; the separate XML columns are used
         // only when none of the service, agent or injection details has a WhenDeployed other than
         // MinValue.
         bool alreadyHaveDetails = this.HasServiceResult || this.HasAgentResult || this.HasSignatureInjection;

         // All three columns must exist, so rows from an older schema missing any of them skip
         // this step entirely.
         bool moreDetailsAvailable =
             reader.ContainsField("ServiceResultXml") &&
             reader.ContainsField("AgentResultXml") &&
             reader.ContainsField("InjectionResultXml");

         if (!alreadyHaveDetails &&
             moreDetailsAvailable)
         {
            string serviceXml = reader.GetFieldValue<string>("ServiceResultXml");
            // An empty column leaves the existing details object as it is. The date columns are
            // read as Local time, unlike Modified_Time, which is read as Unspecified.
            if (!string.IsNullOrEmpty(serviceXml))
            {
               DateTime serviceTime = reader.GetDateTimeFieldValue("ServiceResultDateTime", DateTime.MinValue, DateTimeKind.Local);
               this.ServiceResult = DeploymentStatusDetails.Deserialise(serviceXml, serviceTime, DeploymentStatusDetailsSource.Service);
            }

            string agentXml = reader.GetFieldValue<string>("AgentResultXml");
            if (!string.IsNullOrEmpty(agentXml))
            {
               DateTime agentTime = reader.GetDateTimeFieldValue("AgentResultDateTime", DateTime.MinValue, DateTimeKind.Local);
               this.AgentResult = DeploymentStatusDetails.Deserialise(agentXml, agentTime, DeploymentStatusDetailsSource.Agent);
            }

            string injectionXml = reader.GetFieldValue<string>("InjectionResultXml");
            if (!string.IsNullOrEmpty(injectionXml))
            {
               DateTime injectionTime = reader.GetDateTimeFieldValue("InjectionResultDateTime", DateTime.MinValue, DateTimeKind.Local);
               this.InjectionResult = DeploymentStatusDetails.Deserialise(injectionXml, injectionTime, DeploymentStatusDetailsSource.Injection);
            }
         }

         // Rows without an Active column are treated as active.
         if (reader.ContainsField("Active"))
         {
            this.Active = reader.GetFieldValue<bool>("Active");
         }
         else
         {
            this.Active = true;
         }

         // Must come last, because every property setter above may have set IsChanged.
         this.MarkUnchanged();
      }


      /// <summary>
      /// Populates the details of this object, based on the supplied XML status and binary data 
      /// buffers that are contained in a deployment status.
      /// </summary>
      private void Populate(string statusRaw, string dataRaw, DeploymentStatusResult resultField)
      {
         // Unpack the data fields
         SettingCollection data = SettingCollection.Unpack(dataRaw);
         // Records written by PrepareForSave always carry IS_XML = true; older records lack the
         // key and default to false, taking the plain-text path below.
         this.IsXml = GetValueFromSetting(data, "IS_XML", false);

         if (this.IsXml)
         {
            if (!string.IsNullOrWhiteSpace(statusRaw))
            {
               // Attempt to load the XML
               try
               {
                  XmlDocument doc = new XmlDocument();
                  doc.LoadXml(statusRaw);

                  // Attempt to find each element
                  DeploymentStatusDetails agentResult = null;

                  // Only direct children of the root are examined, and element names not matched
                  // below are ignored.
                  foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                  {
                     switch (node.Name)
                     {
                        case Constants.XML_ELEMENT_NAME_IDENTIFIER:
                           // The Guid constructor throws on malformed text; the outer catch then
                           // falls back to the non-XML path.
                           this.Identifier = new Guid(node.InnerText);
                           break;

                        case Constants.XML_ELEMENT_NAME_DISTINGUISHED_NAME:
                           this.DistinguishedName = node.InnerText;
                           break;

                        case Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS:
                           this.EmailAddress = node.InnerText;
                           break;

                        case "Details":
                           // A missing Source attribute gives a null source, which matches no case
                           // and is not handled by the legacy switch either, so that Details
                           // element is dropped.
                           XmlAttribute sourceAttr = node.Attributes["Source"];
                           string sourceText = sourceAttr?.Value;

                           bool sourceResolved = true;

                           switch (sourceText)
                           {
                              case "Service":
                                 this.ServiceResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Service);
                                 break;
                              case "Agent":
                                 this.AgentResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Agent);
                                 break;
                              case "Injection":
                                 this.InjectionResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Injection);
                                 break;

                              default:
                                 sourceResolved = false;
                                 break;
                           }

                           // Legacy source names map onto the current detail slots; Generation
                           // details are held aside so they can be merged after the loop.
                           if (!sourceResolved)
                           {
                              // Backwards compatibility with statuses written by earlier versions
                              switch (sourceText)
                              {
                                 case "signserv.exe":
                                    this.ServiceResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Service).TrySetVersion(null);
                                    break;

                                 case "SignAgent":
                                    this.AgentResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Agent);
                                    break;

                                 case "Generation":
                                    agentResult = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Generation);
                                    break;

                                 case "sign.exe":
                                    this.SignDeployment = DeploymentStatusDetails.Deserialise(node, DeploymentStatusDetailsSource.Sign).TrySetVersion(null);
                                    break;
                              }
                           }

                           break;
                     }
                  }

                  // Fold any older generation details into the service result
                  if (agentResult != null &&
                      !string.IsNullOrWhiteSpace(agentResult.Text))
                  {
                     if (this.HasServiceResult)
                     {
                        // Remove the header from the generation details
                        string generationText = agentResult.Text;

                        // Drops the first line only when a newline exists and that line contains "
                        // v" in any case, e.g. "Header v1.0" + NewLine + "Body" leaves "Body".
                        int index = generationText.IndexOf(Environment.NewLine);
                        if (index != -1)
                        {
                           string firstLine = generationText.Substring(0, index);

                           if (firstLine.IndexOf(" v", StringComparison.OrdinalIgnoreCase) != -1)
                           {
                              generationText = generationText.Substring(index + Environment.NewLine.Length);
                           }
                        }

                        // Now fold the generation text into the current text
                        string serviceText = this.ServiceResult.Text;
                        // Produces the trimmed service text, a blank line, a dashed "Signature
                        // Generation" banner, a blank line, then the trimmed generation text.
                        this.ServiceResult.Text =
                           serviceText.Trim() + Environment.NewLine +
                           Environment.NewLine +
                           "--------------------" + Environment.NewLine +
                           "Signature Generation" + Environment.NewLine +
                           "--------------------" + Environment.NewLine +
                           Environment.NewLine +
                           generationText.Trim();
                     }
                     else
                     {
                        // The Generation value is what actually generated the signature in the signserv.exe version.
                        // Move it to the ServiceResult in this case.
                        this.ServiceResult = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Service);
                        // With no dated service result, the generation text becomes the service
                        // text in a fresh details object instead of being appended.
                        agentResult.CopyTo(this.ServiceResult, false, true); // Copy text only into our ServiceResult object
                     }
                  }
               }
               catch (Exception ex)
               {
                  // Clearing IsXml sends control to the non-XML branch, which calls
                  // ResetDetailObjects, so any details decoded before the failure are discarded.
                  ApplicationLog.WriteLine(ReportLogLevel.Error, true, "Failed to de-serialise the status XML");
                  ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.ExceptionDataAndTrace);

                  this.IsXml = false;
               }
            }
            else
            {
               // IS_XML set but a blank Status is handled like an old-format record.
               this.IsXml = false;
            }
         }

         if (!this.IsXml)
         {
            System.Version deployedVersion = null;
            // A VERSION key in Data holds the deployed version for old-format records; it may be
            // absent, leaving deployedVersion null.
            string versionString = GetValueFromSetting(data, "VERSION", (string)null);

            // An improved status format has a version and a complex status in the Data
            // field.  In this case, we ignore the Status field altogether.
            if (!string.IsNullOrWhiteSpace(versionString))
            {
               try
               {
                  deployedVersion = new System.Version(versionString);
               }
               catch (Exception ex)
               {
                  if (ApplicationLog.RawDataLogging)
                  {
                     ApplicationLog.WriteLine(ReportLogLevel.Error, true, "Failed to parse version number '{0}': {1}", versionString, ex.Message);
                  }
               }

               // Some version numbers contain a TEST marker.
               // Attempt to resolve the version number problem.
               if (deployedVersion == null)
               {
                  // Strips a TEST marker before a second parse: "5.2.TEST.1" becomes "5.2.1",
                  // "5.2.TEST" becomes "5.2" and "TEST.5.2" becomes "5.2". If this also fails,
                  // deployedVersion stays null.
                  versionString = versionString.ToUpperInvariant();
                  versionString = versionString.Replace(".TEST.", ".");
                  versionString = versionString.Replace(".TEST", "");
                  versionString = versionString.Replace("TEST.", "");

                  try
                  {
                     deployedVersion = new System.Version(versionString);
                  }
                  catch (Exception ex)
                  {
                     if (ApplicationLog.RawDataLogging)
                     {
                        ApplicationLog.WriteLine(ReportLogLevel.Error, true, "Failed to parse version number '{0}': {1}", versionString, ex.Message);
                     }
                  }
               }
            }

            // In the non-XML layout the whole status lives in the sign details, with the Result
            // column, the raw Status text as its text and the modified time as its deployment
            // time.
            this.ResetDetailObjects();

            this.SignDeployment.SetProperties(resultField, statusRaw, this.ModifiedDateTime, (string)null, deployedVersion).TrySetVersion(new Version(2, 0));
         }
      }

      /// <summary>
      /// Resets our detail objects so they can have data applied to them
      /// </summary>
      private void ResetDetailObjects()
      {
         this.ServiceResult = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Service);
         this.AgentResult = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Agent);
         this.InjectionResult = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Injection);
         this.SignDeployment = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Sign);
      }


      /// <summary>
      /// This method saves the status object to the current data source.  
      /// </summary>
      /// <param name="commit">If set to TRUE, the object will be committed to the underlying data store, otherwise it won't.</param>
      /// <param name="isDuringImport">This setting is relevant if the object is being saved during package import and sync operations.</param>
      internal override bool Save(DataChangeManager manager, SaveObjectMode mode, bool commit = true, bool isDuringImport = false)
      {
         // Rejects a null manager and any mode that is undefined or SaveObjectMode.Unknown.
         Guard.NotNull("manager", manager);
         Guard.EnumDefined("mode", mode);
         Guard.EnumIsNot<SaveObjectMode>("mode", mode, SaveObjectMode.Unknown);

         bool success = false;

         // Always ensure that our configuration settings are up to date with the XML in the raw XML
         string statusXml;
         string data;
         // With forSerialisation FALSE the Status XML holds only the identity fields and sign
         // details; the other three details are stored in their own columns below.
         this.PrepareForSave(false, out statusXml, out data);

         // Get the row for our data
         DataRow row;
         bool newRow;
         // Returns the existing row for this Id, or a new one with newRow set; a new row is not
         // added to the table until later.
         manager.GetRowForObject(this.Id, "ID", mode, out row, out newRow);

         // ID is our primary key, so a new row MUST have it
         if (newRow)
         {
            row["ID"] = this.Id;
         }

         // Alter values that need changing
         bool changed = false;

         // Prepare property values for a reapply
         changed |= row.UpdateFieldValue("Name", this.Name);
         // Stores OverallResult as an int, which is the service result or OK when there is no
         // dated service result.
         changed |= row.UpdateFieldValue("Result", Convert.ToInt32(this.OverallResult));
         changed |= row.UpdateFieldValue("Status", statusXml);
         changed |= row.UpdateFieldValue("Data", data);
         changed |= row.UpdateFieldValue("Active", this.Active);

         bool columnsChanged = false;

         // Set the Service XML etc.
         string serviceXml = this.ServiceResult.Serialise(false);
         columnsChanged |= row.UpdateFieldValue("ServiceResultXml", serviceXml);

         string agentXml = this.AgentResult.Serialise(false);
         columnsChanged |= row.UpdateFieldValue("AgentResultXml", agentXml);

         string injectionXml = this.InjectionResult.Serialise(false);
         columnsChanged |= row.UpdateFieldValue("InjectionResultXml", injectionXml);

         // Dates are tracked separately from other columns so that a dates-only change can use the
         // narrow UPDATE below.
         bool datesChanged = false;
         datesChanged |= row.UpdateFieldValue("ServiceResultDateTime", this.ServiceResult.WhenDeployed);
         datesChanged |= row.UpdateFieldValue("AgentResultDateTime", this.AgentResult.WhenDeployed);
         datesChanged |= row.UpdateFieldValue("InjectionResultDateTime", this.InjectionResult.WhenDeployed);

         // If nothing changed, Save reports success without touching the store or the modified
         // time.
         if (newRow ||
             changed ||
             columnsChanged ||
             datesChanged)
         {
            // The modified time is local time and is only bumped when something is actually
            // written.
            this.ModifiedDateTime = DateTime.Now;
            row.UpdateFieldValue("Modified_Time", this.ModifiedDateTime);

            // In the simple case, if the row isn't new, and we commit changes immediately, then
            // we have to check to see if only the result dates changed.
            bool saved = false;
            bool saveSuccess = false;

            // The shortcut applies only when committing an existing row whose only changes are the
            // three result dates.
            if (commit && !newRow && !changed && !columnsChanged)
            {
               if (datesChanged)
               {
                  int result = manager.ExecuteQuery(
                    "UPDATE Statuses " +
                    "SET ServiceResultDateTime = @p1, " +
                    "AgentResultDateTime = @p2, " +
                    "InjectionResultDateTime = @p3, " +
                    "Modified_Time = @p4 " +
                    "WHERE ID = @p5",
                    row["ServiceResultDateTime"],
                    row["AgentResultDateTime"],
                    row["InjectionResultDateTime"],
                    this.ModifiedDateTime,
                    this.Id);

                  // A result of -2 counts as not saved and falls through to the full commit.
                  // Exactly 1 updated row counts as success, while any other value, such as 0,
                  // ends the save with FALSE.
                  saved = result != (-2);
                  saveSuccess = result == 1;
               }
            }

            if (!saved)
            {
               if (newRow)
               {
                  // New rows join the table before the commit so that CommitChanges includes them.
                  manager.AddNewRowToTable(row);
               }

               if (commit)
               {
                  // The second argument is the inverse of isDuringImport.
                  saveSuccess = manager.CommitChanges(false, !isDuringImport);
               }
            }

            // After a commit that does not succeed, Save returns FALSE and the object stays marked
            // as changed.
            if (saveSuccess)
            {
               this.MarkUnchanged();
               success = true;
            }
            else if (!commit)
            {
               // Without a commit the row has been updated but not persisted, so Save reports
               // success and the object remains marked as changed.
               success = true;
            }
         }
         else
         {
            success = true;
         }

         return success;
      }

      /// <summary>
      /// Builds the inner Status XML in the layout the private Populate reads back. Data is always
      /// a one-entry setting collection with IS_XML = true, so anything saved here is decoded
      /// through the XML path. Null detail objects are skipped.
      /// </summary>
      private void PrepareForSave(bool forSerialisation, out string statusXml, out string data)
      {
         StringBuilder sb = new StringBuilder();
         using (XmlWriter xml = XmlSerialisationUtilities.GetXmlWriter(sb, forSerialisation, Encoding.Unicode, false))
         {
            xml.WriteStartElement(Constants.XML_ELEMENT_NAME_STATUS_ROOT);

            xml.WriteElementString(Constants.XML_ELEMENT_NAME_IDENTIFIER, this.Identifier);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_DISTINGUISHED_NAME, this.DistinguishedName, true);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS, this.EmailAddress, true);

            this.SignDeployment?.Serialise(xml, true);

            // Optionally save the additional details
            if (forSerialisation)
            {
               // Only the file form embeds these three details, since the database form keeps them
               // in dedicated columns.
               this.ServiceResult?.Serialise(xml, true);
               this.AgentResult?.Serialise(xml, true);
               this.InjectionResult?.Serialise(xml, true);
            }

            xml.WriteEndElement();
         }

         statusXml = sb.ToString();

         SettingCollection col = new SettingCollection(1);
         col.Add(Constants.KEY_IS_XML, true);

         data = col.PackToString();
      }

      /// <summary>
      /// Writes the outer DeploymentStatus document. The inner status XML, which here includes all
      /// four details, and the packed Data are embedded as element text. Identifier and
      /// DistinguishedName appear only inside that inner XML.
      /// </summary>
      public string Serialise()
      {
         string statusXml;
         string data;
         this.PrepareForSave(true, out statusXml, out data);

         StringBuilder sb = new StringBuilder();
         using (XmlWriter xml = XmlSerialisationUtilities.GetXmlWriter(sb, true, Encoding.Unicode, false))
         {
            xml.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_ID, this.Id);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_NAME, this.Name);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS, this.EmailAddress, true);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_OVERALL_RESULT, this.OverallResult);

            xml.WriteElementString(Constants.XML_ELEMENT_NAME_STATUS, statusXml);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_DATA, data);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_MODIFIED_DATE_TIME, this.ModifiedDateTime, false);
            xml.WriteElementString(Constants.XML_ELEMENT_NAME_ACTIVE, this.Active);

            xml.WriteEndElement();
         }

         return sb.ToString();
      }

      internal static DeploymentStatus DeserialiseFromFile(string path)
      {
         // Returns null on any failure, including a missing file, invalid Base64 or a
         // deserialisation error; each exception is logged first.
         DeploymentStatus status = null;

         try
         {
            string base64 = null;

            // The file holds Base64 text read as ASCII, and the decoded bytes are interpreted as a
            // Unicode string.
            using (StreamReader sr = new StreamReader(path, Encoding.ASCII))
            {
               base64 = sr.ReadToEnd();
            }

            status = Deserialise(Cryptography.Base64Cryptography.DecodeFromBase64(base64, Encoding.Unicode));
            // Records where the status came from; this is the only place SerialisationFileName is
            // set.
            status.SerialisationFileName = path;
         }
         catch (Exception ex)
         {
            ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.ExceptionDataAndTrace);
            status = null;
         }

         return status;
      }

      internal override void MarkUnchanged()
      {
         // Clears the base flag and each detail object's flag, since IsChanged also consults all
         // four.
         base.MarkUnchanged();

         this.ServiceResult.MarkUnchanged();
         this.InjectionResult.MarkUnchanged();
         this.AgentResult.MarkUnchanged();
         this.SignDeployment.MarkUnchanged();
      }

      public ADUser GetUser()
      {
         // Lookups run at most once between SetUser calls. When all three fail, later calls return
         // null without querying again.
         if (this.mUser == null &&
             !this.mAttemptedUserLoad)
         {
            // First, check the object ID
            if (this.mUser == null &&
                this.Identifier != Guid.Empty)
            {
               // Attempt to get the domain if possible.  If the object comes from the Web Agent,
               // then we won't be able to connect as AD will return an invalid data set.
               try
               {
                  // The domain is taken from the distinguished name so the object-id lookup
                  // targets the right domain; any exception is logged and the next lookup is
                  // tried.
                  string domain = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(this.DistinguishedName);
                  this.mUser = ADUser.GetUserFromObjectId(this.Identifier, null, domain);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.ExceptionDataAndTrace);
               }
            }

            // Second attempt, by distinguished name, only when the first left mUser null.
            if (this.mUser == null &&
                !string.IsNullOrEmpty(this.DistinguishedName))
            {
               try
               {
                  this.mUser = ADUser.GetUserFromDistinguishedName(this.DistinguishedName);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.ExceptionDataAndTrace);
               }
            }

            // Last attempt treats Id as an account name.
            if (this.mUser == null &&
                !string.IsNullOrEmpty(this.Id))
            {
               try
               {
                  this.mUser = ADUser.GetUserFromName(this.Id, null);
               }
               catch (Exception ex)
               {
                  ApplicationLog.WriteFrameworkException(ex, ExceptionLogLevel.ExceptionDataAndTrace);
               }
            }

            // Always assume that we attempted loading once so we don't keep hitting Active Directory
            this.mAttemptedUserLoad = true;
         }

         return this.mUser;
      }

      internal void SetUser(ADUser user, bool updateProperties)
      {
         // Clearing the flag allows GetUser to look the user up again if user is null; a non-null
         // user is returned directly.
         this.mUser = user;
         this.mAttemptedUserLoad = false;

         // When TRUE, user must be non-null. Each assignment goes through a setter that marks the
         // object changed only if the value differs.
         if (updateProperties)
         {
            this.Identifier = user.Identifier;
            this.DistinguishedName = user.DistinguishedName;
            this.Name = user.DisplayOrCommonName;
            this.EmailAddress = user.GetPrimarySMTPAddress();
         }
      }

      #region Public Properties 

      /// <summary>
      /// Setters like this one set IsChanged only on a real change, so assigning the current value
      /// leaves the object unchanged.
      /// </summary>
      public string Id
      {
         [DebuggerStepThrough]
         get
         {
            return this.mId;
         }
         private set
         {
            if (value != this.mId)
            {
               this.mId = value;
               this.IsChanged = true;
            }
         }
      }

      public Guid Identifier
      {
         [DebuggerStepThrough]
         get
         {
            return this.mIdentifier;
         }
         private set
         {
            if (value != this.mIdentifier)
            {
               this.mIdentifier = value;
               this.IsChanged = true;
            }
         }
      }

      public string DistinguishedName
      {
         [DebuggerStepThrough]
         get
         {
            return this.mDistinguishedName;
         }
         private set
         {
            if (value != this.mDistinguishedName)
            {
               this.mDistinguishedName = value;
               this.IsChanged = true;
            }
         }
      }

      public string Name
      {
         [DebuggerStepThrough]
         get
         {
            return this.mName;
         }
         private set
         {
            if (value != this.mName)
            {
               this.mName = value;
               this.IsChanged = true;
            }
         }
      }

      /// <summary>
      /// Gets or sets the primary e-mail address that was replicated into our Active Directory database.
      /// </summary>
      public string EmailAddress
      {
         [DebuggerStepThrough]
         get
         {
            return this.mEmailAddress;
         }
         private set
         {
            if (value != this.mEmailAddress)
            {
               this.mEmailAddress = value;
               this.IsChanged = true;
            }
         }
      }

      /// <summary>
      /// Only the service details decide the result, e.g. an agent result of Error with no dated
      /// service result still gives OK.
      /// </summary>
      public DeploymentStatusResult OverallResult
      {
         get
         {
            if (!this.HasServiceResult)
            {
               return DeploymentStatusResult.OK;
            }

            return this.ServiceResult.Result;
         }
      }

      /// <summary>
      /// The details object always exists after ResetDetailObjects, so "has" means it carries a
      /// deployment time other than MinValue.
      /// </summary>
      public bool HasAgentResult
      {
         [DebuggerStepThrough]
         get
         {
            return this.AgentResult != null &&
                   this.AgentResult.WhenDeployed != DateTime.MinValue;
         }
      }

      public DeploymentStatusDetails AgentResult { get; private set; }

      public bool HasServiceResult
      {
         [DebuggerStepThrough]
         get
         {
            return this.ServiceResult != null &&
                   this.ServiceResult.WhenDeployed != DateTime.MinValue;
         }
      }

      public DeploymentStatusDetails ServiceResult { get; private set; }

      public bool HasSignatureInjection
      {
         [DebuggerStepThrough]
         get
         {
            return this.InjectionResult != null &&
                   this.InjectionResult.WhenDeployed != DateTime.MinValue;
         }
      }

      public DeploymentStatusDetails InjectionResult { get; private set; }

      public bool HasSignDeployment
      {
         [DebuggerStepThrough]
         get
         {
            return this.SignDeployment != null &&
                   this.SignDeployment.WhenDeployed != DateTime.MinValue;
         }
      }

      public DeploymentStatusDetails SignDeployment { get; private set; }

      public bool Active
      {
         [DebuggerStepThrough]
         get
         {
            return this.mActive;
         }
         internal set
         {
            if (value != this.mActive)
            {
               this.mActive = value;
               this.IsChanged = true;
            }
         }
      }

      #endregion Public Properties 

      /// <summary>
      /// TRUE only when the last Populate decoded the Status field as XML without error; the
      /// constructor starts it as FALSE.
      /// </summary>
      internal bool IsXml { get; private set; }

      /// <summary>
      /// Reports TRUE if the base flag or any of the four detail objects is changed; the setter
      /// only affects the base flag.
      /// </summary>
      public override bool IsChanged
      {
         get
         {
            bool changed = base.IsChanged;
            if (!changed)
            {
               if (this.SignDeployment.IsChanged)
               {
                  changed = true;
               }
               else if (this.ServiceResult.IsChanged)
               {
                  changed = true;
               }
               else if (this.AgentResult.IsChanged)
               {
                  changed = true;
               }
               else if (this.InjectionResult.IsChanged)
               {
                  changed = true;
               }
            }

            return changed;
         }
         protected set
         {
            base.IsChanged = value;
         }
      }

      internal string SerialisationFileName { get; private set; }

      /// <summary>
      /// Tells the base class that this object is keyed by the string Id rather than a numeric id.
      /// </summary>
      internal override bool IdIsString
      {
         [DebuggerStepThrough]
         get
         {
            return true;
         }
      }

      internal override string StringId
      {
         [DebuggerStepThrough]
         get
         {
            return this.Id;
         }
         [DebuggerStepThrough]
         set
         {
            // Routes through the private Id setter, so change tracking still applies.
            this.Id = value;
         }
      }
   }
}
