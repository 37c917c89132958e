/*
 * Bit flags for each kind of data an export can hold; each member pairs a key with a display
 * label.
 */
using System;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
    /// <summary>
    /// Types of data in the export
    /// </summary>
    [Flags]
    public enum ImportDataTypes
    {
        /// <summary>
        /// Zero, so a value with no bits set reads as Nothing.
        /// </summary>
        [SerialisableEnum("Nothing", "Nothing")]
        Nothing = 0,

        [SerialisableEnum("Templates", "Templates")]
        Templates = 1,

        [SerialisableEnum("DataSources", "Custom Data Sources")]
        DataSources = 2,

        [SerialisableEnum("DeploymentConfiguration", "Deployment Configuration")]
        DeploymentConfiguration = 4,

        [SerialisableEnum("StatusInformation", "Deployment Status Information")]
        StatusInformation = 8,

        [SerialisableEnum("InjectionRules", "Signature Injection Rules")]
        InjectionRules = 16,

        [SerialisableEnum("Permissions", "Permissions")]
        Permissions = 32,

        [SerialisableEnum("EWSEnvironment", "EWS Environment")]
        EWSEnvironment = 64,

        /// <summary>
        /// Sum of all seven bits, 1+2+4+8+16+32+64 = 127; a new type at 128 would fall outside
        /// Everything.
        /// </summary>
        [SerialisableEnum("Everything", "Everything")]
        Everything = 127
    }
}
