using System;
using System.Collections.Generic;
using System.Linq;
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Folders;

namespace Evtalor.ExchangeWebServices.Delegates;

/// <summary>Extensions for the <see cref="DelegateUser"/> type.</summary>
public static class DelegateUserExtensions
{
  /// <summary>Finds the specified delegate using the UserId.</summary>
  /// <param name="delegates">The delegates.</param>
  /// <param name="id">The UserId.</param>
  /// <returns>The DelegateUser.</returns>
  public static DelegateUser FindByUserId(this IEnumerable<DelegateUser> delegates, UserId id) => delegates.FirstOrDefault(c => id.IsEqualTo(c.UserId));

  /// <summary>Duplicates the specified delegate users.</summary>
  /// <param name="basis">The basis.</param>
  /// <param name="isOnPremises">True if this service is for an on-premises server.</param>
  /// <param name="isForApply">True if the delegates are for passing into ApplyDelegates.</param>
  internal static IList<DelegateUser> Duplicate(this IList<DelegateUser> basis, bool isOnPremises, bool isForApply = false)
  {
    // Every delegate is copied separately, so changes made for apply never touch the caller's
    // list.
    List<DelegateUser> dup = new List<DelegateUser>(basis.Count);
    foreach (DelegateUser delegateUser in basis)
    {
      DelegateUser individual = Duplicate(delegateUser, isOnPremises, isForApply);
      dup.Add(individual);
    }
    return dup;
  }

  /// <summary>Duplicates this instance.</summary>
  /// <param name="basis">The basis.</param>
  /// <param name="isOnPremises">True if this service is for an on-premises server.</param>
  /// <param name="isForApply">True if the delegate is for passing into ApplyDelegates.</param>
  /// <returns>The result.</returns>
  internal static DelegateUser Duplicate(this DelegateUser basis, bool isOnPremises, bool isForApply)
  {
    DelegateUser dup = new DelegateUser();
    // On-premises copies drop the primary SMTP address and keep the Sid; other copies do the
    // opposite.
    bool removePrimarySmtpAddress = isOnPremises;
    bool removeSecurityIdentifier = !isOnPremises;
    basis.CopyPropertiesTo(dup, removePrimarySmtpAddress, removeSecurityIdentifier);
    if (isForApply)
    {
      // A Reviewer that receives meeting copies is sent with calendar level None; any other level
      // that can't allow meeting copies turns ReceiveCopiesOfMeetingMessages off.
      if (dup.ReceiveCopiesOfMeetingMessages)
      {
        if (dup.CalendarFolderPermissionLevel == DelegateFolderPermissionLevel.Reviewer)
        {
          dup.CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.None;
        }
        else
        {
          if (!dup.CalendarFolderPermissionLevel.CanSetReceiveCopiesOfMeetingMessages())
          {
            dup.ReceiveCopiesOfMeetingMessages = false;
          }
        }
      }
      // Must come after the block above: that block compares against Reviewer, which
      // ResolveForApply turns into Custom.
      dup.CalendarFolderPermissionLevel = dup.CalendarFolderPermissionLevel.ResolveForApply();
      dup.ContactsFolderPermissionLevel = dup.ContactsFolderPermissionLevel.ResolveForApply();
      dup.InboxFolderPermissionLevel = dup.InboxFolderPermissionLevel.ResolveForApply();
      dup.JournalFolderPermissionLevel = dup.JournalFolderPermissionLevel.ResolveForApply();
      dup.NotesFolderPermissionLevel = dup.NotesFolderPermissionLevel.ResolveForApply();
      dup.TasksFolderPermissionLevel = dup.TasksFolderPermissionLevel.ResolveForApply();
    }
    return dup;
  }

  /// <summary>Copies properties to another delegate user.</summary>
  /// <param name="source">The delegate user.</param>
  /// <param name="destination">The delegate to copy to.</param>
  /// <param name="removePrimarySmtpAddress">if set to <c>true</c> remove any primary SMTP address.</param>
  /// <param name="removeSecurityIdentifier">if set to <c>true</c> remove any security identifier.</param>
  internal static void CopyPropertiesTo(this DelegateUser source, DelegateUser destination, bool removePrimarySmtpAddress, bool removeSecurityIdentifier)
  {
    Guard.NotNull(nameof(source), source, null);
    Guard.NotNull(nameof(destination), destination, null);
    destination.CalendarFolderPermissionLevel = source.CalendarFolderPermissionLevel;
    destination.ContactsFolderPermissionLevel = source.ContactsFolderPermissionLevel;
    destination.InboxFolderPermissionLevel = source.InboxFolderPermissionLevel;
    destination.JournalFolderPermissionLevel = source.JournalFolderPermissionLevel;
    destination.NotesFolderPermissionLevel = source.NotesFolderPermissionLevel;
    destination.TasksFolderPermissionLevel = source.TasksFolderPermissionLevel;
    destination.ReceiveCopiesOfMeetingMessages = source.ReceiveCopiesOfMeetingMessages;
    destination.ViewPrivateItems = source.ViewPrivateItems;
    // UserId is always copied through Duplicate and never shared, so source.UserId must not be
    // null.
    destination.UserId = source.UserId.Duplicate(removePrimarySmtpAddress, removeSecurityIdentifier);
  }

  /// <summary>Resolves for apply.</summary>
  /// <param name="current">The current.</param>
  /// <returns>The result.</returns>
  private static DelegateFolderPermissionLevel ResolveForApply(this DelegateFolderPermissionLevel current)
  {
    // Only Reviewer is mapped, to Custom; every other level is sent as it is.
    if (current is DelegateFolderPermissionLevel.Reviewer)
    {
      return DelegateFolderPermissionLevel.Custom;
    }
    return current;
  }

  /// <summary>Determines whether this delegate is equal to another delegate.</summary>
  /// <param name="one">The first instance.</param>
  /// <param name="two">The other instance.</param>
  /// <returns><c>true</c> if both instances are equal, <c>false</c> otherwise.</returns>
  public static bool IsEqualTo(this DelegateUser one, DelegateUser two)
  {
    if (one == null && two == null)
    {
      return true;
    }
    if (one == null || two == null)
    {
      return false;
    }
    if (ReferenceEquals(one, two))
    {
      return true;
    }
    // Equality covers the UserId and every permission and flag; if a field is added to
    // CopyPropertiesTo, it has to be compared here as well.
    if (!one.UserId.IsEqualTo(two.UserId))
    {
      return false;
    }
    if (one.CalendarFolderPermissionLevel != two.CalendarFolderPermissionLevel)
    {
      return false;
    }
    if (one.ContactsFolderPermissionLevel != two.ContactsFolderPermissionLevel)
    {
      return false;
    }
    if (one.InboxFolderPermissionLevel != two.InboxFolderPermissionLevel)
    {
      return false;
    }
    if (one.JournalFolderPermissionLevel != two.JournalFolderPermissionLevel)
    {
      return false;
    }
    if (one.NotesFolderPermissionLevel != two.NotesFolderPermissionLevel)
    {
      return false;
    }
    if (one.ReceiveCopiesOfMeetingMessages != two.ReceiveCopiesOfMeetingMessages)
    {
      return false;
    }
    if (one.TasksFolderPermissionLevel != two.TasksFolderPermissionLevel)
    {
      return false;
    }
    if (one.ViewPrivateItems != two.ViewPrivateItems)
    {
      return false;
    }
    return true;
  }
}
