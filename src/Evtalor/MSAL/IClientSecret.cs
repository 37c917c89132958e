/*
 * Contract for a protected client secret with optional identifier and UTC expiry.
 */
using Evtalor.Cryptography;
using System;

namespace Evtalor.MSAL
{
	public interface IClientSecret
    {
		ProtectedString Value { get; set; }
		Guid? Identifier { get; set; }
		DateTime? ExpiresUtc { get; set; }
	}
}
