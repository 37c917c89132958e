using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Enumerations
{
	/// <summary>Represents the valid values for enumerating Evtalor products.</summary>
	public enum Products
	{
		/// <summary>The product is Folder Permissions Manager.</summary>
		[SerialisableEnum("FPM")]
		FolderPermissionsManager = 1,

		/// <summary>The product is Out of Office Manager.</summary>
		[SerialisableEnum("OOM")]
		OutOfOfficeManager,

		/// <summary>The product is Auto Archive Manager.</summary>
		[SerialisableEnum("AAM")]
		AutoArchiveManager,

		/// <summary>The product is Mailbox Manager.</summary>
		[SerialisableEnum("MBM")]
		MailboxManager,

		/// <summary>The product is Email Signature Manager.</summary>
		[SerialisableEnum("ESM")]
		EmailSignatureManager,

		/// <summary>The product is OOE.</summary>
		[SerialisableEnum("OOE")]
		OutOfOfficeExtender,

		/// <summary>The product is a Looker client such as Adapt, or Web Component.</summary>
		[SerialisableEnum("LOOK")]
		LOOK,

		/// <summary>The product is the Looker Web Component client.</summary>
		[SerialisableEnum("LOOK.WEB")]
		LOOKWEB,

		/// <summary>The product is an Exchange Connector.</summary>

		[SerialisableEnum("EC")]
		ExchangeConnector=9,

        /// <summary>An unknown product.</summary>
        [SerialisableEnum("Unknown")]
		Unknown = 0,

		// Another name callers use for the same value.
		[SerialisableEnum("Unknown")] NotSet = Unknown
	}
}
