/*
 * A list of Note objects, with typed methods that cast to and from an inner ArrayList. Every
 * operation hands straight off to that list, so its exceptions for bad indexes or a null argument
 * reach the caller unchanged.
 */
using System;
using System.Collections;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a strong-typed collection of Note objects.
	/// </summary>
	public class NoteCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public NoteCollection()
		{

		}

		/// <summary>
		/// Returns the index at which the note was added, as ArrayList.Add does. A null note is
		/// accepted.
		/// </summary>
		public int Add(Note note)
		{
			return list.Add(note);
		}

		public void Add(Note[] note)
		{
			for (int i = 0; i < note.Length; i++)
			{
				list.Add(note[i]);
			}
		}

		public void Add(NoteCollection collection)
		{
			// The count is read once before the loop, so adding a collection to itself copies its
			// entries a single time instead of looping forever.
			for (int i = 0, count = collection.Count; i < count; i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, Note note)
		{
			list.Insert(index,note);
		}

		public void Remove(Note note)
		{
			list.Remove(note);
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

		public bool Contains(Note note)
		{
			return list.Contains(note);
		}

		public int IndexOf(Note note)
		{
			return list.IndexOf(note);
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
            list.CopyTo(array, index);
        }

        public void CopyTo(Note[] array, int index)
        {
            this.CopyTo((Array)array, index);
        }

		public Note[] ToArray()
		{
       		// Finds the Note type by its full name so that the result is a real Note[] and not an
       		// object[]. A list holding a non-Note would make this throw.
       		return (Note[])list.ToArray(System.Type.GetType("Independentsoft.Exchange.Note"));	
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.NoteCollection";
		}

        public Note this[int index]
        {
            get 
            {
                // The cast is what makes the indexer typed. The setter does no check, but values
                // can only come in as Note through the typed members.
                return (Note)list[index];                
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

        /// <summary>
        /// Always reports that the collection is not synchronized, and SyncRoot returns the
        /// collection itself, so callers who need thread safety must lock on it themselves.
        /// </summary>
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
                return this;
            }
        }
	}
}
