using System;

namespace Evtalor.Common.Attributes;

/// <summary>
/// This attribute can be used to provide a nice display name for the application when it is being built.
/// </summary>
/// <remarks>
/// Until a workaround is found, the AssemblyTitle is being used instead of this attribute
/// because Visual Studio ignores it.
/// </remarks>
[AttributeUsage( AttributeTargets.Assembly )]
public class AssemblyDisplayNameAttribute : Attribute
{
    /// <summary>
    /// Initialises a new instance of the <see cref="AssemblyDisplayNameAttribute" /> class.
    /// </summary>
    /// <param name="displayName">The display name.</param>
    public AssemblyDisplayNameAttribute( string displayName )
    {
        DisplayName = displayName;
    }

    /// <summary>
    /// Gets the version's name.
    /// </summary>
    public string DisplayName { get; private set; }
}
