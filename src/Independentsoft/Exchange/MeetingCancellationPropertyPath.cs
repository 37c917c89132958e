using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// A set of properties that can represent a property.
	/// </summary>
	public class MeetingCancellationPropertyPath : MeetingMessagePropertyPath
	{
		/// <summary>
		/// Filled once by the static constructor and never changed afterwards, so every caller sees
		/// the same set.
		/// </summary>
		static IList<PropertyPath> propertyPathsList;

		static MeetingCancellationPropertyPath()
		{
            propertyPathsList = new List<PropertyPath>();

            // Copies the base class's meeting message paths; cancellations add none of their own.
            for (int i = 0; i < MeetingMessagePropertyPath.AllPropertyPaths.Count; i++)
            {
               propertyPathsList.Add(MeetingMessagePropertyPath.AllPropertyPaths[i]);
            }

        }

        internal MeetingCancellationPropertyPath()
		{
		}

		/// <summary>
		/// Gets a list of the all property paths.
		/// </summary>
		public static IList<PropertyPath> AllPropertyPaths
		{
			get
			{
				// Returns a new copy on each call, so callers can change the list without
				// affecting the shared set.
				IList<PropertyPath> list = new List<PropertyPath>();

				foreach(PropertyPath item in propertyPathsList)
				{
					list.Add(item);
				}

				return list;
			}
		}

    }
}
