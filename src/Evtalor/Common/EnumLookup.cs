using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;

namespace Evtalor.Common
{
    /// <summary>
    /// Represents an enumerated lookup for quick and easy lookup up of enumerated types.
    /// </summary>
    public class EnumLookup<TValueType>
    {
        #region Private field members

        private readonly Type _enumType;
        private readonly Type _underlyingType;
        private readonly Enum _defaultValue;
        private readonly bool _hasFlagsAttribute;

        private readonly Dictionary<Enum, TValueType> _mainLookup = new Dictionary<Enum, TValueType>();
        private readonly Dictionary<Enum, TValueType> _alternateLookup = new Dictionary<Enum, TValueType>();
        private readonly Dictionary<TValueType, Enum> _reverseMainLookup = new Dictionary<TValueType, Enum>();
        private readonly Dictionary<TValueType, Enum> _reverseAlternateLookup = new Dictionary<TValueType, Enum>();

        private readonly Type _valueType;

        #endregion

        #region Constructors

        private EnumLookup(Type enumType)
        {
            _enumType = enumType;
            _underlyingType = Enum.GetUnderlyingType(_enumType);
            _defaultValue = (Enum)Enum.ToObject(_enumType, 0);
            _hasFlagsAttribute = _enumType.HasFlagsAttribute();
            _valueType = typeof(TValueType);
        }

        #endregion

        #region Key->Value lookups

        /// <summary>
        /// Performs a default lookup of the value associated with the specified enumerated value, returning the 'main' value.
        /// This will traverse the enumerated hierarchy.
        /// </summary>
        public TValueType this[Enum value] => GetMainValue(value);

