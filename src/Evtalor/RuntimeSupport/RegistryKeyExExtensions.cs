using System;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Writes a registry value, or deletes it when there is nothing to keep (null, empty or the
    /// given default), so a key reads back as it was written (used by Licensing's License).
    /// </summary>
    public static class RegistryKeyExExtensions
    {
        public static void SetOrDeleteValue(this RegistryKeyEx key, string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                key.DeleteValue(name);
            else
                key.SetValue(name, value);
        }
        public static void SetOrDeleteValue(this RegistryKeyEx key, string name, Version value)
        {
            key.SetOrDeleteValue(name, value?.ToString());
        }
        public static void SetOrDeleteValue(this RegistryKeyEx key, string name, DateTime value, DateTime defaultValue)
        {
            if (value == defaultValue)
                key.DeleteValue(name);
            else
                key.SetValue(name, value);
        }
    }
}
