/*
 * Holds one mailbox's signature read from a database row, together with the outcome and SHA-1
 * hashes of its last install. LoadSignatureFromRow fills the template fields in the same way as
 * the mobile lookup, but it requires every column, including the generation time and the
 * last-install columns. Sha1Of produces hashes in the format the stored hash columns hold, so new
 * content can be compared with them.
 */
#region Using Directives

using System;
using System.Data;
using Evtalor.Common.Signatures.Injection;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

#endregion

namespace Evtalor.EmailSignatureManager.Shared
{
	public class LookupOWASignatureResult : LookupRecord
	{
		private LookupOWASignatureResult(LookupRecord basis)
			: base(basis)
		{			}

		internal LookupOWASignatureResult(ADUser user, DataRow row)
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

		public string LastInstalledHtmlSha1 { get; private set; }

		public string LastInstalledTextSha1 { get; private set; }

		public bool LastInstallResult { get; private set; }

		public DateTime WhenGeneratedUtc { get; private set; }


		/// <summary>
		/// Unlike the mobile lookup, WhenGeneratedUtc is read without a ContainsField check.
		/// LastInstallResult must not be DBNull, because Convert.ToBoolean throws on it. Hash
		/// columns holding DBNull become empty strings.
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
			
			signature.HTML = Convert.ToString(row[ "SignatureHtml" ]);
			signature.Text = Convert.ToString(row[ "SignatureText" ]);

			Signature = signature;


			Active = Convert.ToBoolean(row[ "Active" ]);
			WhenGeneratedUtc = row.GetDateTimeFieldValue("WhenGeneratedUtc", DateTime.MinValue, DateTimeKind.Utc);
			LastInstallResult = Convert.ToBoolean(row[ "LastInstallResult" ]);
			LastInstalledHtmlSha1 = Convert.ToString(row[ "LastInstalledHtmlSha1" ]);
			LastInstalledTextSha1 = Convert.ToString(row[ "LastInstalledTextSha1" ]);
		}

		/// <summary>
		/// The SHA-1 recorded for installed content (blank for none), as the hex digits the 40-character columns hold.
		/// </summary>
		internal static string Sha1Of(string content)
		{
			return (content ?? string.Empty).GenerateSha1Hash().EncodeToHexString();
		}

		/// <summary>
		/// A null deployment leaves Info unchanged; otherwise Info is replaced by the deserialised
		/// information.
		/// </summary>
		internal void SetDeploymentInformation(UserDeployment deployment)
		{
			if (deployment != null)
				Info = UserDeployment.DeploymentInformation.Deserialise(deployment.Information);
		}
	}
}
