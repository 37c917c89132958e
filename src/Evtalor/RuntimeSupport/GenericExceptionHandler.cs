/*
 * Collects exceptions reported through ExceptionManager while an instance is alive. The
 * constructor subscribes, each report is stored and marked handled, and disposal or finalisation
 * unsubscribes once. Callers can also add exceptions directly and read them back in arrival order.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Evtalor.Common;
  using Evtalor.ExceptionHandling;
  using Evtalor.RuntimeSupport.Exceptions;

  public class GenericExceptionHandler : IDisposableWithState
  {
    private bool _isDiposed;

    private readonly List<Exception> _exceptions = new List<Exception>();

    public GenericExceptionHandler()
    {
      ExceptionManager.RegisterExceptionThrownHandler(HandleException);
    }

    ~GenericExceptionHandler()
    {
      Dispose(cleanDisposal: false);
    }

    /// <summary>
    /// Overrides decide whether reports are recorded or marked handled; this version records each
    /// one and then marks it handled.
    /// </summary>
    protected virtual void HandleException(object sender, ExceptionManagerEventArgs e)
    {
      AddException(e);
      e.Handled = true;
    }

    protected void AddException(ExceptionManagerEventArgs e)
    {
      if (e != null && e.Manager != null)
      {
        _exceptions.Add(e.Manager.Exception);
      }
    }

    public void AddException(Exception exception)
    {
      if (exception != null)
      {
        _exceptions.Add(exception);
      }
    }

    public Exception LastExcepton => _exceptions.LastOrDefault();

    public IReadOnlyCollection<Exception> Exceptions => _exceptions.AsReadOnly();

    bool IDisposableWithState.IsDisposed => _isDiposed;

    void IDisposable.Dispose()
    {
      Dispose(cleanDisposal: true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The flag turns repeat calls into no-ops, so the handler is unregistered only once; after a
    /// clean disposal, SuppressFinalize stops the finaliser from running.
    /// </summary>
    private void Dispose(bool cleanDisposal)
    {
      if (!_isDiposed)
      {
        ExceptionManager.UnregisterExceptionThrownHandler(HandleException);
        _isDiposed = true;
      }
    }
  }
}
