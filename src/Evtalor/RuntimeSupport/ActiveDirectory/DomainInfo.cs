/*
 * Holds a domain name and whether it has been resolved. GetDomainInfo keeps a given non-blank name
 * as unresolved, while a blank name becomes the current user's domain, already marked as resolved.
 * ResolveName looks an unresolved name up once. If the lookup fails, the name and the false flag
 * stay as they were, so a later call tries again.
 */
using System;
using System.DirectoryServices;
using Microsoft.Win32;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
  public class DomainInfo
  {
    internal DomainInfo(string name, bool isResolved)
    {
      this.Name = name;
      this.IsResolved = isResolved;
    }

    public string Name
    {
      get;
      private set;
    }

    public bool IsResolved
    {
      get;
      private set;
    }

    public static DomainInfo GetDomainInfo(string name)
    {
      if (!name.IsNullOrWhiteSpace())
      {
        return new DomainInfo(name, false);
      }
      else
      {
        return new DomainInfo(ActiveDirectoryUtilities.CurrentUserDomainName, true);
      }
    }

    internal bool ResolveName()
    {
      if (this.IsResolved == false)
      {
        string resolved = ActiveDirectoryUtilities.GetResolvedDomainName(this.Name, false);

        if (!resolved.IsNullOrWhiteSpace())
        {
          this.Name = resolved;
          this.IsResolved = true;
        }
      }
      return this.IsResolved;
    }
  }
}
