using Evtalor.Common;

namespace System.Collections.Generic;

public static class IDictionaryExtensions
{
    /// <summary>
    ///  Attempts to retrieve a value by the specified <paramref name="key"/>, returning a default value if no
    ///  value exists for that key.
    /// </summary>
    /// <typeparam name="TKey">
    ///  The type of the <paramref name="key"/>.
    /// </typeparam>
    /// <typeparam name="TValue">
    ///  The types of values in the <paramref name="dictionary"/> and the type of the return value.
    /// </typeparam>
    /// <param name="dictionary">
    ///  The <see cref="IDictionary{TKey, TValue}"/> the values of which will be returned.
    /// </param>
    /// <param name="key">
    ///  The lookup key, which is not validated.
    /// </param>
    /// <param name="defaultValue">
    ///  The default value to return if <paramref name="key"/> is not present in
    ///  <paramref name="dictionary"/>.
    /// </param>
    /// <returns>
    ///  The value of the specified key in the specified <see cref="IDictionary{TKey, TValue}">dictionary</see>,
    ///  or <paramref name="defaultValue"/> if the key does not exist in the dictionary.
    /// </returns>
    public static TValue? TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key,
        TValue? defaultValue = default)
    {
        Guard.NotNull(dictionary);

        if (dictionary.TryGetValue(key, out TValue? value))
        {
            return value;
        }

        return defaultValue;
    }

    internal static IDictionary<string, object?> Add(
        this IDictionary<string, object?> dictionary,
        IDictionary<string, object?>? values
    )
    {
        Guard.NotNull(dictionary);

        if (values.IsNullOrEmpty())
            return dictionary;

        foreach (var kvp in values)
            dictionary[kvp.Key] = kvp.Value;

        return dictionary;
    }
}
