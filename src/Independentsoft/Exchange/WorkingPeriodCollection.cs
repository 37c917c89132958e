using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a strongly typed collection of WorkingPeriod objects.
	/// </summary>
	public class WorkingPeriodCollection : ICollection
	{
		/// <summary>
		/// The list is untyped, so the typed members below cast on read and any object stored
		/// through ICollection.CopyTo paths is not checked.
		/// </summary>
		private ArrayList list = new ArrayList();
		
		/// <summary>
		/// Initializes a new instance of the WorkingPeriodCollection class.
		/// </summary>
		public WorkingPeriodCollection()
		{
		}


        /// <summary>
        /// Gets the WorkingPeriod at a specified index.
        /// </summary>
        public WorkingPeriod this[int index]
        {
            get
            {
                // The cast throws InvalidCastException if a non-WorkingPeriod object ever reaches
                // the list.
                return (WorkingPeriod)list[index];
            }
            set
            {
                list[index] = value;
            }
        }  
		
		/// <summary>
		/// Returns the number of elements in the WorkingPeriodCollection.
		/// </summary>
		public int Count
        {
            get
            {
                return list.Count; 
            }
        }
		
		/// <summary>
		/// Gets or sets the number of elements that the WorkingPeriodCollection can contain.
		/// </summary>
		public int Capacity
        {
            get
            {
                return list.Capacity;
            }
            set
            {
                // Setting Capacity below Count throws ArgumentOutOfRangeException from ArrayList.
                list.Capacity = value;
            }
        }

		/// <summary>
		/// Copies the collection to an one dimensional Array with an specific index.
		/// </summary>
		/// <param name="array">An one dimensional Array that represents the destination of the elements copied from the WorkingPeriodCollection.</param>
		/// <param name="index">An index in the WorkingPeriodCollection at which copying begins.</param>
		public void CopyTo(System.Array array, int index)
        {
            // The destination array must have room from index onward, or ArrayList throws.
            list.CopyTo(array, index);
        }
		
		/// <summary>
		/// Copies the collection to an one dimensional Array with an specific index.
		/// </summary>
		/// <param name="array">An one dimensional Array that represents the destination of the elements copied from the WorkingPeriodCollection.</param>
		/// <param name="index">An index in the WorkingPeriodCollection at which copying begins.</param>
		public void CopyTo(WorkingPeriod[] array,int index)
        {
            ((ICollection)this).CopyTo((System.Array)array,index);
        }
       
		/// <summary>
		/// Returns the index of the WorkingPeriod object. 
		/// </summary>
		/// <param name="period">The WorkingPeriod object.</param> 
		/// <returns>The index of the WorkingPeriod object.</returns>
		public int IndexOf(WorkingPeriod period)
        {
            // Returns -1 when the period is absent; matching uses Equals, which is reference
            // equality unless WorkingPeriod overrides it.
            return list.IndexOf(period);
        }		

		/// <summary>
		/// Adds an WorkingPeriod object in the WorkingPeriodCollection.
		/// </summary>
		/// <param name="period">The WorkingPeriod object.</param> 
		/// <returns>The index of the new WorkingPeriod item.</returns>
		public int Add(WorkingPeriod period)
        {
            // Nulls and duplicates are accepted; the returned value is the new element's index.
            return list.Add(period);
        }

		/// <summary>
		/// Adds a range of WorkingPeriod to the WorkingPeriodCollection.
		/// </summary>
		/// <param name="period">The WorkingPeriod array with the elements to add to the WorkingPeriodCollection.</param>
		public void Add(WorkingPeriod[] period)
        {
            // A null array throws NullReferenceException; elements added before a failure stay
            // added.
            for (int i = 0; i < period.Length; i++)
            {
                list.Add(period[i]);
            }
        }
		
		/// <summary>
		/// Adds a range of WorkingPeriod to the WorkingPeriodCollection.
		/// </summary>
		/// <param name="collection">The WorkingPeriodCollection with the elements to add to the WorkingPeriodCollection.</param>
		public void Add(WorkingPeriodCollection collection)
        {
            // Count is read once, so adding a collection to itself ends.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

		/// <summary>
		/// Inserts an WorkingPeriod into the WorkingPeriodCollection at the specified index.
		/// </summary>
		/// <param name="index">An 0-based index at which the WorkingPeriod should be inserted.</param>
		/// <param name="period">The WorkingPeriod object.</param> 
		public void Insert(int index, WorkingPeriod period)
        {
            list.Insert(index, period);
        }

		/// <summary>
		/// Removes the first occurrence of a specified WorkingPeriod from the WorkingPeriodCollection.
		/// </summary>
		/// <param name="period">The WorkingPeriod object.</param> 
		public void Remove(WorkingPeriod period)
        {
            // Removes only the first match and does nothing when the period is absent.
            list.Remove(period);
        }

		/// <summary>
		/// Removes the WorkingPeriod at the specified index.
		/// </summary>
		/// <param name="index">The index of the WorkingPeriod to remove.</param>
		public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

		/// <summary>
		/// Removes a range of elements from the WorkingPeriodCollection.
		/// </summary>
		/// <param name="index">A 0-based WorkingPeriod that specifies the starting index at which the range of elements will be removed.</param>
		/// <param name="count">The number of elements to remove.</param>
		public void RemoveRange(int index, int count)
        {
            // Throws when index and count do not describe a range inside the list.
            list.RemoveRange(index, count);
        }
        		
		/// <summary>
		/// Removes all elements from the WorkingPeriodCollection.
		/// </summary>
		public void Clear()
        {
            list.Clear();
        }

		/// <summary>
		/// Returns true if the WorkingPeriodCollection contains the specific WorkingPeriod.
		/// </summary>
		/// <param name="period">The WorkingPeriod object.</param> 
		/// <returns>True if the WorkingPeriodCollection contains the specific WorkingPeriod; otherwise, false.</returns>
		public bool Contains(WorkingPeriod period)
		{
            return list.Contains(period);
        }
       
		/// <summary>
		/// Returns an enumerator that you can use to iterate through a collection.
		/// </summary>
		/// <returns>An IEnumerator that you can use to iterate through a collection.</returns>
		public IEnumerator GetEnumerator()
        {
            // The enumerator fails if the collection changes during enumeration.
            return list.GetEnumerator();
        }

		/// <summary>
		/// Sets the capacity to the actual number of elements in the WorkingPeriodCollection.
		/// </summary>
		public void TrimToSize()
        {
            list.TrimToSize();
        }
		
		/// <summary>
		/// Converts the WorkingPeriodCollection to a one-dimensional Array.
		/// </summary>
		/// <returns>The one-dimensional Array that this method creates.</returns>
		public WorkingPeriod[] ToArray()
		{
			// The type is looked up by name in the calling assembly; if the lookup returns null,
			// ToArray throws.
			System.Type type=System.Type.GetType("Independentsoft.Exchange.WorkingPeriod");
            return (WorkingPeriod[])list.ToArray(type);
		}

		/// <summary>
		/// Gets a value indicating whether access to the WorkingPeriodCollection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized
        {
            get
            {
                // No locking is done here; callers who share the collection must lock on SyncRoot
                // themselves.
                return false; 
            }
        }

		/// <summary>
		/// Gets an object that can be used to synchronize access to the WorkingPeriodCollection.
		/// </summary>
		public object SyncRoot
        {
            get
            {
                return this; 
            }
        }

		/// <summary>
		/// Returns a String that represents the current WorkingPeriodCollection.
		/// </summary>
		/// <returns>A String that represents the current WorkingPeriodCollection.</returns>
		public override string ToString()
        {
            return "Independentsoft.Exchange.WorkingPeriodCollection";
        }
	}
}
