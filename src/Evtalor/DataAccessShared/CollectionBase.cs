/*
 * Wraps a list as an abstract base for typed, enumerable collections of loaded objects. Derived
 * types change the contents through protected virtual add, remove and clear methods, while callers
 * get read-only access through the count, the indexer, searches and enumeration. Every member
 * works on the one list held in mItems. Because of that, overriding ProtectedRemove also changes
 * how ProtectedRemoveRange behaves.
 */
namespace Evtalor.DataAccessShared;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common;

/// <summary>
/// Applies common operations to a collection of objects - loaded from the database
/// </summary>
/// <typeparam name="TDataType">Type of the objects inside the collection</typeparam>
public abstract class CollectionBase<TDataType> : IEnumerable<TDataType>
{
  /// <summary>
  /// Internal list
  /// </summary>
  protected readonly List<TDataType> mItems; // initialised in the constructor

  /// <summary>
  /// Parameter-less constructor
  /// </summary>
  protected CollectionBase()
  {
    mItems = new List<TDataType>();
  }

  /// <summary>
  /// Create the collection with the specified internal capacity
  /// </summary>
  /// <param name="capacity">Internal capacity</param>
  protected CollectionBase(int capacity)
  {
    mItems = new List<TDataType>(capacity);
  }

  /// <summary>
  /// Create the collection using the specified source list as its core
  /// </summary>
  /// <param name="collection">Source collection</param>
  protected CollectionBase(IEnumerable<TDataType> collection)
  {
    // The source items are copied into a new list, so later changes to the source are not seen
    // here.
    mItems = new List<TDataType>(collection);
  }

  /// <summary>
  /// Create the collection and assign the specified list to it
  /// </summary>
  /// <param name="collection">Source collection</param>
  protected CollectionBase(List<TDataType> collection)
  {
    // The passed list is kept rather than copied, so the caller and this collection share one list
    // and changes through either are seen by both; a null list is stored and only fails with
    // NullReferenceException on first use.
    mItems = collection;
  }

  /// <summary>
  /// Add an item to the collection
  /// </summary>
  /// <param name="item">Item to add</param>
  protected virtual void ProtectedAdd(TDataType item)
  {
    mItems.Add(item);
  }

  /// <summary>
  /// Add a range of items to the collection
  /// </summary>
  /// <param name="collection">Items to add</param>
  protected virtual void ProtectedAddRange(IEnumerable<TDataType> collection)
  {
    mItems.AddRange(collection);
  }

  /// <summary>
  /// Remove the specified element from the collection
  /// </summary>
  /// <param name="item">Item to remove</param>
  protected virtual void ProtectedRemove(TDataType item)
  {
    // Removes only the first equal item, using the type's default equality; an item that is not
    // present is ignored.
    mItems.Remove(item);
  }

  /// <summary>
  /// Remove a range of items from the collection
  /// </summary>
  /// <param name="collection">Item to remove</param>
  protected virtual void ProtectedRemoveRange(IEnumerable<TDataType> collection)
  {
    foreach (var item in collection)
    {
      // Goes through ProtectedRemove rather than the list, so an override also applies to every
      // item removed here; each entry in the argument removes one match, so listing an item twice
      // removes two copies.
      ProtectedRemove(item);
    }
  }

  /// <summary>
  /// Check if the collection contains the specified item
  /// </summary>
  /// <param name="item">Item to check</param>
  /// <returns>True if the item is located within the collection</returns>
  public bool Contains(TDataType item)
  {
    return mItems.Contains(item);
  }

  /// <summary>
  /// Locate the index of the specified item within the collection
  /// </summary>
  /// <param name="item">Item to search for</param>
  /// <returns>The index of the item or -1 if the item not found</returns>
  public int IndexOf(TDataType item)
  {
    return mItems.IndexOf(item);
  }

  /// <summary>
  /// Convert the collection to a readonly list
  /// </summary>
  /// <returns>The readonly collection</returns>
  public ReadOnlyCollection<TDataType> AsReadOnly()
  {
    // The wrapper is a view over the same list, so it still shows later additions and removals.
    return mItems.AsReadOnly();
  }

  /// <summary>
  /// Convert the collection to a plain list
  /// </summary>
  /// <returns></returns>
  public List<TDataType> AsList()
  {
    // Returns the internal list itself, so changes made through it bypass the protected virtual
    // methods and any override of them.
    return mItems;
  }

  /// <summary>
  /// Clear the collection
  /// </summary>
  protected virtual void ProtectedClear()
  {
    mItems.Clear();
  }

  /// <summary>
  /// Obtain the number of items within the collection
  /// </summary>
  public int Count => mItems.Count;

  /// <summary>
  /// Obtain the item at the specified index
  /// </summary>
  /// <param name="index">Item index</param>
  public TDataType this[int index] => mItems[index];

  /// <summary>
  /// Enumerates the internal list directly; changing the collection during enumeration makes the
  /// list enumerator throw InvalidOperationException.
  /// </summary>
  IEnumerator<TDataType> IEnumerable<TDataType>.GetEnumerator() => (IEnumerator<TDataType>)mItems.GetEnumerator();
  IEnumerator IEnumerable.GetEnumerator() => (IEnumerator)mItems.GetEnumerator();
}
