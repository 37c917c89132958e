/*
 * Kind of object in a send-on-behalf entry; the members take implicit values, so Unknown is two.
 */
using Evtalor.Common;
using SmartAssembly.Attributes;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum SendOnBehalfObjectType
    {
        [SerialisableEnum("User")]
        User,

        [SerialisableEnum("Group")]
        Group,

        Unknown
    }
}
