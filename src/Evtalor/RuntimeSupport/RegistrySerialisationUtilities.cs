using Evtalor.Common;
using System;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Provides registry serialisation utility methods that may be used to serialise and deserialise values in the registry
    /// </summary>
    public static class RegistrySerialisationUtilities
    {
        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                key.SetValue(name, value);
            }
            else
            {
                key.DeleteValue(name);
            }
        }

        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           int value)
        {
            key.SetValue(name, value);
        }

        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        /// <param name="defaultValue">The default and thus ignored value</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           DateTime value,
                                           DateTime defaultValue)
        {
            if (value != defaultValue)
            {
                string valueString = value.Serialise();

                key.SetValue(name, valueString);
            }
            else
            {
                key.DeleteValue(name);
            }
        }

        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           bool value)
        {
            string valueString = SerialisationUtilities.SerialiseBoolean(value, BooleanSerialisationMode.Common);

            key.SetValue(name, valueString);
        }

        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           Enum value)
        {
            string valueString = SerialisationUtilities.SerialiseEnumValue(value);

            key.SetValue(name, valueString);
        }

        /// <summary>
        /// Stores the specified value to the registry
        /// </summary>
        /// <param name="key">The key to store the value in</param>
        /// <param name="name">The name of the value</param>
        /// <param name="value">The value to be stored</param>
        public static void StoreToRegistry(RegistryKeyEx key,
                                           string name,
                                           Version value)
        {
            if (value != null)
            {
                string valueString = value.ToString();

                key.SetValue(name, valueString);
            }
            else
            {
                key.DeleteValue(name);
            }
        }

        /// <summary>
        /// Gets the specified value from the registry
        /// </summary>
        /// <typeparam name="TDataType">The type of data to be retrieved</typeparam>
        /// <param name="key">The key to get the value from</param>
        /// <param name="name">The name of the value</param>
        /// <param name="defaultIfMissing">The default value to return if the value is not present</param>
        public static TDataType RetriveFromRegistry<TDataType>(RegistryKeyEx key,
                                                               string name,
                                                               TDataType defaultIfMissing)
        {
            Type type = typeof(TDataType);
            object value = key.GetValue(name);

            if (value != null)
            {
                if (type == typeof(string))
                {
                    value = Convert.ToString(value);
                }
                else if (type == typeof(int))
                {
                    value = Convert.ToInt32(value);
                }
                else if (type == typeof(DateTime))
                {
                    string valueString = Convert.ToString(value);
                    DateTime defaultValue = Convert.ToDateTime(defaultIfMissing);

                    value = valueString.DeserialiseToDateTime(DateTimeKind.Unspecified, defaultValue);
                }
                else if (type == typeof(bool))
                {
                    string boolString = Convert.ToString(value);

                    value = SerialisationUtilities.DeserialiseBoolean(boolString, false);
                }
                else if (type == typeof(Version))
                {
                    Version version = new Version(Convert.ToString(value));

                    value = version;
                }
                else if (type.IsEnum)
                {
                    string inputString = Convert.ToString(value);

                    if (defaultIfMissing != null)
                    {
                        value = SerialisationUtilities.DeserialiseEnumValue(type, inputString, defaultIfMissing, false);
                    }
                    else
                    {
                        value = SerialisationUtilities.DeserialiseEnumValue(type, inputString, null, true);
                    }
                }
                else
                {
                    value = null;
                }
            }

            if (value != null)
            {
                return (TDataType)value;
            }
            else
            {
                return defaultIfMissing;
            }
        }

        /// <summary>
        /// Gets the specified value from the registry
        /// </summary>
        /// <param name="key">The key to get the value from</param>
        /// <param name="name">The name of the value</param>
        /// <param name="defaultIfMissing">The default value to return if the value is not present</param>
        /// <param name="kind">The date/time kind, i.e. UTC or local/unspecified</param>
        public static DateTime RetriveDateTimeFromRegistry(RegistryKeyEx key,
                                                           string name,
                                                           DateTime defaultIfMissing,
                                                           DateTimeKind kind)
        {
            object value = key.GetValue(name);

            if (value != null)
            {
                string valueString = Convert.ToString(value);
                
                value = valueString.DeserialiseToDateTime(kind, defaultIfMissing);
            }

            if (value != null)
            {
                return (DateTime)value;
            }
            else
            {
                return defaultIfMissing;
            }
        }
    }
}
