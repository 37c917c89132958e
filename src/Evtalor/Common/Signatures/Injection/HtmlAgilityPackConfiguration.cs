using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Preserves and verifies the global settings of <see cref="HtmlAgilityPack"/>
	/// </summary>
	/// <remarks>
	/// HtmlAgilityPack has two global configuration options that I have discovered:<br />
	/// <see cref="HtmlDocument.DisableBehaviorTagP"/> and <see cref="HtmlNode.ElementsFlags"/>.<br />
	/// In order to reset these to expected values, use the appropriate calls like <see cref="ConfigureForSignatureInjection"/>
	/// and the reset to restore the original settings: <see cref="Restore"/>.<br />
	/// It is important to note that these are not normally things that should have to be configured in any consumer code
	/// and should in fact remain static and consistent. Circumstances leading to the need to configure them may be an
	/// indication of a problem with some other portion of the design.
	/// </remarks>
	public class HtmlAgilityPackConfiguration
	{
		/// <summary>
		/// Initialized a new object to track and restore values for future use
		/// </summary>
		private HtmlAgilityPackConfiguration()
		{
			// Only DisableBehaviorTagP is saved and restored; ElementsFlags is left untouched.
			_disableBehaviorTagP = HtmlDocument.DisableBehaviorTagP;
		}
		/// <summary>
		/// Restores HtmlAgilityPack configuration values
		/// </summary>
		public void Restore()
		{
			// This writes a process-wide static setting, so it affects every other HtmlAgilityPack
			// user running at the same time.
			HtmlDocument.DisableBehaviorTagP = _disableBehaviorTagP;
		}
		private readonly bool _disableBehaviorTagP;
		/// <summary>
		/// Configures HtmlAgilityPack for Signature Injection
		/// </summary>
		/// <returns>A configuration object that can be used to restore the settings</returns>
		public static HtmlAgilityPackConfiguration ConfigureForSignatureInjection()
		{
			// The current value must be captured before it is changed, otherwise Restore would put
			// back the new value.
			var result = new HtmlAgilityPackConfiguration();
			HtmlDocument.DisableBehaviorTagP = true;
			return result;
		}
		/// <summary>
		/// Configures HtmlAgilityPack for content updates
		/// </summary>
		/// <returns>A configuration object that can be used to restore the settings</returns>
		public static HtmlAgilityPackConfiguration ConfigureForContentUpdate()
		{
			// Content updates need the opposite setting from injection, so the two modes cannot
			// both be active in one process at once.
			var result = new HtmlAgilityPackConfiguration();
			HtmlDocument.DisableBehaviorTagP = false;
			return result;
		}
	}
}
