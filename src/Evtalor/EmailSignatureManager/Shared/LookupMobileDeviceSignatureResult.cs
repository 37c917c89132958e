/*
 * Holds one mailbox's mobile-device signature together with the lookup that found it. It is built
 * either from a signature service response or from a database row. The response path selects the
 * template whose id is the response's mobile signature and sets Active only when such a template
 * is chosen. The row paths read the template fields, the active flag and an optional generation
 * time through LoadSignatureFromRow. SerialiseTo writes the signature to a working folder for the
 * primary address.
 */
#region Using Directives

using System;
using System.Data;
using System.IO;
using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

#endregion

namespace Evtalor.EmailSignatureManager.Shared
{
	public class LookupMobileDeviceSignatureResult : LookupRecord
	{

		internal LookupMobileDeviceSignatureResult(string emailAddress)
			: base(LookupSource.EmailAddress, emailAddress)
		{
			Info = null;
			Signature = null;
			// DateTime.MinValue serves as the no-time value here, and also as the default when a
			// row lacks a generation time.
			WhenGeneratedUtc = DateTime.MinValue;
		}

		internal LookupMobileDeviceSignatureResult(LookupRecord lookup)
			: base(lookup)
		{
			Info = null;
			Signature = null;
			WhenGeneratedUtc = DateTime.MinValue;
		}

		public LookupMobileDeviceSignatureResult(LookupSource source, string value, GetSignaturesResponse response)
			: base(source, value)
		{
			Info = response.DeploymentInformation;
			if (Info != null)
				Identifier = Utilities.ConvertGuidToId(Info.AccountIdentifier);


			var data = response.Data;
			// A MobileSignature of 0 or less, or missing data or templates, leaves the record
			// inactive with no signature. Otherwise GetById picks that template and AsType
			// converts it to Signature.
			if ((data != null) && (data.Templates != null) && (data.MobileSignature > 0))
			{
				Active = true;
				Signature = data.Templates.GetById(data.MobileSignature).AsType<Signature>();
			}
			else
			{
				Active = false;
				Signature = null;
			}

			WhenGeneratedUtc = DateTime.MinValue;
		}

		internal LookupMobileDeviceSignatureResult(Guid identifier, DataRow row)
			: base(LookupSource.Identifier, row)
		{
			Identifier = Utilities.ConvertGuidToId(identifier);

			LoadSignatureFromRow(row);
		}

		internal LookupMobileDeviceSignatureResult(ADUser user, DataRow row)
			: base(LookupSource.UserPrincipalName, user.UserPrincipalName)
		{
			EmailAddress = user.GetPrimarySMTPAddress();
			Identifier = Utilities.ConvertGuidToId(user.Identifier);
			Usage = user.GetEmailAddressUsage();

			Info = null;

			LoadSignatureFromRow(row);
		}

		public UserDeployment.DeploymentInformation Info { get; private set; }

		public ISignature Signature { get; private set; }

		public DateTime WhenGeneratedUtc { get; private set; }


		/// <summary>
		/// A TemplateID that is not an int, such as DBNull, becomes 0, and a name that is not a
		/// string becomes '&lt;Unknown Signature&gt;'. Convert.ToString turns DBNull HTML or text
		/// into an empty string. Active must hold a convertible value, because Convert.ToBoolean
		/// throws on DBNull. The WhenGeneratedUtc column is optional and falls back to MinValue.
		/// </summary>
		internal void LoadSignatureFromRow(DataRow row)
		{
			var signature = new Signature();

			object templateIdObject = row[ "TemplateID" ];
			if (templateIdObject is int templateID)
				signature.Id = templateID;
			else
				signature.Id = 0;

			if (row[ "TemplateName" ] is string templateName)
				signature.Name = templateName;
			else
				signature.Name = "<Unknown Signature>";
			
			signature.HTML = Convert.ToString(row["SignatureHtml"]);
			signature.Text = Convert.ToString(row["SignatureText"]);

			Signature = signature;


			Active = Convert.ToBoolean(row[ "Active" ]);
			if (row.ContainsField("WhenGeneratedUtc"))
				WhenGeneratedUtc = row.GetDateTimeFieldValue("WhenGeneratedUtc", DateTime.MinValue, DateTimeKind.Utc);
			else
				WhenGeneratedUtc = DateTime.MinValue;
		}

		internal void SetDeploymentInformation(UserDeployment deployment)
		{
			if (deployment != null)
				Info = UserDeployment.DeploymentInformation.Deserialise(deployment.Information);
		}

		/// <summary>
		/// Returns true only when the signature is a concrete Signature, the address is not blank,
		/// and the file that Serialise returns exists afterwards.
		/// </summary>
		internal bool SerialiseTo(WorkingFolder folder, string primaryEmailAddress)
		{
			if (Signature is Signature signature)
			{
				if (!string.IsNullOrWhiteSpace(primaryEmailAddress))
				{
					FileInfo fileInfo = signature.Serialise(folder, primaryEmailAddress, true, WhenGeneratedUtc);
					return fileInfo.Exists;
				}
			}

			return false;
		}
	}
}
