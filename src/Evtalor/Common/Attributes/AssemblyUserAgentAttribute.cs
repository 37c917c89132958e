using System;

namespace Evtalor.Common.Attributes;

/// <summary>
/// Attribute class for providing a user agent string specific to this assembly.
/// </summary>
[AttributeUsage( AttributeTargets.Assembly )]
public class AssemblyUserAgentAttribute : Attribute
{
    /// <summary>
    /// Initialises a new instance of the <see cref="AssemblyUserAgentAttribute" /> class.
    /// </summary>
    /// <param name="userAgent">Desired user agent to use with this assembly.</param>
    public AssemblyUserAgentAttribute( string userAgent )
    {
        UserAgent = userAgent;
    }

    /// <summary>
    /// Gets the user agent.
    /// </summary>
    /// <seealso href="https://developer.mozilla.org/en-US/docs/Web/HTTP/Headers/User-Agent">User agent header</seealso>
    public string UserAgent { get; private set; }
}
