namespace System.Collections.Generic;

internal static class ListExtensions
{
    /// <summary>
    ///  Creates a <see cref="List{T}"/> containing the specified value if the current list is null; otherwise,
    ///  simply adds the value to the current list..
    /// </summary>
    public static List<TValueType> CreateIfNullAndAdd<TValueType>(this List<TValueType>? list, TValueType value)
    {
        // NOTE: Placed in the System.Collections.Generic namespace intentionally.
        if (list == null)
            return new List<TValueType>() { value };

        list.Add(value);
        return list;
    }
}
