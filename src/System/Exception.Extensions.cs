/*
 * Writes extended exception details into a StringBuilder, separated by a blank line.
 */
using System.Text;
using Evtalor.ExceptionHandling;

namespace System
{
    public static partial class ExceptionExtensions
    {
        private static void WriteTo(this IExtendedExceptionDetails details, StringBuilder sb)
        {
            // Null details add nothing, not even the blank line.
            if (details != null)
            {
                sb.AppendLine();
                details.AddToStringBuilder(sb);
            }
        }
    }
}
