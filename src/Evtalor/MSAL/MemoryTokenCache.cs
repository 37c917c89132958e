using System;
using Microsoft.Identity.Client;
using Evtalor.MSAL.Enumerations;

namespace Evtalor.MSAL
{
	/// <summary>
	/// A token cache held as text (Base64 of the serialised cache), as kept in the EWS settings. It is
	/// loaded into MSAL on first access and written back whenever MSAL changes it; legacy ADAL data is
	/// written back in the MSAL v3 form.
	/// </summary>
	public class MemoryTokenCache : TokenCacheBase
	{
		private string _data;
		private bool _loaded;

		public MemoryTokenCache(string data)
		{
			_data = data;
		}

		internal TokenCacheDataFormat DataFormat { get; private set; }

		public string GetCacheData()
		{
			return _data;
		}

		protected override void BeforeAccessNotification(TokenCacheNotificationArgs args)
		{
			if (!_loaded)
			{
				_loaded = true;
				if (!string.IsNullOrWhiteSpace(_data))
					DataFormat = Deserialise(args, Convert.FromBase64String(_data));
			}
		}

		protected override void AfterAccessNotification(TokenCacheNotificationArgs args)
		{
			if (args.HasStateChanged || DataFormat == TokenCacheDataFormat.AdalV3)
			{
				_data = Convert.ToBase64String(args.TokenCache.SerializeMsalV3());
				DataFormat = TokenCacheDataFormat.MsalV3;
			}
		}
	}
}
