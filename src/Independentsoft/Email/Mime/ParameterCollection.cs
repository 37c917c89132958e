using System;
using System.Collections;

namespace Independentsoft.Email.Mime
{
	/// <summary>
    /// Holds a collecion of parameters.
	/// </summary>
	public class ParameterCollection : ICollection
	{		
		/// <summary>
		/// Backing store is untyped, so elements are cast to Parameter on every read; null entries
		/// are accepted, and the name lookups below skip them.
		/// </summary>
		private ArrayList list = new ArrayList();

		/// <summary>
		/// Constructs an instance of ParameterCollection
		/// </summary>
		public ParameterCollection()
		{

		}

		/// <summary>
		/// Adds a parameter to the collection
		/// </summary>
		/// <param name="parameter">The parameter object that should be added to the collection</param>
		public int Add(Parameter parameter)
		{
			// Returns the index at which the parameter was stored, which is the Count before the
			// call.
			return list.Add(parameter);
		}

		/// <summary>
		/// Adds an array of parameters to the collection
		/// </summary>
		/// <param name="parameter">The parameter array that should be added to the collection</param>
		public void Add(Parameter[] parameter)
		{
			// A null array throws when its Length is read; null elements inside it are added as
			// they are.
			for (int i = 0; i < parameter.Length; i++)
			{				
				list.Add(parameter[i]);
			}
		}
	
		/// <summary>
		/// Adds a parameter collection to the current collection
		/// </summary>
		/// <param name="collection">The parameter collection that should be added to the current collection</param>
		public void Add(ParameterCollection collection)
		{
			// Reads through the other collection's indexer, so it copies references, not the
			// parameters themselves; the same objects end up shared by both collections.
			for (int i = 0, count = collection.Count; i < count; i++)
			{				
				list.Add(collection[i]);
			}
		}

		/// <summary>
		/// Inserts a parameter to the collection
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="parameter">The parameter object that should be inserted to the collection</param>
		public void Insert(int index, Parameter parameter)
		{
			list.Insert(index, parameter);
		}

		/// <summary>
		/// Removes a parameter from the collection
		/// </summary>
        /// <param name="parameter">The parameter object that should be removed from the collection</param>
		public void Remove(Parameter parameter)
		{
			list.Remove(parameter);
		}
		
		/// <summary>
		/// Removes a parameter from the collection
		/// </summary>
		/// <param name="name">The name of parameter that should be removed from the collection</param>
		public void Remove(string name)
		{
			// A null name removes nothing and raises no error.
			if (name != null)
			{				
				// Walks from the end so RemoveAt does not shift elements that are still to be
				// visited; every parameter with a matching name is removed, not only the first.
				for (int i = list.Count - 1; i >= 0; i--)
				{
                    Parameter parameterItem = (Parameter)list[i];

					if (parameterItem != null)
					{
						// Names are compared after ToLower, so "Charset" and "CHARSET" match.
						// ToLower uses the current culture, so the result can depend on the
						// thread's culture settings.
						if ((parameterItem.Name != null) && parameterItem.Name.ToLower() == name.ToLower())
						{
							list.RemoveAt(i);
						}
					}
				}
			}        
		}

		/// <summary>
		/// Removes a parameter at the specified index from this collection. 
		/// </summary>
		/// <param name="index">The zero-based index of the parameter to remove.</param>
		public void RemoveAt(int index)
		{
			// Indexes follow ArrayList rules: outside 0..Count-1 an ArgumentOutOfRangeException is
			// thrown.
			list.RemoveAt(index);
		}	

		/// <summary>
		/// Removes a range of parameters from the collection
		/// </summary>
		/// <param name="index">The zero-based index at which parameters should be removed</param>
		/// <param name="count">The number of parameters to remove</param>
		public void RemoveRange(int index, int count)
		{
			list.RemoveRange(index, count);
		}

		/// <summary>
		/// Removes all parameters from the collection
		/// </summary>
		public void Clear()
		{
			list.Clear();
		}
	
		/// <summary>
		/// Indicates whether a parameter is in the collection.
		/// </summary>
        /// <param name="parameter">The parameter object that should be checked</param>
		/// <returns>true if the parameter is found in the collection; otherwise, false.</returns>
		public bool Contains(Parameter parameter)
		{
			return list.Contains(parameter);
		}

		/// <summary>
		/// Returns the zero-based index of a parameter in the collection.
		/// </summary>
		/// <param name="parameter">The parameter value that should be located</param>
		/// <returns>The zero-based index of the parameter if found in the collection; otherwise, -1.</returns>
		public int IndexOf(Parameter parameter)
		{
			return list.IndexOf(parameter);
		}


		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>An IEnumerator for the entire collection.</returns>
		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Sets the capacity to the actual number of elements in the collection.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}
	
		/// <summary>
		/// Copies the collection or a portion of it to a one-dimensional array.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the elements copied from the collection. The array must use zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			list.CopyTo(array, index);
		}

        /// <summary>
        /// Copies the collection or a portion of it to a one-dimensional array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from the collection. The array must use zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(Parameter[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		/// <summary>
		/// Copies the collection to new array.
		/// </summary>
        public Parameter[] ToArray()
		{
            // The element type is looked up by name in the calling assembly, so that the result is
            // a typed Parameter array rather than an object array.
            return (Parameter[])list.ToArray(Type.GetType("Independentsoft.Email.Mime.Parameter"));
		}

		/// <summary>
		/// Converts the value of this instance to its equivalent string representation.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString() 
		{
			return "Independentsoft.Email.Mime.ParameterCollection";
		}

		/// <summary>
		/// Gets or sets the parameter object at specified index.
		/// </summary>
		public Parameter this[int index] 
		{
			get
			{
                return (Parameter)list[index]; 
			}
			set
			{
				list[index]=value;
			}
		}

        /// <summary>
        /// Gets or sets the parameter object with specified name.
        /// </summary>
		public Parameter this[string name]
		{
			get
			{
				if(name != null)
				{					
					// Returns the first match in list order, so when names repeat, the earlier
					// parameter hides the later ones.
					for (int i = 0; i < list.Count; i++)
					{
					    Parameter parameterItem = (Parameter)list[i];

						if (parameterItem != null)
						{
							if ((parameterItem.Name != null) && parameterItem.Name.ToLower() == name.ToLower())
							{
								return parameterItem;
							}
						}
					}
				}
				
				// Null is returned both for a null name and for a name that is absent, so callers
				// cannot tell the two apart.
				return null;
			}
		}
		

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		/// <returns>The number of elements contained in the collection.</returns>
		public int Count  
		{ 
			get 
			{ 
				return list.Count; 
			}
		}
    
		/// <summary>
		/// Gets or sets the number of elements that the collection can contain.
		/// </summary>
		public int Capacity  
		{ 
			get 
			{ 
				return list.Capacity; 
			}
			set
			{
				// Setting a value below Count throws ArgumentOutOfRangeException.
				list.Capacity=value;
			}
		}
	
		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized (thread-safe).
		/// </summary>
		public bool IsSynchronized  
		{ 
			get 
			{ 			
				return false; 
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public object SyncRoot  
		{ 
			get 
			{ 
				// The collection itself serves as the lock object, so code that locks on it shares
				// that lock with any other code that does the same.
				return this; 
			}
		}
	}
}
