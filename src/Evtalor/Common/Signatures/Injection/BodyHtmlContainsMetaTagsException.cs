/*
 * Exception reporting a meta tag in body HTML; only this assembly can construct it.
 */
using System;

namespace Evtalor.Common.Signatures.Injection;

public class BodyHtmlContainsMetaTagsException : Exception
{
	internal BodyHtmlContainsMetaTagsException()
		: base("The body HTML contains at least one <meta> tag")
	{
	}
}
