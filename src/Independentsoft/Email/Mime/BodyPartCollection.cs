/*
 * Keeps body parts in insertion order in a private ArrayList and passes each operation straight
 * through to it, casting back to BodyPart on the typed paths such as the indexer and ToArray.
 * Every public path that stores an item takes a BodyPart, and an attachment is wrapped in a new
 * BodyPart before it is stored. Lookup and removal use ArrayList equality, and indexes follow
 * ArrayList rules, so an index out of range throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections;

namespace Independentsoft.Email.Mime
{
	/// <summary>
	/// Represents a collection of the <code>BodyPart</code> class objects.
	/// </summary>
	public class BodyPartCollection : ICollection
	{
		/// <summary>
		/// Backing store; its order is the order callers see through the indexer, the enumerator
		/// and ToArray.
		/// </summary>
		private ArrayList list = new ArrayList();

		public BodyPartCollection()
		{
		}

		public int Add(Attachment attachment)
		{
			// Creates a new BodyPart on every call, so adding the same attachment twice stores two
			// separate parts; the index comes from the BodyPart overload.
			return Add(new BodyPart(attachment));
		}

		/// <summary>
		/// Adds a BodyPart to the collection.
		/// </summary>
		/// <param name="bodyPart">A body part to add.</param> 
		public int Add(BodyPart bodyPart)
		{
			// Returns the zero-based index of the appended part, which equals Count before the
			// call, e.g. 3 when the collection held three parts.
			return list.Add(bodyPart);
		}

		/// <summary>
		/// Adds an array of body parts to the collection.
		/// </summary>
		/// <param name="bodyPart">An array of body parts.</param> 
		public void Add(BodyPart[] bodyPart)
		{
			// Appends in array order, so {a, b} added to a collection holding x gives x, a, b.
			for (int i = 0; i < bodyPart.Length; i++)
			{
				list.Add(bodyPart[i]);
			}
		}

		public void Add(BodyPartCollection collection)
		{
			// Reads through the other collection's indexer and appends its items in their order.
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a body part into the collection.
		/// </summary>
		/// <param name="index">Body part index where insert a body part.</param> 
		/// <param name="bodyPart">A body part to insert.</param> 
		public void Insert(int index, BodyPart bodyPart)
		{
			list.Insert(index, bodyPart);
		}

		/// <summary>
		/// Removes a body part from the collection.
		/// </summary>
		/// <param name="bodyPart">Body part to remove from the collection.</param> 
		public void Remove(BodyPart bodyPart)
		{
			// Removes only the first item equal to bodyPart; if none matches, the collection is
			// left unchanged.
			list.Remove(bodyPart);
		}

		/// <summary>
		/// Removes a body part from the collection at the specified index.
		/// </summary>
		/// <param name="index">Body part index to remove from the collection.</param> 
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		public void RemoveRange(int index, int count)
		{
			// Removes count items starting at index and shifts later items down; throws if the
			// range runs past Count.
			list.RemoveRange(index, count);
		}

		public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Determines whether a body part is in the collection.
		/// </summary>
		/// <param name="bodyPart">Body part to locate in the collection.</param> 
		public bool Contains(BodyPart bodyPart)
		{
			return list.Contains(bodyPart);
		}

		/// <summary>
		/// Returns the index of body part in the collection.
		/// </summary>
		/// <param name="bodyPart">Body part whose index will be returned.</param> 
		public int IndexOf(BodyPart bodyPart)
		{
			return list.IndexOf(bodyPart);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of items in the collection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

		public void CopyTo(BodyPart[] array, int index)
		{
			// Delegates to the Array overload; the target must have room from index onward for all
			// Count items.
			CopyTo((Array)array, index);
		}

		/// <summary>
		/// Copies the items of type BodyPart in the collection in array.
		/// </summary>
		public BodyPart[] ToArray()
		{
			// Builds a new array whose element type is BodyPart so the cast succeeds; items keep
			// their list order.
			return (BodyPart[])list.ToArray(Type.GetType("Independentsoft.Email.Mime.BodyPart"));
		}

		/// <summary>
		/// Returns the fully qualified type name of this instance.
		/// </summary>
		public override string ToString()
		{
			return "Independentsoft.Email.Mime.BodyPartCollection";
		}

		/// <summary>
		/// Returns or sets the element at the specified index..
		/// </summary>
		/// <param name="index">Index of the item to return or set.</param> 
		public BodyPart this[int index]
		{
			get { return (BodyPart)list[index]; }
			set { list[index] = value; }
		}

		/// <summary>
		/// Gets the number of BodyPart objects actually contained in the collection.
		/// </summary>
		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>
		/// Gets or sets the total number of elements the collection can hold without resizing.
		/// </summary>
		public int Capacity
		{
			get { return list.Capacity; } 
			// Setting a value below Count throws; a larger value only reserves room.
			set { list.Capacity = value; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized 
		{ 
			// Reports no built-in synchronization; callers that share the collection across
			// threads must lock on SyncRoot.
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot 
		{ 
			// The collection itself serves as the lock object.
			get { return this; }
		}
	}
}
