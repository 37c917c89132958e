/*
 * Wraps a StringBuilder taken from a StringBuilderPool so that callers can chain appends and then,
 * on Dispose, hand the same builder back to that pool. The constructor is internal, so instances
 * come from code in this assembly, which supplies the builder and its pool.
 */
using System;
using System.Text;

#nullable enable

using Microsoft.Extensions.ObjectPool;

namespace Evtalor.Common
{
    public class PooledStringBuilder : IDisposable
    {
        readonly StringBuilder _sb;
        readonly StringBuilderPool _pool;

        internal PooledStringBuilder(StringBuilder sb, StringBuilderPool pool)
        {
            _sb = sb;
            _pool = pool;
        }

        public StringBuilder Builder => _sb;

        public PooledStringBuilder AppendLine(string? line = null)
        {
            // A null line appends only the line terminator, which gives an empty line.
            if (line != null)
            {
                _sb.AppendLine(line);
            }
            else
            {
                _sb.AppendLine();
            }
            return this;
        }

        public PooledStringBuilder Append(Object value)
        {
            _sb.Append(value);
            return this;
        }

        public override string ToString() => _sb.ToString();

        public void Dispose()
        {
            // The wrapper keeps its reference after this, so Builder still points at the returned
            // instance.
            _pool.Return(_sb);
            GC.SuppressFinalize(this);
        }
    }
}
