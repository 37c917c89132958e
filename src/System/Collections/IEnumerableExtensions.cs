using System.Diagnostics.CodeAnalysis;

namespace System.Collections;

public static partial class IEnumerableExtensions
{
    /// <summary>
    ///  Determines whether the specified <see cref="IEnumerable"/> sequence is 'not null' and is not empty.
    /// </summary>
    /// <param name="sequence">
    ///  The <see cref="IEnumerable"/> sequence to test.
    /// </param>
    /// <returns>
    ///  Returns <see langword="true"/> if the <see cref="IEnumerable"/> object is not null and is not empty.
    /// </returns>
    /// <remarks>
    ///  Not ideal; use the generic overload where possible.
    /// </remarks>
    public static bool NotNullNorEmpty([NotNullWhen(true)] this IEnumerable? sequence)
    {
        if (sequence is System.Collections.ICollection collection)
        {
            return collection.NotNullNorEmpty();
        }
        else if (sequence != null)
        {
            var iterator = sequence.GetEnumerator();
            return iterator.MoveNext();
        }

        return false;
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this IEnumerable? sequence)
        => !NotNullNorEmpty(sequence);
}
