namespace Evtalor.Common
{
    public static class Constants
    {
        public const string STANDARD_COMPANY_ATTRIBUTE = "Evtalor Limited";
        public const string STANDARD_COPYRIGHT_ATTRIBUTE = "Copyright © 2023 Evtalor Limited";


        public static class Shared
        {
            public const string SHARED_CODE_VERSION_NUMBER = "4.1.0.56";
            public const string SUPPORT_ASSEMBLY_PRODUCT_ATTRIBUTE = "Evtalor Support Assemblies";
            public const string EVTALOR_UTILITY_PRODUCT_ATTRIBUTE = "Evtalor Utilties";
        }

        public const string SYMREX_REGISTRY_KEY = "SOFTWARE\\Evtalor";
        public const string COMMON_REGISTRY_KEY = "SOFTWARE\\Evtalor\\Common";
        /// <summary>
        /// Points to the same vendor key as SYMREX_REGISTRY_KEY, but nested beneath a ClickToRun
        /// REGISTRY\MACHINE path instead of directly under SOFTWARE.
        /// </summary>
        public const string REDIRECTED_EVTALOR_REGISTRY_KEY = @"SOFTWARE\Microsoft\Office\ClickToRun\REGISTRY\MACHINE\SOFTWARE\Evtalor";
    }
}
