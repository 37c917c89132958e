/*
 * Stores ExtendedPropertyPath objects in an untyped ArrayList, in insertion order, and wraps it
 * with typed add, insert, remove, search and index members plus ICollection. Every member forwards
 * to the list, so ordering, bounds checks and exceptions are those of ArrayList. Search and
 * removal compare with Equals, not with the IsEqual path comparison, so a separately built path
 * naming the same property counts as a different element unless Equals is overridden. Duplicates
 * are accepted.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class ExtendedPropertyPathCollection : ICollection
	{
		/// <summary>
		/// Holds the paths as object references that are shared with the caller.
		/// </summary>
		private ArrayList list = new ArrayList();

		public ExtendedPropertyPathCollection()
		{

		}

		/// <summary>
		/// Adds an Object to the end of the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="propertyPath">The ExtendedPropertyPath to be added to the end of the ExtendedPropertyPathCollection.</param>
		/// <returns>The ExtendedPropertyPathCollection index at which the value has been added.</returns>
		public int Add(ExtendedPropertyPath propertyPath)
		{
			// Returns the old Count as the new element's index, so the first Add returns 0.
			return list.Add( propertyPath );
		}

		/// <summary>
		/// Adds the elements of an Object array to the end of the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="propertyPath">The Object array whose elements should be added to the end of the ExtendedPropertyPathCollection.</param> 
		public void Add(ExtendedPropertyPath[] propertyPath)
		{
			// Appends in array order; a null array throws when its Length is read.
			for (int i = 0; i < propertyPath.Length; i++)
			{
				list.Add( propertyPath[i] );
			}
		}

		/// <summary>
		/// Adds the elements of an ExtendedPropertyPathCollection to the end of the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="collection">The ExtendedPropertyPathCollection whose elements should be added to the end of the ExtendedPropertyPathCollection.</param>
		public void Add(ExtendedPropertyPathCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				// Re-adds the same path objects, so both collections refer to them.
				list.Add( collection[i] );
			}
		}

		/// <summary>
		/// Inserts an ExtendedPropertyPath into the ExtendedPropertyPathCollection at the specified index. 
		/// </summary>
		/// <param name="index">A 32-bit integer that represents the index at which value should be inserted.</param>
		/// <param name="propertyPath">The ExtendedPropertyPath to be inserted into the ExtendedPropertyPathCollection.</param> 
		public void Insert(int index, ExtendedPropertyPath propertyPath)
		{
			// Accepts 0 through Count; anything else throws ArgumentOutOfRangeException.
			list.Insert( index, propertyPath );
		}

		/// <summary>
		/// Removes the first occurrence of a specific ExtendedPropertyPath from the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="propertyPath">The ExtendedPropertyPath to be removed from the ExtendedPropertyPathCollection.</param>
		public void Remove(ExtendedPropertyPath propertyPath)
		{
			// Removes only the first Equals match, and silently does nothing when the path is
			// absent.
			list.Remove( propertyPath );
		}

		/// <summary>
		/// Removes the element at the specified index of the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			// Everything after the index moves down one place.
			list.RemoveAt( index );
		}

		/// <summary>
		/// Removes a range of elements from the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param> 
		public void RemoveRange(int index, int count)
		{
			// For example, with four paths RemoveRange(2, 2) leaves the first two, while
			// RemoveRange(3, 2) throws because the range passes Count.
			list.RemoveRange( index, count );	
		}

		/// <summary>
		/// Removes all elements from the ExtendedPropertyPathCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();	
		}

		/// <summary>
		/// Determines whether an element is in the ExtendedPropertyPathCollection.
		/// </summary>
		/// <param name="propertyPath">The ExtendedPropertyPath to locate in the ExtendedPropertyPathCollection.</param>
		/// <returns>true if value is found in the ExtendedPropertyPathCollection; otherwise, false.</returns>
		public bool Contains(ExtendedPropertyPath propertyPath)
		{
			// A linear Equals scan over all the paths.
			return list.Contains( propertyPath );
		}

		//ICollection

		/// <summary>
		/// Gets the number of elements actually contained in the ExtendedPropertyPathCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets the index in the ExtendedPropertyPathCollection of the first occurrence of a specified ExtendedPropertyPath.
		/// </summary>
		/// <param name="propertyPath">The element to locate in the ExtendedPropertyPathCollection.</param> 
		/// <returns>The index of the first occurrence of value in the ExtendedPropertyPathCollection, if found; otherwise, -1.</returns>
		public int IndexOf(ExtendedPropertyPath propertyPath)
		{
			// Returns -1 when the path is not found.
			return list.IndexOf( propertyPath );
		}

		/// <summary>
		/// Gets or sets the capacity of the ExtendedPropertyPathCollection. 
		/// </summary>
		public int Capacity
		{
			get{return list.Capacity;}
			// Values below Count throw ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		/// <summary>
		/// Gets a value indicating whether access to the ExtendedPropertyPathCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// Always false because no member locks.
			get{return false;}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the ExtendedPropertyPathCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the ExtendedPropertyPathCollection.</returns> 
		public IEnumerator GetEnumerator()
		{
			// Throws InvalidOperationException on the next step if the collection changes during
			// enumeration.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Gets the object at the specified index in the ExtendedPropertyPathCollection.
		/// </summary>
		public ExtendedPropertyPath this[int index]
		{
			// Out-of-range indexes throw ArgumentOutOfRangeException.
			get{return (ExtendedPropertyPath)list[index];}
			// Replaces the element in place, with no shifting.
			set{list[index] = value;}
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the ExtendedPropertyPathCollection, if that number is less than 90 percent of current capacity. 
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ExtendedPropertyPathCollection.
		/// </summary>
		public object SyncRoot
		{
			// The collection itself is the object to lock.
			get{return this;}
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyPathCollection to a one-dimensional Array instance at the specified index. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the ExtendedPropertyPathCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Array array , int index)
		{
			// The destination must have room from index onward and must accept
			// ExtendedPropertyPath elements.
			list.CopyTo( array , index );		
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyPathCollection to an ExtendedPropertyPath array starting at the specified index. 
		/// </summary>
		/// <param name="array">The ExtendedPropertyPath array that is the destination of the elements copied from the ExtendedPropertyPathCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(ExtendedPropertyPath[] array , int index)
		{
			((ICollection)this).CopyTo( array , index);		
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyPathCollection to a new ExtendedPropertyPath array. 
		/// </summary>
		/// <returns>An ExtendedPropertyPath array containing copies of the elements of the ExtendedPropertyPathCollection.</returns>
		public ExtendedPropertyPath[] ToArray()
		{
			// Type.GetType resolves this abstract type's full name in this assembly. ToArray(Type)
			// accepts an abstract element type and fills the array with the concrete path objects,
			// so the cast to ExtendedPropertyPath[] holds.
			return (ExtendedPropertyPath[])list.ToArray( Type.GetType("Independentsoft.Exchange.ExtendedPropertyPath") );		
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// Always the fixed type name.
			return "Independentsoft.Exchange.ExtendedPropertyPathCollection";
		}
	}
}
