/*
 * Wraps an ArrayList to hold ProtocolConnection objects, forwarding each list operation and
 * casting items back to ProtocolConnection when they are read. Items may repeat and may be null,
 * and nothing checks them.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange.Autodiscover
{
	public class ProtocolConnectionCollection : ICollection
	{
		private ArrayList	list = new ArrayList();

		/// <summary>
		/// Creates new collection of protocol connections
		/// </summary>
		public ProtocolConnectionCollection()
		{
		}

		/// <summary>
		/// The returned value is the new item's index.
		/// </summary>
		public int Add(ProtocolConnection connection)
		{
			return list.Add(connection);
		}

		/// <summary>
		/// A null array throws NullReferenceException when its Length is read.
		/// </summary>
		public void Add(ProtocolConnection[] connection)
		{
			for(int i=0;i<connection.Length;i++)
			{
				list.Add(connection[i]);
			}
		}

		public void Add(ProtocolConnectionCollection collection)
		{
			// Count is read once, so adding a collection to itself ends.
			for(int i=0,count=collection.Count;i<count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, ProtocolConnection connection)
		{
			// An index outside 0 to Count throws ArgumentOutOfRangeException; an index equal to
			// Count appends.
			list.Insert(index,connection);
		}

		public void Remove(ProtocolConnection connection)
		{
			list.Remove(connection);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}
        
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index,count);
		}

		public void Clear()
		{
			list.Clear();
		}
        
		public bool Contains(ProtocolConnection connection)
		{
			return list.Contains(connection);
		}

		public int IndexOf(ProtocolConnection connection)
		{
			return list.IndexOf(connection);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
        
		public void TrimToSize()
		{
			list.TrimToSize();
		}
        
		public void CopyTo(Array array, int index)
		{
			// The target array needs room from index onward and an element type that can hold
			// ProtocolConnection, or ArrayList.CopyTo throws.
			list.CopyTo(array, index);
		}
        
		public void CopyTo(ProtocolConnection[] array, int index)
		{
			CopyTo((Array)array, index);
		}
        
		public ProtocolConnection[] ToArray()   
		{
			// ToArray(Type) builds an array of exactly that element type, which is what makes the
			// cast valid. Type.GetType resolves the unqualified name only while the class keeps
			// this name in this assembly.
			return (ProtocolConnection[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.ProtocolConnection"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.ProtocolConnectionCollection";
		}

		public ProtocolConnection this[int index]
		{
			get
			{ 
				return (ProtocolConnection) list[index];
			}

			set
			{ 
				list[index] = value;
			}
		}

		public int Count
		{ 
			get
			{ 
				return list.Count;
			}
		}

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
			get
			{
				return false;
			}
		}
       
		public object SyncRoot
		{
			get
			{
				// Locking on the returned object locks the collection itself.
				return this;
			}   
		}
	}
}
