/*
 * Base for applications run as a service, answering the licensing and signing interfaces with
 * fixed values. The preserve-signatures flag starts false in the constructor and changes only when
 * UpdateFromRegistry reads the service setting. The current computer is looked up once, in the
 * static constructor, and shared by all instances. Members a service cannot supply throw
 * NotImplementedException when read through the interface.
 */
#region Using Directives

using System;
using System.ServiceProcess;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.Licensing;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

#endregion

namespace Evtalor.EmailSignatureManager.Shared
{
	public abstract class ServiceApplicationBase : ISignLicensedApplication
	{
		#region Private Fields

		private bool mPreserveGeneratedSignatures;
		/// <summary>
		/// Shared by every instance and set only by the static constructor; it stays null if the
		/// lookup failed.
		/// </summary>
		private static ADComputer sCurrentComputer;

		#endregion

		#region Constructors/Finalisers

		protected ServiceApplicationBase()
		{
			ResetProperties();
		}

		/// <summary>
		/// Any failure of the lookup is swallowed, so loading the type never fails here and
		/// CurrentComputer simply returns null.
		/// </summary>
		static ServiceApplicationBase()
		{
			try
			{
				sCurrentComputer = ADComputer.GetCurrentComputer();
			}
			catch
			{
				// Ignored
			}
		}

		#endregion

		#region Private Methods

		private void ResetProperties()
		{
			mPreserveGeneratedSignatures = false;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Replaces the flag on every call, so calling again picks up a changed setting.
		/// </summary>
		public void UpdateFromRegistry()
		{
			mPreserveGeneratedSignatures = ServiceSettings.GetPreserveGeneratedSignatures();
		}
		#endregion

		#region Specific ISignApplication implementation

		bool ISignApplication.PreserveGeneratedSignatures => mPreserveGeneratedSignatures;
		
		#endregion

		#region ILicensedApplication implementation

		Products ILicensedApplication.Product => Products.EmailSignatureManager;

		string ILicensedApplication.RootRegistryKeyName => throw new NotImplementedException("Storing the Email Signature Manager license in the registry is not supported");

		Version ILicensedApplication.ProductLicenceVersion => new Version(11,0);

		bool ILicensedApplication.RequiresActiveDirectory => true;

		ADUser ILicensedApplication.CurrentUser => throw new NotImplementedException("A service does not have a current Active Directory user");

		/// <summary>
		/// May be null when the static lookup failed.
		/// </summary>
		ADComputer ILicensedApplication.CurrentComputer => sCurrentComputer;

		/// <summary>
		/// All five evaluation-licence members throw, so evaluation licences cannot be issued
		/// through this class.
		/// </summary>
		Licensing.Enumerations.LicenceIssueBasis ILicensedApplication.EvaluationLicenceIssueBasis => throw new NotImplementedException("Issuing of evaluation licenses in the service is not supported");

		int ILicensedApplication.EvaluationLicenceNumberOfLicences => throw new NotImplementedException("Issuing of evaluation licenses in the service is not supported");

		int ILicensedApplication.EvaluationLicenceNumberOfMailboxes => throw new NotImplementedException("Issuing of evaluation licenses in the service is not supported");

		string ILicensedApplication.EvaluationLicenceUninstallRegistrySubKeyName => throw new NotImplementedException("Issuing of evaluation licenses in the service is not supported");

		string ILicensedApplication.EvaluationLicenceUnsinatllRegistryValueName => throw new NotImplementedException("Issuing of evaluation licenses in the service is not supported");

		bool ILicensedApplication.IsBetaRelease => ApplicationConstants.EmailSignatureManager.Goldberg.IsBetaRelease;

		#endregion
	}
}
