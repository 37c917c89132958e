/*
 * Gets OAuth access tokens through MSAL for one Azure AD application, which is either a
 * confidential client with a certificate (made by Build) or a public client (made by BuildCustom).
 * AcquireToken sends AsApplication requests to AcquireTokenAsApplication. Every other method needs
 * the public client: it attaches the caller's MemoryTokenCache, then either tries a silent
 * acquisition for the account that matches the user principal name or runs an interactive sign-in.
 * MSAL's async calls are awaited synchronously. Failures come back as an AcquireTokenResult that
 * carries a status and the exception, logged as warnings on the parent operation when one is
 * given, rather than being thrown.
 */
using System;
using System.Linq;
using Microsoft.Identity.Client;
using Evtalor.Common;
using Evtalor.Cryptography;
using Evtalor.MSAL.Enumerations;

namespace Evtalor.MSAL
{
	/// <summary>
	/// An Azure AD application that tokens are acquired for: one with a certificate acquires tokens as
	/// itself (app-only), a public (native) one on behalf of a user through its token cache.
	/// </summary>
	public class Office365Application
	{
		/// <summary>
		/// Exactly one of the two clients is set: Build passes a null public client and BuildCustom
		/// a null confidential one, and the constructor is private.
		/// </summary>
		private readonly IConfidentialClientApplication _confidentialApplication;
		private readonly IPublicClientApplication _publicApplication;

		private Office365Application(IConfidentialClientApplication confidentialApplication, IPublicClientApplication publicApplication)
		{
			_confidentialApplication = confidentialApplication;
			_publicApplication = publicApplication;
		}

		/// <summary>
		/// The product's own registered application, set by the host; null when none is defined.
		/// </summary>
		public static Office365Application Default { get; set; }

		public static Office365Application Build(string applicationId, string tenantId, CertificateInfo certificate, string name)
		{
			Guard.NotNull(nameof(certificate), certificate);
			var builder = ConfidentialClientApplicationBuilder.Create(applicationId)
				.WithTenantId(tenantId)
				.WithCertificate(certificate.BuildCertificate());
			// The client name is added only when it has non-blank text.
			if (!string.IsNullOrWhiteSpace(name))
				builder = builder.WithClientName(name);
			return new Office365Application(builder.Build(), null);
		}

		/// <summary>
		/// The tenant and redirect URI are optional; when either is blank, MSAL's own default is
		/// used.
		/// </summary>
		public static Office365Application BuildCustom(string applicationId, string redirectUri, string tenantId)
		{
			var builder = PublicClientApplicationBuilder.Create(applicationId);
			if (!string.IsNullOrWhiteSpace(tenantId))
				builder = builder.WithTenantId(tenantId);
			if (!string.IsNullOrWhiteSpace(redirectUri))
				builder = builder.WithRedirectUri(redirectUri);
			return new Office365Application(null, builder.Build());
		}

		/// <summary>
		/// True when the cache data is in the ADAL.NET (v3) form rather than the MSAL one.
		/// </summary>
		public static bool IsLegacyTokenCache(string cacheData, string applicationId)
		{
			// A throwaway client reads the cache so that MemoryTokenCache loads its text and
			// records the format it found; the account lookup exists only to cause that read.
			var cache = new MemoryTokenCache(cacheData);
			var application = PublicClientApplicationBuilder.Create(applicationId).Build();
			cache.EnableSerialisation(application.UserTokenCache);
			application.GetAccountsAsync().GetAwaiter().GetResult();
			return cache.DataFormat == TokenCacheDataFormat.AdalV3;
		}

		public AcquireTokenResult AcquireTokenAsApplication(string[] scopes, OperationBase parentOperation)
		{
			// An application from BuildCustom has no confidential client, so it reports Failed
			// instead of throwing.
			if (_confidentialApplication == null)
				return Failed(new InvalidOperationException("The application has no certificate to acquire a token as itself"), parentOperation);
			try
			{
				return new AcquireTokenResult(_confidentialApplication.AcquireTokenForClient(scopes).ExecuteAsync().GetAwaiter().GetResult());
			}
			catch (Exception ex)
			{
				return Failed(ex, parentOperation);
			}
		}

