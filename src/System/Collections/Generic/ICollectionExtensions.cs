using System.Diagnostics.CodeAnalysis;
using Evtalor.Common;

namespace System.Collections.Generic;

public static partial class ICollectionExtensions
{
    public static bool NotNullNorEmpty<T>([NotNullWhen(true)] this ICollection<T>? collection)
        => collection is { Count: > 0 };

    public static bool NotNullNorEmptyGeneric<T>([NotNullWhen(true)] this ICollection<T>? collection)
        => collection.NotNullNorEmpty();

    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this ICollection<T>? collection)
        => !NotNullNorEmpty(collection);

    public static bool IsNullOrEmptyGeneric<T>([NotNullWhen(false)] this ICollection<T>? collection)
        => collection.IsNullOrEmpty();

    /// <summary>
    ///  Attempts to add the specified <see cref="string"/> to the <see cref="ICollection{T}"/>, if it is
    ///  not <see langword="null"/> and contains any characters.
    /// </summary>
    /// <param name="list">
    ///  The <see cref="List{T}"/> to which to add the specified value.
    /// </param>
    /// <param name="value">
    ///  The <see cref="string"/> value to be added.
    /// </param>
    /// <param name="checkAlredyContained">
    ///  An optional value indicating whether to check whether the <see cref="ICollection{String}"/> already
    ///  contains the specified <paramref name="value"/> and prevent duplicates.
    /// </param>
    /// <returns>
    ///  Returns <see langword="true"/> if the <see cref="string"/> is added to <paramref name="list"/>, or
    ///  <see langword="false"/> if the <see cref="string"/> is <see langword="null"/>, is empty, or contains
    ///  only whitespace, or if the value is a duplicate and <paramref name="checkAlredyContained"/> is
    ///  <see langword="true"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    ///  The target <paramref name="list"/> is <see langword="null"/>.
    /// </exception>
    public static bool AddIfNotNullOrWhitespace(this ICollection<string> list, string? value, bool checkAlredyContained = false)
    {
        Guard.NotNull(list);

        var result = false;

        if (!value.IsNullOrWhiteSpace())
        {
            if (!checkAlredyContained || !list.Contains(value))
            {
                list.Add(value);
                result = true;
            }
        }

        return result;
    }

    public static ICollection<string> AddIfNotNullOrWhitespace(this ICollection<string> list, IEnumerable<string>? values, bool checkAlredyContained = false)
    {
        Guard.NotNull(list);

        if (values != null)
        {
            foreach (var value in values)
            {
                AddIfNotNullOrWhitespace(list, value, checkAlredyContained);
            }
        }

        return list;
    }

    public static ICollection<string> AddUnique(this ICollection<string> list, IEnumerable<string>? values)
        => AddIfNotNullOrWhitespace(list, values, true);
}
