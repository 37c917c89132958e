namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// 	Defines the members that are common for all sign applications
	/// </summary>
	public interface ISignApplication
	{
		/// <summary>
		/// Gets a value indicating whether generated signatures should be preserved or deleted
		/// </summary>
		bool PreserveGeneratedSignatures { get; }
	}
}