		public AcquireTokenResult AcquireToken(AcquireTokenMethod method, MemoryTokenCache cache, string userPrincipalName, string[] scopes,
			AcquireTokenOptions options, CustomApplicationSettings settings, OperationBase parentOperation)
		{
			// AsApplication ignores the cache and the user, and it fails on an application that
			// has only a public client.
			if (method == AcquireTokenMethod.AsApplication)
				return AcquireTokenAsApplication(scopes, parentOperation);
			if (_publicApplication == null)
				return Failed(new InvalidOperationException("The application acquires tokens only as itself"), parentOperation);

			// The cache is attached before any MSAL call so that reads and writes go through
			// MemoryTokenCache; with a null cache, MSAL keeps its own in-memory cache.
			cache?.EnableSerialisation(_publicApplication.UserTokenCache);
			try
			{
				if (method.IsSilentUserLogin())
				{
					// When the cache reports that an interactive logon is needed, the result is
					// ForceInteractiveLogon and MSAL is never called.
					if (cache != null && cache.RequiresInteractiveLogon(parentOperation))
						return new AcquireTokenResult(MsalAuthenticationResult.ForceInteractiveLogon, null);

					// The cached account is matched on user name without regard to case, and the
					// first match is taken. When there is no match, the silent call is made with
					// the user principal name as the login hint.
					var account = _publicApplication.GetAccountsAsync().GetAwaiter().GetResult()
						.FirstOrDefault(a => string.Equals(a.Username, userPrincipalName, StringComparison.OrdinalIgnoreCase));
					var silent = account != null
						? _publicApplication.AcquireTokenSilent(scopes, account)
						: _publicApplication.AcquireTokenSilent(scopes, userPrincipalName);
					// A refresh is forced only for SilentWithForceReresh; other silent methods may
					// be served a cached token.
					return new AcquireTokenResult(silent.WithForceRefresh(method == AcquireTokenMethod.SilentWithForceReresh).ExecuteAsync().GetAwaiter().GetResult());
				}

				// The prompt behaviour comes from the method, and a login hint is added only when
				// a user principal name is given.
				var interactive = _publicApplication.AcquireTokenInteractive(scopes).WithPrompt(method.ToPrompt());
				if (!string.IsNullOrWhiteSpace(userPrincipalName))
					interactive = interactive.WithLoginHint(userPrincipalName);
				return new AcquireTokenResult(interactive.ExecuteAsync().GetAwaiter().GetResult());
			}
			catch (MsalUiRequiredException ex)
			{
				// A silent call that needs the user gives UserInteractionRequired, and a user
				// cancel gives AuthenticationCancelled without a warning. Any other exception
				// falls through to Failed.
				parentOperation?.Warning("Acquiring a token requires the user to sign in: {Message}", ex.Message);
				return new AcquireTokenResult(MsalAuthenticationResult.UserInteractionRequired, ex);
			}
			catch (MsalClientException ex) when (ex.ErrorCode == MsalError.AuthenticationCanceledError)
			{
				return new AcquireTokenResult(MsalAuthenticationResult.AuthenticationCancelled, ex);
			}
			catch (Exception ex)
			{
				return Failed(ex, parentOperation);
			}
		}

		/// <summary>
		/// Logs the warning only when a parent operation is given, then wraps the exception with
		/// the Failed status.
		/// </summary>
		private static AcquireTokenResult Failed(Exception ex, OperationBase parentOperation)
		{
			parentOperation?.Warning("Failed to acquire a token: {Message}", ex.Message);
			return new AcquireTokenResult(MsalAuthenticationResult.Failed, ex);
		}
	}
}
