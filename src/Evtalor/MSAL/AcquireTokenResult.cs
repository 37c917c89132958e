using System;
using System.Net;
using Microsoft.Identity.Client;
using Evtalor.MSAL.Enumerations;

namespace Evtalor.MSAL
{
	/// <summary>
	/// The outcome of acquiring an access token. It stands as the credentials of an EWS server: the
	/// token goes into the OAuth header, so it hands out no network credential.
	/// </summary>
	public class AcquireTokenResult : ICredentials
	{
		internal AcquireTokenResult(AuthenticationResult result)
		{
			AccessToken = result?.AccessToken;
			Result = MsalAuthenticationResult.Success;
		}

		internal AcquireTokenResult(MsalAuthenticationResult result, Exception exception)
		{
			Result = result;
			Exception = exception;
		}

		public MsalAuthenticationResult Result { get; }
		public string AccessToken { get; }
		public bool HasAccessToken => !string.IsNullOrEmpty(AccessToken);
		public Exception Exception { get; }

		NetworkCredential ICredentials.GetCredential(Uri uri, string authType) => null;
	}
}
