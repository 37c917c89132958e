/*
 * Reads a possibly null Autodiscover setting, returning its value, or the supplied fallback (null
 * by default) when the setting itself is null.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    public static class UserSettingExtensions
    {
        public static string GetValueOrDefault(this UserSetting setting, string defaultIfNull = null)
        {
            if (setting != null)
            {
                return setting.Value;
            }
            else
            {
                return defaultIfNull;
            }
        }
    }
}
