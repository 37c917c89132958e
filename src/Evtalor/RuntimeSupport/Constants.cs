/*
 * Holds shared string constants, namely a version string, assembly attribute text and relative
 * registry key paths, nested in a static class so callers write Constants.Shared.X.
 */
using System;

namespace Evtalor.RuntimeSupport
{
    public static class Constants
    {
        public static class Shared
        {
            /// <summary>
            /// Being const, these values are compiled into each assembly that references them, so
            /// changing one needs those callers rebuilt.
            /// </summary>
            public const String SHARED_CODE_VERSION_NUMBER = "4.0.0.53";

            public const string STANDARD_COMPANY_ATTRIBUTE = "Evtalor Limited";

            public const string STANDARD_COPYRIGHT_ATTRIBUTE = "Copyright © 2022 Evtalor Limited";

            public const string SUPPORT_ASSEMBLY_PRODUCT_ATTRIBUTE = "Evtalor Support Assemblies";

            public const string EVTALOR_UTILITY_PRODUCT_ATTRIBUTE = "Evtalor Utilties";

            /// <summary>
            /// Root key path, which COMMON_REGISTRY_KEY extends with a Common subkey.
            /// </summary>
            public const string SYMREX_REGISTRY_KEY = @"SOFTWARE\Evtalor";

            public const string COMMON_REGISTRY_KEY = @"SOFTWARE\Evtalor\Common";

            /// <summary>
            /// The same root key, placed inside a redirected registry tree.
            /// </summary>
            public const string REDIRECTED_EVTALOR_REGISTRY_KEY = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor";
        }
    }
}
