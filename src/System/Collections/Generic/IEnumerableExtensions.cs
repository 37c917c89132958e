using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Evtalor.Common;

namespace System.Collections.Generic;

public static partial class IEnumerableExtensions
{
    /// <summary>
    ///  Batches the source sequence into sized buckets.
    /// </summary>
    /// <typeparam name="TSource">
    ///  Type of elements in <paramref name="source"/> sequence.
    /// </typeparam>
    /// <param name="source">
    ///  The source sequence.
    /// </param>
    /// <param name="size">
    ///  Size of buckets.
    /// </param>
    /// <returns>
    ///  A sequence of equally sized buckets containing elements of the source collection.
    /// </returns>
    /// <remarks>
    ///  <para>
    ///   This operator uses deferred execution and streams its results (buckets are streamed but their content
    ///   buffered).
    ///  </para>
    /// </remarks> 
    public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int size)
    {
        Guard.NotNull(source);
        // size is NOT validated here; validation is applied when the returned enumerable is enumerated.

        List<TSource> bucket = new(size);
        foreach (TSource item in source)
        {
            bucket.Add(item);
            if (bucket.Count == size)
            {
                yield return bucket;
                bucket = new(size);
            }
        }

        if (bucket.Count > 0)
        {
            yield return bucket;
        }
    }

    public static IEnumerable<TSource> WhereNotNull<TSource>(this IEnumerable<TSource> source)
        => source.Where(i => i != null);

    /// <summary>
    ///  Sorts the elements of a sequence in ascending order using the <see cref="Comparer{T}.Default"/>
    ///  comparition. T should implement IComparable, or the value implicitly convertable to IComparable using <code>(IComparable)x</code>.
    /// </summary>
    /// <typeparam name="TSource">
    ///  The type of the elements of <paramref name="source">source</paramref>.
    /// </typeparam>
    /// <param name="source">
    ///  A sequence of values to order.
    /// </param>
    /// <returns>
    ///  An <see cref="IList{TSource}"/> whose elements are sorted according to the default comparer for type
    ///  <typeparamref name="TSource"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    ///  <paramref name="source"/> is null.
    /// </exception>
    /// <exception cref="InvalidOperationException">
    ///  The default comparer <seealso cref="Comparer{T}.Default"/> cannot find an implementation of the 
    ///  <seealso cref="IComparable"/> generic interface or the IComparable interface for the type 
    ///  <typeparamref name="TSource"/>.
    /// </exception>
    public static IList<TSource> SortAscending<TSource>(this IEnumerable<TSource> source)
        => source.OrderBy(i => i)
            .ToList();

    /// <summary>
    ///  Sorts the elements of a sequence in descending order using the <see cref="Comparer{T}.Default"/> com
    /// </summary>
    /// <typeparam name="TSource">
    ///  The type of the elements of <paramref name="source">source</paramref>.
    /// </typeparam>
    /// <param name="source">
    ///  A sequence of values to order.
    /// </param>
    /// <returns>
    ///  An <see cref="IList{TSource}"/> whose elements are sorted descending according to a key.
    /// </returns>
    /// <exception cref="InvalidOperationException">
    ///  The default comparer <seealso cref="Comparer{T}.Default"/> cannot find an implementation of the 
    ///  <seealso cref="IComparable"/> generic interface or the IComparable interface for the type 
    ///  <typeparamref name="TSource"/>.
    /// </exception>
    /// <exception cref="ArgumentNullException">
    ///  <paramref name="source"/> is null.
    /// </exception>
    public static IList<TSource> SortDescending<TSource>(this IEnumerable<TSource> source)
        => source.OrderByDescending(i => i)
            .ToList();

    /// <summary>
    ///  Returns the second element in the sequence.
    /// </summary>
    /// <typeparam name="TSource">
    ///  Type of elements in <paramref name="source"/> sequence.
    /// </typeparam>
    /// <param name="source">
    ///  The source sequence.
    /// </param>
    /// <returns>
    ///  The second element in the sequence.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    ///  <paramref name="source"/> is null.
    /// </exception>
    /// <exception cref="InvalidOperationException">
    ///  The source sequence is empty or consists of only one element.
    /// </exception>
    /// <seealso cref="Enumerable.First{TSource}(IEnumerable{TSource})"/>
    public static TSource Second<TSource>(this IEnumerable<TSource> source)
        => source.Skip(1).First();

    /// <summary>
    ///  Returns the third element in the sequence.
    /// </summary>
    /// <typeparam name="TSource">
    ///  Type of elements in <paramref name="source"/> sequence.
    /// </typeparam>
    /// <param name="source">
    ///  The source sequence.
    /// </param>
    /// <returns>
    ///  The third element in the sequence.
    /// </returns>
    /// <exception cref="ArgumentNullException">
    ///  <paramref name="source"/> is null.
    /// </exception>
    /// <exception cref="InvalidOperationException">
    ///  The source sequence is empty or consists of fewer than three elements.
    /// </exception>
    /// <seealso cref="Enumerable.First{TSource}(IEnumerable{TSource})" />
    public static TSource Third<TSource>(this IEnumerable<TSource> source)
        => source.Skip(2).First();

    /// <summary>
    ///  Determines whether the specified <see cref="IEnumerable{T}"/> sequence is 'not null' and is not empty.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns>
    ///  Returns <see langword="true"/> if the <see cref="IEnumerable{T}"/> sequence is 'not null' and is not empty.
    /// </returns>
    /// <remarks>
    ///  <para>
    ///   This has the advantage over the Linq .Any() method in that when the <see cref="System.Collections.Generic">sequence</see> is read
    ///   from a database context and the underlying type is <see cref="IQueryable{T}"/> it will not hold the
    ///   connection open and hinder performance.
    ///  </para>
    ///  <para>
    ///   Although not specifically dependent upon .NET Framework v4.5, it is mainly deployed against this version of the .NET Framework.
    ///  </para>
    /// </remarks>
    public static bool NotNullNorEmpty<T>([NotNullWhen(true)] this IEnumerable<T>? sequence)
    {
        // This generic version of the extension caters for enumerable types that do not also implement the base ICollection interface.
        if (sequence is ICollection<T> collection)
        {
            return collection.NotNullNorEmpty<T>();
        }

        else if (sequence != null)
        {
            using var iterator = sequence.GetEnumerator();
            return iterator.MoveNext();
        }

        return false;
    }

    public static bool NotNullNorEmptyGeneric<T>([NotNullWhen(true)] this IEnumerable<T>? sequence)
        => sequence.NotNullNorEmpty();

    /// <summary>
    ///  Determines whether the specified <see cref="IEnumerable{T}"/> sequence is null or is empty.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns>
    ///  Returns <see langword="true"/> if the <see cref="IEnumerable{T}"/> sequence is null or is empty.
    /// </returns>
    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? sequence)
        => !NotNullNorEmpty(sequence);

    public static bool IsNullOrEmptyGeneric<T>([NotNullWhen(false)] this IEnumerable<T>? sequence)
        => sequence.IsNullOrEmpty();
}
