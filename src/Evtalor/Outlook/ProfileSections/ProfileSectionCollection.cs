/*
 * Keeps an account's profile sections in the order they were added, for counting and enumeration,
 * with adding allowed only from inside the assembly.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// The profile sections loaded for an account.
	/// </summary>
	public class ProfileSectionCollection : IEnumerable<ProfileSectionBase>
	{
		private readonly List<ProfileSectionBase> mSections = new List<ProfileSectionBase>();

		/// <summary>
		/// Null and repeated sections are stored as given, and each one counts toward Count.
		/// </summary>
		internal void Add(ProfileSectionBase section)
		{
			mSections.Add(section);
		}

		public int Count => mSections.Count;

		public IEnumerator<ProfileSectionBase> GetEnumerator() => mSections.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => mSections.GetEnumerator();
	}
}
