using System;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// Indicates the type of object in a deployment exclusion record
	/// </summary>
	[DoNotPruneType, Serializable]
	public enum DeploymentExclusionType
	{
		/// <summary>
		/// The exclusion relates to a user record
		/// </summary>
		[SerialisableEnum("User")]
		User = 0,

		/// <summary>
		/// The exclusion relates to a group record
		/// </summary>
		[SerialisableEnum("Group")]
		Group = 1,

		/// <summary>
		/// The type of exclusion record is not known
		/// </summary>
		Unknown = 2,
	}
}
