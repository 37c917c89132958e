/*
 * Returns the given database settings only when they are present and not empty, otherwise null.
 */
namespace Evtalor.EmailSignatureManager.Shared
{
    public static class DatabaseSettingsExtensions
    {
        public static DatabaseSettings ReturnIfNotEmpty(this DatabaseSettings settings)
        {
            return settings != null && !settings.IsEmpty() ? settings : null;
        }
    }
}
