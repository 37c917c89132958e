using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Encapsulates the collection of <see cref="Appointment"/> objects.
    /// </summary>
    public class AppointmentCollection : ICollection
    {
        /// <summary>
        /// The list is untyped, so Add and the setter are the only places that restrict what goes
        /// in; anything stored through them is an Appointment or null.
        /// </summary>
        ArrayList list = new ArrayList();

        /// <summary>
        /// Adds a <see cref="Appointment"/> object to the end of the AppointmentCollection.
        /// </summary>
        /// <param name="appointment"><see cref="Appointment"/> object to add to the end of the AppointmentCollection.</param>
        /// <returns>The AppointmentCollection index at which the <see cref="Appointment"/> has been added.</returns>
        public int Add(Appointment appointment)
        {
            // The returned index equals Count before the call, since ArrayList.Add appends at the
            // end.
            return list.Add(appointment);
        }

        /// <summary>
        /// Adds an array of <see cref="Appointment"/> objects to the end of the AppointmentCollection.
        /// </summary>
        /// <param name="appointment">Array of <see cref="Appointment"/> objects to add to the end of the AppointmentCollection.</param>
        public void Add(Appointment[] appointment)
        {
            // A null array throws NullReferenceException here; items added before a failure are
            // not rolled back.
            for (int i = 0; i < appointment.Length; i++)
            {
                list.Add(appointment[i]);
            }
        }

        /// <summary>
        /// Adds a <see cref="AppointmentCollection"/> object to the end of the AppointmentCollection.
        /// </summary>
        /// <param name="collection"><see cref="AppointmentCollection"/> object to add to the end of the AppointmentCollection.</param>
        public void Add(AppointmentCollection collection)
        {
            // Count is read once before the loop, so passing this same collection appends each
            // of its existing items once.
            int count = collection.Count;
            for (int i = 0; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

        /// <summary>
        /// Inserts a <see cref="Appointment"/> object into specified index of the AppointmentCollection.
        /// </summary>
        /// <param name="index">The index where the <see cref="Appointment"/> object should be inserted.</param>
        /// <param name="appointment"><see cref="Appointment"/> object to insert into <see cref="Appointment"/> of the AppointmentCollection.</param>
        public void Insert(int index, Appointment appointment)
        {
            // Index may equal Count, which appends; anything outside 0..Count throws
            // ArgumentOutOfRangeException.
            list.Insert(index, appointment);
        }

        /// <summary>
        /// Removes the <see cref="Appointment"/> object from the AppointmentCollection.
        /// </summary>
        /// <param name="appointment"><see cref="Appointment"/> object to remove from the AppointmentCollection.</param>
        public void Remove(Appointment appointment)
        {
            // Only the first match, found by Equals, is removed; a missing item is ignored without
            // error.
            list.Remove(appointment);
        }

        /// <summary>
        /// Removes the <see cref="Appointment"/> object at the specified index of the AppointmentCollection.
        /// </summary>
        /// <param name="index">Index of the <see cref="Appointment"/> object to remove.</param>
        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Removes a range of <see cref="Appointment"/> objects from the AppointmentCollection.
        /// </summary>
        /// <param name="index">Item index where removal starts.</param>
        /// <param name="count">Number of <see cref="Appointment"/> objects to remove.</param>
        public void RemoveRange(int index, int count)
        {
            // Throws if index or count is negative or if index plus count exceeds Count.
            list.RemoveRange(index, count);
        }

        /// <summary>
        /// Clears the AppointmentCollection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Determines whether an <see cref="Appointment"/> object is in the AppointmentCollection.
        /// </summary>
        /// <param name="appointment"><see cref="Appointment"/> object to locate in the AppointmentCollection. The value can be null.</param>
        /// <returns>true if <see cref="Appointment"/> is found in the AppointmentCollection; otherwise, false.</returns>
        public bool Contains(Appointment appointment)
        {
            // Uses Equals, so an Appointment overriding it matches by value rather than by
            // reference.
            return list.Contains(appointment);
        }

        /// <summary>
        /// Returns specified <see cref="Appointment"/> object index.
        /// </summary>
        /// <param name="appointment"><see cref="Appointment"/> object to locate in the AppointmentCollection.</param>
        /// <returns></returns>
        public int IndexOf(Appointment appointment)
        {
            // Returns -1 when the item is not present.
            return list.IndexOf(appointment);
        }

        /// <summary>
        /// Returns an enumerator that can iterate through a AppointmentCollection.
        /// </summary>
        /// <returns><see cref="IEnumerator"/> for the entire AppointmentCollection.</returns>
        public IEnumerator GetEnumerator()
        {
            // The enumerator throws if the collection is changed during enumeration.
            return this.list.GetEnumerator();
        }

        /// <summary>
        /// Trims the AppointmentCollection to its actual size.
        /// </summary>
        public void TrimToSize()
        {
            this.list.TrimToSize();
        }

        /// <summary>
        /// Gets/sets <see cref="Appointment"/> object at the specified index of the AppointmentCollection.
        /// </summary>
        public Appointment this[int index]
        {
            get
            {
                // The cast cannot fail for items stored through this class, because Add, Insert
                // and the setter take only Appointment; a null item returns null.
                return (Appointment)this.list[index];
            }

            set
            {
                this.list[index] = value;
            }
        }

        /// <summary>
        /// Gets the number of elements actually contained in the AppointmentCollection.
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Gets or sets the number of elements that the AppointmentCollection can contain.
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
                list.Capacity = value;
            }
        }
        /// <summary>
        /// Copies the entire AppointmentCollection to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from AppointmentCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Array array, int index)
        {
            this.list.CopyTo(array, index);
        }
        /// <summary>
        /// Copies the entire AppointmentCollection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from AppointmentCollection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(Appointment[] array, int index)
        {
            // The cast lets an array of a derived or unrelated element type fail in
            // ArrayList.CopyTo rather than at compile time.
            CopyTo((Array)array, index);
        }

        /// <summary>
        /// Copies the entire AppointmentCollection to a one-dimensional Array.
        /// </summary>
        /// <returns>An Array containing copies of the <see cref="Appointment"/> objects in the AppointmentCollection.</returns>
        public Appointment[] ToArray()
        {
            // Type.GetType with a name that carries no assembly looks only in the calling assembly
            // and mscorlib, so this works only while Appointment lives in this assembly; if the
            // lookup returns null, ToArray throws.
            return (Appointment[])this.list.ToArray(Type.GetType("Independentsoft.Exchange.Appointment"));
        }

        /// <summary>
        /// Gets whether the access to interfaces is synchronized (thread safe).
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                // No locking is done; callers sharing an instance across threads must lock on
                // SyncRoot themselves.
                return false;
            }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the interface.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns the name of the collection type.
        /// </summary>
        /// <returns>The name of the collection type.</returns>
        public override string ToString()
        {
            // Returns a fixed type name and no item data.
            return "Independentsoft.Exchange.AppointmentCollection";
        }
    }
}
