/*
 * Base for token cache persistence. EnableSerialisation registers the subclass's before- and
 * after-access handlers on an MSAL token cache. Deserialise loads stored bytes by trying the MSAL
 * v3 format first, then ADAL v3, and reports which one succeeded.
 */
using Microsoft.Identity.Client;
using Evtalor.Common;
using Evtalor.MSAL.Enumerations;

namespace Evtalor.MSAL
{
	public abstract class TokenCacheBase
	{
		protected abstract void BeforeAccessNotification(TokenCacheNotificationArgs args);
		protected abstract void AfterAccessNotification(TokenCacheNotificationArgs args);

		protected TokenCacheBase() { }

		internal void EnableSerialisation(ITokenCache cache)
		{
			cache.SetBeforeAccess(BeforeAccessNotification);
			cache.SetAfterAccess(AfterAccessNotification);
		}

		protected TokenCacheDataFormat Deserialise(TokenCacheNotificationArgs args, byte[] data)
		{
			TokenCacheDataFormat result = TokenCacheDataFormat.Unknown;

			if (result == TokenCacheDataFormat.Unknown)
			{
				// Any exception is swallowed so the next format can be tried. If both fail,
				// Unknown is returned.
				try
				{
					args.TokenCache.DeserializeMsalV3(data, false);
					result = TokenCacheDataFormat.MsalV3;
				}
				catch { }
			}

			if (result == TokenCacheDataFormat.Unknown)
			{
				try
				{
					args.TokenCache.DeserializeAdalV3(data);
					result = TokenCacheDataFormat.AdalV3;
				}
				catch { }
			}

			return result;
		}

		/// <summary>
		/// Defaults to false. Subclasses may override this to require an interactive logon.
		/// </summary>
		protected internal virtual bool RequiresInteractiveLogon(OperationBase parentOperation)
		{
			return false;
		}
	}
}
