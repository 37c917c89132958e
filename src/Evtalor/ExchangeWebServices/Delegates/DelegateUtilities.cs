using System;
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Delegates;

/// <summary>Utilities for managing delegate users.</summary>
public static class DelegateUtilities
{
  /// <summary>Occurs just before the DelegatesSettings are applied to a mailbox.</summary>
  public static event CancellableDelegatesEventHandler DelegatesApplying;

  /// <summary>Occurs just after the DelegatesSettings have been applied to a mailbox.</summary>
  public static event DelegateEventHandler DelegatesApplied;

  /// <summary>Handles the DelegatesApplying event.</summary>
  /// <param name="sender">The sender.</param>
  /// <param name="args">The event data.</param>
  public delegate void CancellableDelegatesEventHandler(object sender, CancellableDelegateEventArgs args);

  /// <summary>Handles the DelegatesApplied event.</summary>
  /// <param name="sender">The sender.</param>
  /// <param name="args">The event data.</param>
  public delegate void DelegateEventHandler(object sender, DelegateEventArgs args);

  /// <summary>Determines whether applying the specified delegates to a mailbox should be cancelled.</summary>
  /// <param name="mailbox">The mailbox.</param>
  /// <returns><c>true</c> if the operation should be cancelled, <c>false</c> otherwise.</returns>
  internal static bool ShouldCancelApplyDelegates(Mailbox mailbox)
  {
    // Handlers get one shared args object, so any handler can set Cancel, and a later handler can
    // also clear it again.
    CancellableDelegateEventArgs eventArgs = new CancellableDelegateEventArgs(mailbox);
    OnDelegatesApplying(eventArgs);
    return eventArgs.Cancel;
  }

  /// <summary>Raises the DelegatesApplying event.</summary>
  /// <param name="args">The CancellableDelegateEventArgs instance containing the event data.</param>
  internal static void OnDelegatesApplying(CancellableDelegateEventArgs args)
  {
    // The event is static and raised with a null sender; the mailbox is passed in the args
    // instead.
    DelegatesApplying?.Invoke(null, args);
  }

  /// <summary>Raises the DelegatesApplied event.</summary>
  /// <param name="args">The DelegateEventArgs instance containing the event data.</param>
  internal static void OnDelegatesApplied(DelegateEventArgs args)
  {
    DelegatesApplied?.Invoke(null, args);
  }

  /// <summary>Provides data for the DelegatesApplying event.</summary>
  public class CancellableDelegateEventArgs : EventArgs
  {
    /// <summary>Initialises a new instance of the <see cref="CancellableDelegateEventArgs"/> class.</summary>
    /// <param name="mailbox">The mailbox.</param>
    internal CancellableDelegateEventArgs(Mailbox mailbox)
    {
      Mailbox = mailbox;
      Cancel = false;
    }

    /// <summary>Gets the mailbox.</summary>
    /// <value>The mailbox.</value>
    public Mailbox Mailbox { get; }

    /// <summary>Gets or sets a value indicating whether to cancel the operation that is applying delegates to the mailbox.</summary>
    /// <value><c>true</c> if to cancel, <c>false</c> if to proceed.</value>
    public bool Cancel { get; set; }
  }

  /// <summary>Provides data for the DelegatesApplied event.</summary>
  public class DelegateEventArgs : EventArgs
  {
    /// <summary>Initialises a new instance of the <see cref="DelegateEventArgs"/> class.</summary>
    /// <param name="mailbox">The mailbox.</param>
    internal DelegateEventArgs(Mailbox mailbox)
    {
      Mailbox = mailbox;
    }

    /// <summary>Gets the mailbox.</summary>
    /// <value>The mailbox instance.</value>
    public Mailbox Mailbox { get; }
  }
}
