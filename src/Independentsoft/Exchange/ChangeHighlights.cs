/*
 * Records which parts of one occurrence of a recurring meeting differ from the series: the
 * location, the start time and the end time, each with a changed flag and a value. The reader
 * constructor walks the child elements of a ChangeHighlights element in the types namespace and
 * stores each one it recognises. It stops only when it reaches that element's end tag, or when the
 * element itself is empty. After that, the object is a plain holder whose properties read and
 * write the fields directly.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// NOT SUPPORTED.
    /// ONLY FOR COMPATIBILITY.
    /// </summary>
    public class ChangeHighlights
    {
        /// <summary>
        /// The three flags default to false and the two times to default(DateTime), and each keeps
        /// that value when its element is absent.
        /// </summary>
        private bool hasLocationChanged;
        private string location;
        private bool hasStartTimeChanged;
        private DateTime startTime;
        private bool hasEndTimeChanged;
        private DateTime endTime;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChangeHighlights()
        {
                       
        }

        /// <summary>
        /// The reader must be positioned on or inside a ChangeHighlights element whose end tag
        /// follows, because that end tag is the loop's only exit.
        /// </summary>
        internal ChangeHighlights(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {                   
            // Children are matched by name, not by position, so they may arrive in any order. A
            // repeated element overwrites the earlier value.
            while (true)
            { 
                if (reader.IsStartElement() && reader.LocalName == "HasLocationChanged" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text. Boolean.Parse accepts true or false
                    // in any case, but it throws FormatException on 1. For example, a flag written
                    // as 1 makes the constructor throw rather than read true.
                    string hasLocationChangedString = reader.ReadString();
                    if (hasLocationChangedString != null && hasLocationChangedString.Length > 0)
                    {
                        hasLocationChanged = Boolean.Parse(hasLocationChangedString);
                    }                  
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // An empty Location element yields an empty string rather than null, so the
                    // field can be non-null with no text.
                    location =  reader.ReadString();                                                                              
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasStartTimeChanged" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasStartTimeChangedString = reader.ReadString();
                    if (hasStartTimeChangedString != null && hasStartTimeChangedString.Length > 0)
                    {
                        hasStartTimeChanged = Boolean.Parse(hasStartTimeChangedString);
                    }                  
                }
                else if (reader.IsStartElement() && reader.LocalName == "Start" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string startTimeString = reader.ReadString();
                    if (startTimeString != null && startTimeString.Length > 0)
                    {
                        // Empty or missing time text leaves the field at default(DateTime), and
                        // Util.ParseDateTime handles any non-empty value.
                        startTime = Util.ParseDateTime(startTimeString);
                    }                                                              
                }
                else if (reader.IsStartElement() && reader.LocalName == "HasEndTimeChanged" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string hasEndTimeChangedString = reader.ReadString();
                    if (hasEndTimeChangedString != null && hasEndTimeChangedString.Length > 0)
                    {
                        hasEndTimeChanged = Boolean.Parse(hasEndTimeChangedString);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "End" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string endTimeString = reader.ReadString();
                    if (endTimeString != null && endTimeString.Length > 0)
                    {
                        endTime = Util.ParseDateTime(endTimeString);
                    }                  
                }

                // The exit test runs after each node has been handled. A self-closing
                // ChangeHighlights therefore ends the loop on the first pass with every field at
                // its default, and a normal element ends it on its closing tag.
                if (reader.LocalName == "ChangeHighlights" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                else
                {
                    // Advances one node at a time, so elements that are not recognised, and their
                    // contents, are stepped over and ignored.
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the location of an update occurrence of a recurring meeting has been set to some value other than the location of the master meeting. To reset the location of an update occurrence back to the location of the master meeting, set this property to false.
        /// </summary>
        public bool HasLocationChanged
        {
            get { return hasLocationChanged; }
            set { hasLocationChanged = value; }
        }

        /// <summary>
        /// Gets or sets a string that indicates where the recurring meeting is taking place. 
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Gets or sets whether the start time of an update occurrence of a recurring meeting has been set to some value other than the start time of the master meeting. To reset the start time of an update occurrence back to the start time of the master meeting, set this property to false.
        /// </summary>
        public bool HasStartTimeChanged
        {
            get { return hasStartTimeChanged; }
            set { hasStartTimeChanged = value; }
        }

        /// <summary>
        /// Gets or sets the start time of the update occurrence. 
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// Gets or sets whether the end time of an update occurrence of a recurring meeting has been set to some value other than the end time of the master meeting. To reset the end time of an update occurrence back to the end time of the master meeting, set this property to false.
        /// </summary>
        public bool HasEndTimeChanged
        {
            get { return hasEndTimeChanged; }
            set { hasEndTimeChanged = value; }
        }

        /// <summary>
        /// Gets or sets the end time of the update occurrence.
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }
    }
}
