using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// Indicates whether an <see cref="T:Evtalor.EmailSignatureManager.Shared.Objects.EmailAddress"/> object represents an individual
	/// or shared email address
	/// </summary>
	[DoNotPruneType, Serializable]
	public enum EmailAddressUsage
	{
		/// <summary>
		/// The email address is an individual email address
		/// </summary>
		[SerialisableEnum("Individual")]
		Individual = 0,

		/// <summary>
		/// The email address is a shared email address
		/// </summary>
		[SerialisableEnum("Shared")]
		Shared = 1,

		/// <summary>
		/// The usage of the email address is unknown
		/// </summary>
		[SerialisableEnum("Unknown")]
		Unknown = 2,
	}
}
