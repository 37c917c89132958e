using System;

namespace Evtalor.Common.Signatures.Injection;

/// <summary>
/// The signature could not be placed; Code names the reason (e.g. "unclosed_body_tag").
/// </summary>
public class SignatureInjectionException : Exception
{
	public string Code { get; }

	public string? Html { get; }

	public bool ImpliesMalformedSource { get; }

	internal SignatureInjectionException(string code, string? html, bool impliesMalformedSource)
		: base($"The signature could not be injected ({code})")
	{
		Code = code;
		Html = html;
		ImpliesMalformedSource = impliesMalformedSource;
	}
}
