/*
 * Lists the property paths that apply to sticky notes, including the note geometry and color
 * properties in the note property set, the contacts string array, and the icon color held in
 * PR_ACTION. The static constructor copies every item path and then adds the note ones.
 * AllPropertyPaths gives out a fresh copy of that list on each call.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a Note custom property path.
	/// </summary>
    public class NotePropertyPath : ItemPropertyPath
    {
    	/// <summary>
    	/// Width, Height, Left, Top and Color share one property set GUID and differ only by their
    	/// numeric ids. Note.ToCreateXml writes each of them as an integer.
    	/// </summary>
    	public static readonly CustomPropertyId Width = new CustomPropertyId(0x8B02, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
    	public static readonly CustomPropertyId Height = new CustomPropertyId(0x8B03, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
    	public static readonly CustomPropertyId Left = new CustomPropertyId(0x8B04, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
    	public static readonly CustomPropertyId Top = new CustomPropertyId(0x8B05, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
    	public static readonly CustomPropertyId Color = new CustomPropertyId(0x8B00, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
        public static readonly PropertyId Contacts = new PropertyId((int)0x853A, StandardPropertySet.Common, MapiPropertyType.StringArray);
        /// <summary>
        /// Points to the same tag that Note.ToCreateXml uses for the icon color, so reading and
        /// writing refer to one property.
        /// </summary>
        public static readonly PropertyTag IconColor = MapiPropertyTag.PR_ACTION;

    	private static IList<PropertyPath> propertyPathsList;

		/// <summary>
		/// C# runs the static field initializers above before this body, so Width through IconColor
		/// are already set when they are added. The item paths come first and the seven note paths
		/// follow.
		/// </summary>
		static NotePropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();
           
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            propertyPathsList.Add(NotePropertyPath.Width);                             
            propertyPathsList.Add(NotePropertyPath.Height);                          
            propertyPathsList.Add(NotePropertyPath.Left);                            
            propertyPathsList.Add(NotePropertyPath.Top);                           
            propertyPathsList.Add(NotePropertyPath.Color);                          
            propertyPathsList.Add(NotePropertyPath.Contacts);                    
            propertyPathsList.Add(NotePropertyPath.IconColor);
        }

		/// <summary>
		/// Internal, so code outside this library cannot create instances. Only the static members
		/// are meant for use.
		/// </summary>
		internal NotePropertyPath()
		{
		}
		
  		/// <summary>
        /// All note property paths
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            get 
            {
                // Builds a new list on each call, so a caller who changes the result cannot change
                // the shared list or what later callers receive.
                IList<PropertyPath> tempList = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    tempList.Add(propertyPathsList[i]);
                }

                return tempList; 
            }
        }
    }
}
