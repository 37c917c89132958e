using System.Text;
using Microsoft.Extensions.ObjectPool;

namespace Evtalor.Common;

/// <summary>
/// A pool of reusable StringBuilder instances.
/// </summary>
public class StringBuilderPool
{
    /// <summary>
    /// A process wide singleton instance of the <see cref="StringBuilderPool"/> class.
    /// </summary>
    public static StringBuilderPool Instance = new StringBuilderPool();

    /// <summary>
    /// Initialises a new instance of the <see cref="StringBuilderPool"/> class.
    /// </summary>
    private StringBuilderPool()
    {
        var provider = new DefaultObjectPoolProvider();
        _pool = provider.CreateStringBuilderPool();
    }

    /// <summary>
    /// Gets a StringBuilder instance from the pool wrapped in a using block that will return it to the pool when disposed.
    /// </summary>
    /// <returns>
    /// The <see cref="PooledStringBuilder"/>.
    /// </returns>
    public PooledStringBuilder GetWrapped()
    {
        var sb = Get();
        return new PooledStringBuilder( sb, this );
    }

    /// <summary>
    /// Gets a StringBuilder instance from the pool.
    /// </summary>
    /// <returns>
    /// The <see cref="StringBuilder"/>.
    /// </returns>
    public StringBuilder Get()
    {
        return _pool.Get();
    }

    /// <summary>
    /// Returns a StringBuilder instance to the pool.
    /// </summary>
    /// <param name="sb">
    /// The sb.
    /// </param>
    public void Return( StringBuilder sb )
    {
        _pool.Return( sb );
    }

    /// <summary>
    /// The pool.
    /// </summary>
    private readonly ObjectPool<StringBuilder> _pool;
}
