/*
 * Holds send-on-behalf-of entries and applies loading, saving, change tracking and validation
 * across them by delegating to each SendOnBehalfOf. Deserialise and Serialise read and write a
 * SendOnBehalfOfCollection element that wraps the per-item elements.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
  using System;
  using System.Collections.Generic;
  using System.Xml;

  using RuntimeSupport;

  using Shared.Enumerations;

  public class SendOnBehalfOfCollection : List<SendOnBehalfOf>
  {
    #region Fields

    internal const String ELEMENT_NAME_ROOT = "SendOnBehalfOfCollection";

    #endregion // #region Fields

    #region Constructors

    internal SendOnBehalfOfCollection()
    {

    }

    #endregion // #region Constructors

    #region Deserialising Methods

    /// <summary>
    /// Throws ApplicationException when the node is not a SendOnBehalfOfCollection element.
    /// Children that SendOnBehalfOf.Deserialise rejects, such as whitespace, comments or entries
    /// without an Id, are dropped silently.
    /// </summary>
    static internal SendOnBehalfOfCollection Deserialise(XmlNode node)
    {
      if (node.Name != ELEMENT_NAME_ROOT)
        throw new ApplicationException(String.Format("Unexpected element: {0}", node.Name));

      SendOnBehalfOfCollection items = new SendOnBehalfOfCollection();

      foreach (XmlNode childNode in node.ChildNodes)
      {
        SendOnBehalfOf item = SendOnBehalfOf.Deserialise(childNode);

        if (item != null)
        {
          items.Add(item);
        }
      }

      return items;
    }

    #endregion // #region Deserialising Methods

    #region Serialising Methods

    internal void Serialise(XmlWriter writer, Boolean writeSignatures)
    {
      writer.WriteStartElement(ELEMENT_NAME_ROOT);

      foreach (SendOnBehalfOf item in this)
      {
        item.Serialise(writer, writeSignatures);
      }

      writer.WriteEndElement();
    }

    internal void MarkAllUnchanged()
    {
      foreach (SendOnBehalfOf item in this)
      {
        item.MarkUnchanged();
      }
    }

    /// <summary>
    /// Every item is validated with no early exit, so each item's IsValid and names are refreshed.
    /// Invalid outranks UpdatedFromActiveDirectory, which outranks Valid: the results Valid,
    /// Updated and Invalid give Invalid, and an empty collection gives Valid.
    /// </summary>
    public ValidateObjectResult Validate()
    {
      ValidateObjectResult r = ValidateObjectResult.Valid;

      foreach (SendOnBehalfOf item in this)
      {
        ValidateObjectResult testResult = item.Validate();

        if (testResult == ValidateObjectResult.Invalid)
        {
          r = ValidateObjectResult.Invalid;
        }
        else if (testResult == ValidateObjectResult.UpdatedFromActiveDirectory && r == ValidateObjectResult.Valid)
        {
          r = ValidateObjectResult.UpdatedFromActiveDirectory;
        }
      }

      return r;
    }

    /// <summary>
    /// Shallow copy of the item references, in list order.
    /// </summary>
    public List<Object> ToListOfObjects()
    {
      List<Object> items = new List<Object>(this.Count);

      foreach (SendOnBehalfOf item in this)
      {
        items.Add(item);
      }

      return items;
    }

    #endregion // #region Serialising Methods

    #region Properties

    /// <summary>
    /// True as soon as any item reports IsChanged; an empty collection counts as unchanged.
    /// </summary>
    public Boolean IsChanged
    {
      get
      {
        Boolean isChanged = false;

        foreach (SendOnBehalfOf item in this)
        {
          if (item.IsChanged)
          {
            isChanged = true;
            break;
          }
        }

        return isChanged;
      }
    }

    #endregion // #region Properties
  }
}
