/*
 * Writes lines about user settings to an audited block, and does nothing when the block is null.
 */
namespace Evtalor.RuntimeSupport
{
    public static class AuditedBlockExtensions
    {
        internal static void ReportUserSetting(this AuditedBlock auditedBlock, string name, string value)
        {
            if (auditedBlock != null)
            {
                // A blank value is reported as unknown, and any other value is quoted, so "name"
                // with "Bob" gives "The user's name is 'Bob'".
                var label = (!string.IsNullOrWhiteSpace(value)) ? "'" + value + "'" : "unknown";
                auditedBlock.WriteLine("The user's {0} is {1}", name, label);
            }
        }

        internal static void ReportUserSetting(this AuditedBlock auditedBlock, string name, bool value)
        {
            if (auditedBlock != null)
            {
                var label = value ? "true" : "false";
                auditedBlock.WriteLine("The user's {0} flag is {1}", name, label);
            }
        }
    }
}
