/*
 * Stores restrictions in an ArrayList behind typed members, converting entries back to Restriction
 * on every read. Every operation delegates to that one list, so its order is the order in which
 * restrictions are added or inserted. There is no locking, and null or repeated restrictions are
 * accepted like any other.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a collection of restrictions.
	/// </summary>
	public class RestrictionCollection : ICollection
	{
		/// <summary>
		/// Sole storage for the collection; no member keeps any other state.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Adds a restriction to end of the RestrictionCollection.
		/// </summary>
		/// <param name="restriction">The Restriction to add to the end of the RestrictionCollection.</param>
		public int Add(Restriction restriction)
		{
			// Gives back the index the restriction now has, equal to the previous count, e.g. 0
			// for an empty collection.
			return list.Add(restriction);
		}

		/// <summary>
		/// Adds restrictions to end of the RestrictionCollection.
		/// </summary>
		/// <param name="restriction">The restrictions to add to the end of the RestrictionCollection.</param>
		public void Add(Restriction[] restriction)
		{
			// Appends each array element in order, including nulls; passing a null array throws
			// NullReferenceException.
			for(int i = 0; i < restriction.Length; i++)
			{
				list.Add(restriction[i]);
			}
		}

		/// <summary>
		/// Adds restrictions to end of the RestrictionCollection.
		/// </summary>
		/// <param name="collection">The restrictions to add to the end of the RestrictionCollection.</param>
		public void Add(RestrictionCollection collection)
		{
			for(int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a restriction to RestrictionCollections at specific position.
		/// </summary>
		/// <param name="index">an integer that represents the position where the restriction is to be inserted</param>
		/// <param name="restriction">The Restriction that is to be inserted.</param>
		public void Insert(int index, Restriction restriction)
		{
			// Index must be between 0 and Count; Count adds at the end, and any other value throws
			// ArgumentOutOfRangeException.
			list.Insert(index,restriction);
		}

		/// <summary>
		/// Removes a restriction from RestrictionCollection.
		/// </summary>
		/// <param name="restriction">The object to remove from the RestrictionCollection.</param>
		public void Remove(Restriction restriction)
		{
			// Removes the first equal entry only; a restriction not in the list leaves it
			// unchanged.
			list.Remove(restriction);
		}

		/// <summary>
		/// Removes a restriction at a specific position in RestrictionCollection.
		/// </summary>
		/// <param name="index">an integer that represents the position where the restriction is to be removed</param>
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		/// <summary>
		/// Removes all restrictions in specific position in RestrictionCollection.
		/// </summary>
		/// <param name="index">an integer that represents the starting position where the restrictions are to be removed.</param>
		/// <param name="count">an integer that represents the number restrictions to be removed.</param>
		public void RemoveRange(int index, int count)
		{
			// A negative index or count, or a range past the end, throws instead of removing
			// anything.
			list.RemoveRange(index,count);
		}

		/// <summary>
		/// Removes all elements from RestrictionCollection.
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a restrition is in the RestrictionCollection.
		/// </summary>
		/// <param name="restriction">The Restriction to locate in the RestrictionCollection</param>
		public bool Contains(Restriction restriction)
		{
			return list.Contains(restriction);
		}

		/// <summary>
		/// Gets an index position of a specific restriction in RestrictionCollection.
		/// </summary>
		/// <param name="restriction">The restriction for which the index is to be returned</param>
		/// <returns>An Integer that represents the index position if the RestrictionCollection</returns>
		public int IndexOf(Restriction restriction)
		{
			// Returns -1 if the restriction is absent, otherwise the first matching position.
			return list.IndexOf(restriction);
		}

		/// <summary>
		/// Gets an enumerator for the RestrictionCollection that can be used to iterate through the RestrictionCollection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Modifying the collection during enumeration makes the enumerator throw
			// InvalidOperationException on its next use.
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in RestrictionCollection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		/// <summary>
		/// Copy the elements of the RestrictionCollection to an Array.
		/// </summary>
		/// <param name="array">The array that is the destination of the restrictions copied from RestrictionCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(Array array, int index)
		{
			// Throws if the target array is too small from index onward or cannot hold the
			// entries' type.
			list.CopyTo(array,index);
		}

		/// <summary>
		/// Copy the elements of the restrictionCollection to an restriction array.
		/// </summary>
		/// <param name="array">The array that is the destination of the restrictions copied from RestrictionCollection</param>
		/// <param name="index">an integer that represents the location the array where copying begins</param>
		public void CopyTo(Restriction[] array, int index)
		{
			// Without the cast to Array this call would bind to itself and recurse; the cast
			// routes it to the general overload.
			CopyTo((Array)array,index);
		}

		/// <summary>
		/// Copy the elements of the RestrictionCollection to a new restriction array.
		/// </summary>
		public Restriction[] ToArray()
		{
			// Creates a new Restriction array of length Count, e.g. 4 restrictions give a
			// Restriction[4], sharing the same restriction objects.
			return (Restriction[]) list.ToArray(Type.GetType("Independentsoft.Exchange.Restriction"));
		}

		/// <summary>
		/// Returns the type name of the RestrictionCollection.
		/// </summary>
		/// <returns>The full type name of the RestrictionCollection.</returns>
		public override string ToString() 
		{
			return "Independentsoft.Exchange.RestrictionCollection";
		}

		/// <summary>
		/// Gets or sets the Restriction object at a given index in the RestrictionCollection.
		/// </summary>
		public Restriction this[int index]
		{
			get
			{
				// Entries come only from typed members, so this cast always matches a stored
				// value.
				return (Restriction)(list[index]);
			}
			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Gets the number of restrictions actually contained in the RestrictionCollection.
		/// </summary>
		public int Count
		{
			get{return list.Count;}
		}

		/// <summary>
		/// Gets or sets the capacity of the RestrictionCollection, that is, number of restrictions the RestrictionCollection can hold.
		/// </summary>
		public int Capacity
		{
			get
			{
				return(list.Capacity);
			}
			set
			{
				// Values smaller than Count throw ArgumentOutOfRangeException.
				list.Capacity = value;
			}
		}

		/// <summary>
		/// Gets a value that indicates if the RestrictionCollection is synchronized and thread safe.
		/// </summary>
		public bool IsSynchronized
		{
			get{return false;}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize the RestrictionCollection
		/// </summary>
		public object SyncRoot
		{
			// Returns this object, so anyone locking on SyncRoot locks the collection instance
			// itself.
			get{return this;}
		}
	}
}
