/*
 * Lists the property paths that apply to journal items: every path from ItemPropertyPath plus ten
 * journal fields. The first five are custom properties in a property set named by a GUID string,
 * and the last five belong to the standard Common set. A static constructor builds the shared list
 * once, and AllPropertyPaths hands out a fresh copy on each read.
 */
using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public class JournalPropertyPath : ItemPropertyPath
	{		
		/// <summary>
		/// Journal.ToCreateXml uses these same static objects as keys when it writes the journal
		/// fields.
		/// </summary>
		public static readonly CustomPropertyId StartTime = new CustomPropertyId(34566, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.SystemTime);
		public static readonly CustomPropertyId EndTime = new CustomPropertyId(34568, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.SystemTime);
		public static readonly CustomPropertyId Type = new CustomPropertyId(34560, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.String);
		public static readonly CustomPropertyId TypeDescription = new CustomPropertyId(34578, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.String);
		public static readonly CustomPropertyId Duration = new CustomPropertyId(34567, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.Integer);

		public static readonly PropertyId Companies = new PropertyId(34105, StandardPropertySet.Common, MapiPropertyType.StringArray);
		public static readonly PropertyId Contacts = new PropertyId(34106, StandardPropertySet.Common, MapiPropertyType.StringArray);
		public static readonly PropertyId IsPrivate = new PropertyId(34054, StandardPropertySet.Common, MapiPropertyType.Boolean);
		public static readonly PropertyId CommonStartTime = new PropertyId(34070, StandardPropertySet.Common, MapiPropertyType.SystemTime);
		public static readonly PropertyId CommonEndTime = new PropertyId(34071, StandardPropertySet.Common, MapiPropertyType.SystemTime);
		
		private static IList<PropertyPath> propertyPathsList;
		
		/// <summary>
		/// Static field initializers run before this body, so the ten identifiers already exist
		/// when they are added. The base item paths come first, followed by the journal ones in
		/// declaration order.
		/// </summary>
		static JournalPropertyPath()
		{
			propertyPathsList = new List<PropertyPath>();

			for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
			{
				propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
			}

			propertyPathsList.Add(StartTime);
			propertyPathsList.Add(EndTime);
			propertyPathsList.Add(Type);
			propertyPathsList.Add(TypeDescription);
			propertyPathsList.Add(Duration);
			propertyPathsList.Add(Companies);
			propertyPathsList.Add(Contacts);
			propertyPathsList.Add(IsPrivate);
			propertyPathsList.Add(CommonStartTime);
			propertyPathsList.Add(CommonEndTime);
		}

		internal JournalPropertyPath():base()
		{
		}

		public static IList<PropertyPath> AllPropertyPaths
		{
			get
			{
				// Each read builds a new list, so callers can add or remove entries without
				// touching the shared list. The PropertyPath objects inside are still shared.
				IList<PropertyPath> returnList = new List<PropertyPath>();

				for (int i = 0; i < propertyPathsList.Count; i++)
				{
					returnList.Add(propertyPathsList[i]);
				}

				return returnList;
			}
		}
	}
}
