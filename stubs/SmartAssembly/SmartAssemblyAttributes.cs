// Stand-in for SmartAssembly.Attributes (the RedGate SmartAssembly obfuscator's marker attributes, not available here).
// They only mark types and members for the obfuscator and have no behaviour.
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class DoNotObfuscateTypeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DoNotPruneTypeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DoNotObfuscateAttribute : Attribute { }
}
