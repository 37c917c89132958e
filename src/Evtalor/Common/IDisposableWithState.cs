/*
 * An IDisposable that also exposes whether it has already been disposed.
 */
using System;

namespace Evtalor.Common
{
    public interface IDisposableWithState : IDisposable
    {
        bool IsDisposed { get; }
    }
}
