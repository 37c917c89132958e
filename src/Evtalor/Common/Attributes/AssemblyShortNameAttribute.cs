using System;

namespace Evtalor.Common.Attributes;

/// <summary>
/// This attribute can be used to provide a display name for this assembly that is shorter than the default.
/// </summary>
[AttributeUsage( AttributeTargets.Assembly )]
public class AssemblyShortNameAttribute : Attribute
{
    /// <summary>
    /// Initialises a new instance of the <see cref="AssemblyShortNameAttribute" /> class.
    /// </summary>
    /// <param name="shortName">The short name.</param>
    public AssemblyShortNameAttribute( string shortName )
    {
        ShortName = shortName;
    }

    /// <summary>
    /// Gets the short name.
    /// </summary>
    public string ShortName { get; private set; }
}
