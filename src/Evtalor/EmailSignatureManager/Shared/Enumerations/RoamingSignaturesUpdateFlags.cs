/*
 * Bit flags for what to remove from roaming signatures, each member with a second text alias.
 */
using Evtalor.Common;
using System;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [Flags]
    public enum RoamingSignaturesUpdateFlags
    {
        [SerialisableEnum("RemoveNone", "False")]
        RemoveNone = 0,

        [SerialisableEnum("RemoveSettings", "Settings")]
        RemoveSettings = 1,

        [SerialisableEnum("RemoveDefinitions", "Definitions")]
        RemoveDefinitions = 2,

        /// <summary>
        /// Both bits, 1 | 2; its alias True pairs with False on RemoveNone.
        /// </summary>
        [SerialisableEnum("RemoveAll", "True")]
        RemoveAll = 3
    }
}
