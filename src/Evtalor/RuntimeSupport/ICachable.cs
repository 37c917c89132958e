namespace Evtalor.RuntimeSupport
{
    /// <summary>An item that a <see cref="Cache{TKey, TItem}"/> can hold: its key and the bytes it takes up.</summary>
    public interface ICachable<TKey>
    {
        TKey Key { get; }

        int BytesUsed { get; }
    }
}
