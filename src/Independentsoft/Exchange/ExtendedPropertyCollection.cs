/*
 * Keeps ExtendedProperty objects in an untyped ArrayList in insertion order, with typed add,
 * insert, remove and search members and ICollection support. It offers two indexers: one by
 * position and one that finds a property by its extended property path. The positional members
 * forward to the list and follow its ordering and exception rules, while the path indexer scans
 * the list and compares paths with IsEqual. Duplicates are accepted, including two properties with
 * equal paths, in which case the path lookup sees only the first.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	public class ExtendedPropertyCollection : ICollection
	{
		/// <summary>
		/// Elements are object references, so the collection shares the property objects and does
		/// not copy them.
		/// </summary>
		private ArrayList list = new ArrayList();

		public ExtendedPropertyCollection()
		{

		}

		/// <summary>
		/// Adds an Object to the end of the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="property">The ExtendedProperty to be added to the end of the ExtendedPropertyCollection.</param>
		/// <returns>The ExtendedPropertyCollection index at which the value has been added.</returns>
		public int Add(ExtendedProperty property)
		{
			// Returns the new element's index, which equals the Count before the call.
			return list.Add( property );
		}

		/// <summary>
		/// Adds the elements of an Object array to the end of the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="property">The Object array whose elements should be added to the end of the ExtendedPropertyCollection.</param> 
		public void Add(ExtendedProperty[] property)
		{
			// Appends in array order. A null array throws when its Length is read, and null
			// entries go in as nulls.
			for (int i = 0; i < property.Length; i++)
			{
				list.Add( property[i] );
			}
		}

		/// <summary>
		/// Adds the elements of an ExtendedPropertyCollection to the end of the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="collection">The ExtendedPropertyCollection whose elements should be added to the end of the ExtendedPropertyCollection.</param>
		public void Add(ExtendedPropertyCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				// References are re-added, so a property changed through one collection shows the
				// change in the other.
				list.Add( collection[i] );
			}
		}

		/// <summary>
		/// Inserts an ExtendedProperty into the ExtendedPropertyCollection at the specified index. 
		/// </summary>
		/// <param name="index">A 32-bit integer that represents the index at which value should be inserted.</param>
		/// <param name="property">The ExtendedProperty to be inserted into the ExtendedPropertyCollection.</param> 
		public void Insert(int index, ExtendedProperty property)
		{
			// Valid positions are 0 through Count; any other index throws
			// ArgumentOutOfRangeException.
			list.Insert( index, property );
		}

		/// <summary>
		/// Removes the first occurrence of a specific ExtendedProperty from the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="property">The ExtendedProperty to be removed from the ExtendedPropertyCollection.</param>
		public void Remove(ExtendedProperty property)
		{
			// Matches with Equals rather than by path, so a different property object with the
			// same path is not removed unless Equals says they match.
			list.Remove( property );
		}

		/// <summary>
		/// Removes the element at the specified index of the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void RemoveAt(int index)
		{
			// Later elements shift down one place.
			list.RemoveAt( index );
		}

		/// <summary>
		/// Removes a range of elements from the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of elements to remove.</param>
		/// <param name="count">The number of elements to remove.</param> 
		public void RemoveRange(int index, int count)
		{
			// Throws when the range would run past Count or when either argument is negative.
			list.RemoveRange( index, count );	
		}

		/// <summary>
		/// Removes all elements from the ExtendedPropertyCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();	
		}

		/// <summary>
		/// Determines whether an element is in the ExtendedPropertyCollection.
		/// </summary>
		/// <param name="property">The ExtendedProperty to locate in the ExtendedPropertyCollection.</param>
		/// <returns>true if value is found in the ExtendedPropertyCollection; otherwise, false.</returns>
		public bool Contains(ExtendedProperty property)
		{
			// Like Remove, this tests Equals and not path equality; use the path indexer to ask
			// whether a path is present.
			return list.Contains( property );
		}

		//ICollection

		/// <summary>
		/// Gets the number of elements actually contained in the ExtendedPropertyCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets the index in the ExtendedPropertyCollection of the first occurrence of a specified ExtendedProperty.
		/// </summary>
		/// <param name="property">The element to locate in the ExtendedPropertyCollection.</param> 
		/// <returns>The index of the first occurrence of value in the ExtendedPropertyCollection, if found; otherwise, -1.</returns>
		public int IndexOf(ExtendedProperty property)
		{
			// Returns -1 when the property is absent, and its first position when it appears more
			// than once.
			return list.IndexOf( property );
		}

		/// <summary>
		/// Gets or sets the capacity of the ExtendedPropertyCollection. 
		/// </summary>
		public int Capacity
		{
			get{return list.Capacity;}
			// Setting a value below Count throws ArgumentOutOfRangeException.
			set{list.Capacity = value;}
		}

		/// <summary>
		/// Gets a value indicating whether access to the ExtendedPropertyCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
		{
			// Always false; concurrent callers need to lock SyncRoot.
			get{return false;}
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the ExtendedPropertyCollection.
		/// </summary>
		/// <returns>An enumerator that can iterate through the ExtendedPropertyCollection.</returns> 
		public IEnumerator GetEnumerator()
		{
			// Enumeration fails with InvalidOperationException after the collection changes
			// underneath it.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Gets the object at the specified index in the ExtendedPropertyCollection.
		/// </summary>
		public ExtendedProperty this[int index]
		{
			get{return (ExtendedProperty)list[index];}
			// Replaces the element in place; null may be stored, and the path indexer skips such
			// slots.
			set{list[index] = value;}
		}

		/// <summary>
		/// Gets the ExtendedProperty with the specified extendedPropertyPath in the ExtendedPropertyCollection.
		/// </summary>
		public ExtendedProperty this[ExtendedPropertyPath propertyPath]
		{
			get
			{
				// A linear scan from the start, so the first property whose path IsEqual the
				// argument wins. Null entries and entries without a path are skipped, and the
				// result is null when nothing matches.
				for(int i=0; i<list.Count; i++)
				{
					ExtendedProperty temp = (ExtendedProperty)list[i];
					// The comparison runs stored.IsEqual(argument), so the stored path's
					// implementation decides whether the two paths are equal.
					if(temp != null && temp.PropertyPath != null && temp.PropertyPath.IsEqual(propertyPath))
					{
						return temp;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the ExtendedPropertyCollection, if that number is less than 90 percent of current capacity. 
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ExtendedPropertyCollection.
		/// </summary>
		public object SyncRoot
		{
			// Returns the collection itself as the lock object.
			get{return this;}
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyCollection to a one-dimensional Array instance at the specified index. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from the ExtendedPropertyCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(Array array , int index)
		{
			// Throws if the destination lacks room from index onward or cannot hold
			// ExtendedProperty elements.
			list.CopyTo( array , index );		
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyCollection to an ExtendedProperty array starting at the specified index. 
		/// </summary>
		/// <param name="array">The ExtendedProperty array that is the destination of the elements copied from the ExtendedPropertyCollection.</param>
		/// <param name="index">The index in array at which copying begins.</param>
		public void CopyTo(ExtendedProperty[] array , int index)
		{
			((ICollection)this).CopyTo( array , index);		
		}

		/// <summary>
		/// Copies the elements of the ExtendedPropertyCollection to a new ExtendedProperty array. 
		/// </summary>
		/// <returns>An ExtendedProperty array containing copies of the elements of the ExtendedPropertyCollection.</returns>
		public ExtendedProperty[] ToArray()
		{
			// Type.GetType resolves the full name in this assembly, and ToArray(Type) builds an
			// array of that exact element type, so the cast to ExtendedProperty[] holds. An empty
			// collection gives an empty array.
			return (ExtendedProperty[])list.ToArray( Type.GetType("Independentsoft.Exchange.ExtendedProperty") );		
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// Fixed type name; the contents are not listed.
			return "Independentsoft.Exchange.ExtendedPropertyCollection";
		}
	}
}
