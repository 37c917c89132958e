/*
 * Extends the generic List of UserSetting with a lookup by setting name.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    using System.Collections.Generic;

    public class UserSettingList : List<UserSetting>
    {
        /// <summary>
        /// Returns the first non-null entry whose Name matches the string from
        /// EnumUtil.ParseUserSettingName, or null; the int indexer from List still works alongside
        /// it.
        /// </summary>
        public UserSetting this[UserSettingName userSettingName]
        {
            get
            {
                string name = EnumUtil.ParseUserSettingName(userSettingName);

                for (int i = 0; i < Count; i++)
                {
                    if (this[i] != null && this[i].Name == name)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }
    }
}
