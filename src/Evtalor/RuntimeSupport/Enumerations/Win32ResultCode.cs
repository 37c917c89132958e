namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>Defines possible return values from functions in APIs supplied by Windows.</summary>
    internal static class Win32ResultCode
    {
        /// <summary>The operation completed successfully.</summary>
        public const int Success = 0;

        /// <summary>Incorrect function.</summary>
        public const int InvalidFunction = 0x01;

        /// <summary>The system cannot find the file specified.</summary>
        public const int FileNotFound = 0x02;

        /// <summary>Access is denied.</summary>
        public const int AccessDenied = 0x05;

        /// <summary>The parameter is incorrect.</summary>
        public const int InvalidParameter = 0x57;

        /// <summary>More data is available.</summary>
        /// <remarks>This error value is returned by the <c>RegEnumKeyEx</c> and <c>RegQueryValueEx</c> functions when the specified registry item is larger than the requested data.The <c>RegEnumKeyEx</c> function enumerates subkeys of the specified open registry key. The <c>RegQueryValueEx</c> function retrieves the type and data for the specified value name associated with an open registry key.</remarks>
        public const int MoreData = 0xEA;

        /// <summary>No more data is available.</summary>
        /// <remarks>In general, this error indicates that an enumeration operation has completed successfully. This error value can be returned by the <c>RegEnumKeyEx</c>, <c>RegEnumValue</c>, or <c>ReportEvent</c> functions. The <c>RegEnumKeyEx</c> function enumerates subkeys of the specified open registry key. The <c>RegEnumValue</c> function enumerates values of the specified open registry key. The <c>ReportEvent</c> function writes an entry at the end of the specified event log.</remarks>
        public const int NoMoreItems = 0x103;

        /* Undeleted event log files, especially those on USB sticks, can cause Evtalor Audit confusion */
        /// <summary>The file is marked for deletion.</summary>
        /// <remarks>Delete pending. The file has been marked for deletion, but there are still handles open.</remarks>
        public const int MarkedForDeletion = 303;
    }
}
