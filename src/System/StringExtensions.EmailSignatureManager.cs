using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace System
{
    /// <summary>
    /// A static class containing instance methods that extend the functionality of the string type.
    /// </summary>
    public static partial class StringExtensions
    {
        #region Methods
        
        /// <summary>
        /// Returns a formatted version of the source string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <param name="flags">The log line flags to apply.</param>
        /// <returns>Returns the formatted string.</returns>
        public static string Format(
            this string str,
            LogLineFlags flags,
            object[] args = null)
        {
            // With no args the string is returned without calling string.Format, so literal braces
            // need no escaping.
            string ret = str;

            if (args != null)
            {
                ret = string.Format(ret, args);
            }

            // Indent is checked first, so if both flags are set only two spaces are added, not
            // four.
            if (flags.HasFlag(LogLineFlags.Indent))
            {
                ret = "  " + ret;
            }
            else if (flags.HasFlag(LogLineFlags.DoubleIndent))
            {
                ret = "    " + ret;
            }
            return ret;
        }

        #endregion
    }
}
