/*
 * Holds UserSetting objects in an ArrayList and adds a lookup by setting name on top of the usual
 * index-based list operations. Everything except the name indexer passes straight to ArrayList, so
 * its rules for indexes, capacity and exceptions apply.
 */
namespace Independentsoft.Exchange.Autodiscover
{
	using System;
	using System.Collections;

	public class UserSettingCollection : ICollection
	{
		private ArrayList list = new ArrayList();

		public UserSettingCollection()
		{
		}

		/// <summary>
		/// Returns the new item's index, equal to the Count before the call.
		/// </summary>
		public int Add(UserSetting setting)
		{
			return list.Add(setting);
		}

		public void Add(UserSetting[] setting)
		{
			for (int i= 0; i < setting.Length;i++ )
			{
				list.Add(setting[i]);
			}
		}

		/// <summary>
		/// Reads the source by index, up to the Count it had at the start.
		/// </summary>
		public void Add(UserSettingCollection collection)
		{
			for (int i= 0, count = collection.Count; i < count;i++)
			{
				list.Add(collection[i]);
			}
		}

		public void Insert(int index, UserSetting setting)
		{
			list.Insert(index, setting);
		}

		/// <summary>
		/// UserSetting does not override Equals, so Remove, Contains and IndexOf match by
		/// reference. Remove drops only the first match and ignores a missing item.
		/// </summary>
		public void Remove(UserSetting setting)
		{
			list.Remove(setting);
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

		public bool Contains(UserSetting setting)
		{
			return list.Contains(setting);
		}

		public int IndexOf(UserSetting setting)
		{
			return list.IndexOf(setting);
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

		public void CopyTo(UserSetting[] array, int index)
		{
			((ICollection)this).CopyTo(array, index);
		}

		public UserSetting[] ToArray()
		{
			// Type.GetType finds the type by its full name in this assembly, giving a
			// UserSetting[] rather than object[].
			return (UserSetting[])list.ToArray(Type.GetType("Independentsoft.Exchange.Autodiscover.UserSetting"));
		}

		public override string ToString()
		{
			return "Independentsoft.Exchange.Autodiscover.UserSettingCollection";
		}

		public UserSetting this[int index]
		{
			get
			{
				return (UserSetting)list[index];
			}
			
			set
			{
				list[index] = value;
			}
		}

		/// <summary>
		/// Turns the name into a string through EnumUtil.ParseUserSettingName, then returns the
		/// first setting whose Name equals it under ordinal, case-sensitive comparison. Returns
		/// null when none matches; with two settings of the same name, the earlier one wins.
		/// </summary>
		public UserSetting this[UserSettingName userSettingName]
		{
			get
			{
				string name = EnumUtil.ParseUserSettingName(userSettingName);

				for (int i = 0; i < list.Count; i++)
				{
					UserSetting setting = (UserSetting)this.list[i];

					if (setting.Name == name)
					{
						return setting;
					}
				}

				return null;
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

		/// <summary>
		/// Returns the collection itself as the lock object; nothing here locks, as IsSynchronized
		/// reports.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}
	}
}
