/*
 * Null-or-empty checks for non-generic ICollection; NotNullWhen lets the compiler treat the
 * collection as non-null after a passing check.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Collections;

public static class ICollectionExtensions
{
    public static bool NotNullNorEmpty([NotNullWhen(true)] this ICollection? collection)
        => collection is { Count: > 0 };

    public static bool IsNullOrEmpty([NotNullWhen(false)] this ICollection? collection)
        => !NotNullNorEmpty(collection);
}