        /// <summary>
        /// Gets the main value associated with the specified enumerated value, raising an exception if an associated value is not found.
        /// This will traverse the enumerated hierarchy.
        /// </summary>
        public TValueType GetMainValue(Enum value)
        {
            if (TryGetMainValue(value, out var result))
                return result;

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Gets the main value associated with the specified enumerated value, returning false if an associated value is not found.
        /// This will traverse the enumerated hierarchy.
        /// </summary>
        public bool TryGetMainValue(Enum value, out TValueType result)
        {
            // First, try to get the main value using a standard lookup.
            if (_mainLookup.TryGetValue(value, out var mainResult))
            {
                result = mainResult;
                return true;
            }

            // ...otherwise, try to get the flags-value.
            if (TryGetFlagsValue(value, false, out var flagsResult))
            {
                result = (TValueType)Convert.ChangeType(flagsResult, _valueType);
                return true;
            }

            // ...otherwise, we've failed.
            result = default;
            return false;
        }

        /// <summary>
        /// Gets the alternate value associated with the specified enumerated value, raising an exception if an associated value is not found.
        /// This will traverse the enumerated hierarchy.
        /// </summary>
        public TValueType GetAlternateValue(Enum value)
        {
            if (TryGetAlternateValue(value, out var result))
                return result;

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Gets the alternate value associated with the specified enumerated value, returning false if an associated value is not found.
        /// This will traverse the enumerated hierarchy.
        /// </summary>
        public bool TryGetAlternateValue(Enum value, out TValueType result)
        {
            // First, try to get the alternate value using a standard lookup.
            if (_alternateLookup.TryGetValue(value, out var alternateResult))
            {
                result = alternateResult;
                return true;
            }

            // ...otherwise, try to get the flags-value.
            if (TryGetFlagsValue(value, true, out var flagsResult))
            {
                result = (TValueType)Convert.ChangeType(flagsResult, _valueType);
                return true;
            }

            // ...otherwise, we've failed.
            result = default;
            return false;
        }

        /// <summary>
        /// Gets a string representing the combination of the specified flags.
        /// </summary>
        internal bool TryGetFlagsValue(Enum value, bool useAlternate, out string result)
        {
            // If the type is a flags type and strings are in use...
            EnumLookup<string> enumLookupStringFlags;
            if (_hasFlagsAttribute && (enumLookupStringFlags = this as EnumLookup<string>) != null)
            {
                var lookup = useAlternate ? enumLookupStringFlags._alternateLookup : enumLookupStringFlags._mainLookup;
                if (lookup.TryGetValue(value, out var stringResult))
                {
                    // ...if the (possibly-combined) flag value is mapped, then just use the string from the dictionary...
                    result = stringResult;
                    return true;
                }

                var sb = new StringBuilder();
                foreach (var kvp in lookup)
                {
                    if (kvp.Key.Equals(_defaultValue))
                        continue;

                    if (value.HasFlag(kvp.Key) && !lookup.Keys.Any(k => !k.Equals(kvp.Key) && value.HasFlag(k) && k.HasFlag(kvp.Key)))
                    {
                        // ...if this flag is present in the value...
                        sb.AppendIfNotEmpty(" | ");
                        sb.Append(kvp.Value);
                    }
                }

                // If the builder contains content...
                if (sb.Length != 0)
                {
                    // ...then return it as the result...
                    result = sb.ToString();
                    return true;
                }
            }

            result = null;
            return false;
        }

        #endregion

        #region Value->Key lookups

        /// <summary>
        /// Performs a default lookup of the enumerated value associated with the specified value.
        /// </summary>
        public Enum this[TValueType value] => PerformRevervseLookup(value);

        /// <summary>
        /// Gets the key associated with the specified value, raising an exception if an associated value is not found.
        /// </summary>
        public Enum PerformRevervseLookup(TValueType value)
        {
            if (TryReverseLookup(value, out var result))
                return result;

            if (ReferenceEquals(value, null))
                throw new ArgumentNullException();

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Gets the key associated with the specified value, returning false if an associated value is not found.
        /// </summary>
        public bool TryReverseLookup(TValueType value, out Enum result)
        {
            return TryReverseLookup(value, true, out result);
        }

        /// <summary>
        /// Gets the key associated with the specified value, returning false if an associated value of the requested type is not found.
        /// </summary>
        public bool TryReverseLookup<TEnumType>(TValueType value, out TEnumType result) where TEnumType : Enum
        {
            if (TryReverseLookup(value, true, out var commonResult) && commonResult is TEnumType specificResult)
            {
                result = specificResult;
                return true;
            }

            result = default;
            return false;
        }

        /// <summary>
        /// Gets the key associated with the specified value, returning false if an associated value is not found.
        /// </summary>
        private bool TryReverseLookup(TValueType value, bool tryAsFlags, out Enum result)
        {
            // First, look for a result in the 'main' reverse lookup...
            if (!ReferenceEquals(value, null) && _reverseMainLookup.TryGetValue(value, out var mainResult))
            {
                result = mainResult;
                return true;
            }

            // Next, look for a result in the 'alternate' reverse lookup...
            if (!ReferenceEquals(value, null) && _reverseAlternateLookup.TryGetValue(value, out var alternateResult))
            {
                result = alternateResult;
                return true;
            }

            EnumLookup<string> enumLookupStringFlags;
            if (_hasFlagsAttribute && tryAsFlags && value is string stringValue && (enumLookupStringFlags = this as EnumLookup<string>) != null)
            {
                dynamic flagsResult = Convert.ChangeType(0, _underlyingType);

                var parts = stringValue.Split(new[] { "|", ",", ";" }, StringSplitOptions.RemoveEmptyEntries);
                var allFound = true;
                foreach (var part in parts)
                {
                    var trimmedPart = part.Trim();
                    if (enumLookupStringFlags.TryReverseLookup(trimmedPart, false, out var flagsPartResult))
                    {
                        dynamic flagsPartValue = Convert.ChangeType(flagsPartResult, _underlyingType);
                        flagsResult |= flagsPartValue;
                    }
                    else
                    {
                        allFound = false;
                        break;
                    }
                }

                if (allFound)
                {
                    result = (Enum)Enum.ToObject(_enumType, flagsResult);
                    return true;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Gets the key associated with the specified value, returning a default value if the key is not found.
        /// </summary>
        public Enum TryReverseLookup(TValueType value, Enum defaultIfNotFound)
        {
            if (TryReverseLookup(value, out var result))
                return result;

            return defaultIfNotFound;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumLookup{TAttribute}"/> class for the specified type.
        /// </summary>
        public static EnumLookup<TValueType> BuildUsing<TAttributeType>(Type enumType, bool includeReverseLookups, bool supportMissingAttribute = false)
            where TAttributeType : Attribute, IEnumLookupValueAttribute<TValueType>
        {
            var result = new EnumLookup<TValueType>(enumType);

            var fields = result._enumType.GetFields();
            foreach (var fieldInfo in fields)
            {
                var attribute = fieldInfo.GetCustomAttributes(typeof(TAttributeType), false).Cast<TAttributeType>().FirstOrDefault();
                if (attribute != null)
                {
                    var rawValue = fieldInfo.GetRawConstantValue();
                    var enumValue = (Enum)Enum.ToObject(result._enumType, rawValue);

                    result._mainLookup[enumValue] = attribute.MainValue;
                    if (includeReverseLookups)
                    {
                        result._reverseMainLookup[attribute.MainValue] = enumValue;
                    }

                    if (attribute.AlternateValue != null)
                    {
                        result._alternateLookup[enumValue] = attribute.AlternateValue;
                        if (includeReverseLookups)
                        {
                            result._reverseAlternateLookup[attribute.AlternateValue] = enumValue;
                        }
                    }
                }
            }

            // A reflection approach on constant fields does not work for an empty enumerated type (for example,
            // with '[Flags] public enum NoFlags {}'), because the compiler will not infer that in some scenarios
            // there will be no lookups.  For this case, we will create a default lookup based on the raw ToString()
            // output.
            if (result._mainLookup.Count == 0)
            {
                if (supportMissingAttribute && result._valueType == typeof(string))
                {
                    foreach (var fieldInfo in fields)
                    {
                        try
                        {
                            var rawValue = fieldInfo.GetRawConstantValue();
                            var enumValue = (Enum)Enum.ToObject(result._enumType, rawValue);
                            var classicValue = (TValueType)Convert.ChangeType(enumValue, result._valueType);
                            var alternateValue = (TValueType)Convert.ChangeType(rawValue, result._valueType);

                            result._mainLookup[enumValue] = classicValue;
                            result._alternateLookup[enumValue] = alternateValue;
                            if (includeReverseLookups)
                            {
                                result._reverseMainLookup[classicValue] = enumValue;
                                result._reverseAlternateLookup[alternateValue] = enumValue;
                            }
                        }
                        catch
                        {
                            // Ignore any failures here.
                        }
                    }
                }
                else
                {
                    throw new InvalidOperationException($"The enumerated type {enumType.Name} is not decorated with attribute {typeof(TAttributeType).Name}");
                }
            }

            return result;
        }

        /// <summary>
        /// Indicates whether the enumerated type has the FlagsAttribute.
        /// </summary>
        public bool HasFlagsAttribute => _hasFlagsAttribute;
    }
}
