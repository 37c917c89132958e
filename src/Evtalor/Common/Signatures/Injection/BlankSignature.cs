/*
 * A single shared signature with empty HTML and plain text; its SignatureDefinition is built once,
 * in the private constructor, from a null collection and returned on every call.
 */
using System.Collections.Generic;

namespace Evtalor.Common.Signatures.Injection;

public class BlankSignature : ISignature
{
	internal static readonly BlankSignature Instance = new BlankSignature();

	private readonly SignatureDefinition _converted;

	private BlankSignature()
	{
		_converted = new SignatureDefinition(this, (IEnumerable<string>?)null);
	}

	public string Name => "Blank Signature (Built-In)";
	public string Html => string.Empty;
	public string PlainText => string.Empty;

	public SignatureDefinition ToSignatureDefinition()
	{
		return _converted;
	}
}
