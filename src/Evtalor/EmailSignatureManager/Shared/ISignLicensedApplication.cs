using Evtalor.Licensing;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// An Email Signature Manager program that is also licensed (the service): both contracts in one.
	/// </summary>
	public interface ISignLicensedApplication : ISignApplication, ILicensedApplication
	{
	}
}
