/*
 * Holds the outcome of a folder lookup: the object that ran it, the parent folder, a result code,
 * and either the folders found or the exceptions raised.
 */
using System;
using System.Collections.Generic;


using Independentsoft.Exchange;


using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.Common;

namespace Evtalor.ExchangeWebServices.Folders
{
  public class GetFoldersResult
  {
    internal GetFoldersResult(IEWSObject obj, Folder parentFolder, EWSCallResult result)
    {
      this.Object = obj;
      this.ParentFolder = parentFolder;
      this.Result = result;
      this.Folders = null;
      this.Exceptions = null;
    }

    /// <summary>
    /// The result code comes from the find call, and the found folders are copied into a new list.
    /// </summary>
    internal GetFoldersResult(IEWSObject obj, Folder parentFolder, FindFoldersResult result)
      : this(obj, parentFolder, result.Result)
    {
      this.Folders = new List<Folder>(result);
    }

    /// <summary>
    /// A NoEWSServersException is reported as NoEWSServersFound rather than ExceptionThrown.
    /// </summary>
    internal GetFoldersResult(IEWSObject obj, Folder parentFolder, Exception exception) : this(obj, parentFolder, EWSCallResult.ExceptionThrown)
    {
      this.Exceptions = new List<Exception>(1);
      this.Exceptions.Add(exception);

      if (exception is NoEWSServersException)
      {
        this.Result = EWSCallResult.NoEWSServersFound;
      }
    }

    /// <summary>
    /// A null or empty list leaves the result as Failure; any exception makes it ExceptionThrown.
    /// </summary>
    internal GetFoldersResult(IEWSObject obj, Folder parentFolder, IList<Exception> exceptions)
      : this(obj, parentFolder, EWSCallResult.Failure)
    {
      this.Exceptions = exceptions;

      if (!exceptions.IsNullOrEmpty())
      {
        this.Result = EWSCallResult.ExceptionThrown;
      }
    }

    public IEWSObject Object { get; private set; }
    public Folder ParentFolder { get; private set; }
    public EWSCallResult Result { get; private set; }
    public IList<Folder> Folders { get; private set; }
    public IList<Exception> Exceptions { get; private set; }

    /// <summary>
    /// True when any stored exception is a folder-not-found error; false when there are none.
    /// </summary>
    public bool IsFolderNotFoundException()
    {
      bool returnValue = false;
      if (this.Exceptions != null)
      {
        foreach (Exception error in this.Exceptions)
        {
          returnValue = error.IsFolderNotFoundError();
          if (returnValue)
            break;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// On success returns a new list with the parent folder first, then the folders found;
    /// otherwise null.
    /// </summary>
    public List<Folder> GetAllFolders()
    {
      if (this.Result == EWSCallResult.Success)
      {
        List<Folder> all = new List<Folder>(this.Folders.Count + 1) { this.ParentFolder };
        all.AddRange(this.Folders);
        return all;
      }
      return null;
    }
  }
}
