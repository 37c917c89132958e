using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// Indicates the source of a data item required for signature generation
	/// </summary>
	[DoNotPruneType, Serializable]
	public enum DeploymentDataSource
	{
		/// <summary>
		/// Represents the specific user
		/// </summary>
		[SerialisableEnum("User")]
		User = 0,

		/// <summary>
		/// Represents the user's primary group membership
		/// </summary>
		[SerialisableEnum("Group")]
		Group = 1,

		/// <summary>
		/// Represents a list of send on behalf (authorized senders) users
		/// </summary>
		[SerialisableEnum("SendOnBehalf")]
		SendOnBehalf = 2,

		/// <summary>
		/// Represents an excluded user or group
		/// </summary>
		[SerialisableEnum("Excluded")]
		Excluded = 3,

		/// <summary>
		/// Unknown / not applicable
		/// </summary>
		[SerialisableEnum("Unknown")]
		Unknown = 4,
	}
}
