/*
 * Typed wrapper over an ArrayList for dictionary entries: each method forwards to the list and the
 * indexer casts back, so ArrayList rules hold. It accepts nulls and duplicates and throws
 * ArgumentOutOfRangeException for bad indexes. It implements ICollection without any locking.
 */
namespace Independentsoft.Exchange
{
	public class UserConfigurationDictionaryEntryCollection : System.Collections.ICollection
	{
		private System.Collections.ArrayList list = new System.Collections.ArrayList();
		
		public UserConfigurationDictionaryEntryCollection()
		{
			
		}

		/// <summary>
		/// Returns the index the item received, e.g. 0 for the first add.
		/// </summary>
		public int Add(UserConfigurationDictionaryEntry entry)
		{
			return list.Add(entry);
		}

		/// <summary>
		/// Appends items in array order; a null array throws when its Length is read.
		/// </summary>
		public void Add(UserConfigurationDictionaryEntry[] entry)
		{
			for (int i = 0; i < entry.Length; i++)
			{
				list.Add(entry[i]);
			}
		}

		public void Add(UserConfigurationDictionaryEntryCollection collection)
		{
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserConfigurationDictionaryEntry entry)
		{
			list.Insert(index, entry);
		}

		/// <summary>
		/// Removes only the first item equal by Equals and does nothing if none matches.
		/// </summary>
		public void Remove(UserConfigurationDictionaryEntry entry)
		{
			list.Remove(entry);
		}
        
		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		public void Clear()
		{
			list.Clear();
		}

		public bool Contains(UserConfigurationDictionaryEntry entry)
		{
			return list.Contains(entry);
		}

		public int IndexOf(UserConfigurationDictionaryEntry entry)
		{
			return list.IndexOf(entry);
		}

		/// <summary>
		/// Returns an untyped enumerator; changing the collection during enumeration makes it throw
		/// InvalidOperationException.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void TrimToSize()
		{
			list.TrimToSize();
		}									

		public void CopyTo(System.Array array, int index)
		{
			list.CopyTo(array, index);
		}

		public void CopyTo(UserConfigurationDictionaryEntry[] array, int index)
		{
			CopyTo((System.Array)array, index);
		}

		public UserConfigurationDictionaryEntry[] ToArray()
		{
			return (UserConfigurationDictionaryEntry[])list.ToArray(typeof(UserConfigurationDictionaryEntry));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.UserConfigurationDictionaryEntryCollection";
		}

		public UserConfigurationDictionaryEntry this[int index]  
		{
			get
			{
				return (UserConfigurationDictionaryEntry)list[index];
			}
			set
			{
				list[index] = value; 
			}
		}

		public int Count
		{
			get{ return list.Count;}
		}

		/// <summary>
		/// Setting a value below Count throws ArgumentOutOfRangeException.
		/// </summary>
		public int Capacity
		{
			get
			{
				return list.Capacity;
			}
			set
			{
				list.Capacity = value;
			}
		}

		public bool IsSynchronized
		{
			// Always false because no member takes a lock; callers sharing an instance across
			// threads must lock SyncRoot themselves.
			get{ return false;}
		}

		public object SyncRoot
		{
			get{ return this;}
		}
	}
}
