/*
 * Holds the details of one item that could not be indexed for search, read from a
 * NonIndexableItemDetail element. Parse fills the fields from child elements in the types
 * namespace, converting numeric, boolean, enum and date text as it goes, and stops at the
 * element's end tag or on an empty element. Every property is read-only, so an instance made with
 * the public constructor keeps its default values.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a NonIndexableItemDetail object.
	/// </summary>
    public class NonIndexableItemDetail
	{
		private ItemId itemId;
        /// <summary>
        /// Keeps its enum default when ErrorCode is missing or empty.
        /// </summary>
        private ItemIndexError errorCode;
        private string errorDescription;
        /// <summary>
        /// Stays false when the element is missing or empty.
        /// </summary>
        private bool isPartiallyIndexed;
        private bool isPermanentFailure;
        private string sortValue;
        /// <summary>
        /// Stays 0 when AttemptCount is missing or empty.
        /// </summary>
        private int attemptCount;
        /// <summary>
        /// Stays DateTime.MinValue when LastAttemptTime is missing or empty.
        /// </summary>
        private DateTime lastAttemptTime;
        private string additionalInfo;

		public NonIndexableItemDetail()
		{
		}

        internal NonIndexableItemDetail(XmlTextReader reader)
        {    
            Parse(reader);
        }

        /// <summary>
        /// The reader must be positioned at or inside the NonIndexableItemDetail element. Each
        /// child is handled once, and its text is consumed by ReadString before the loop advances.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
               if (reader.IsStartElement() && reader.LocalName == "ItemId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     itemId = new ItemId(reader,"ItemId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string errorCodeString = reader.ReadString();
                	
                	// Empty text is skipped rather than passed to EnumUtil.ParseItemIndexError, so
                	// errorCode keeps its default.
                	if (errorCodeString != null && errorCodeString.Length > 0)
                	{
                		errorCode = EnumUtil.ParseItemIndexError(errorCodeString);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "ErrorDescription" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     errorDescription = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsPartiallyIndexed" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string isPartiallyIndexedString = reader.ReadString();
                	
                	if (isPartiallyIndexedString != null && isPartiallyIndexedString.Length > 0)
                	{
                		// Boolean.Parse accepts only "true" or "false", in any letter case and
                		// with surrounding white space. Any other text, such as "1", throws a
                		// FormatException and aborts the whole parse.
                		isPartiallyIndexed = Boolean.Parse(isPartiallyIndexedString);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "IsPermanentFailure" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string isPermanentFailureString = reader.ReadString();
                	
                	if (isPermanentFailureString != null && isPermanentFailureString.Length > 0)
                	{
                		isPermanentFailure = Boolean.Parse(isPermanentFailureString);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "SortValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     sortValue = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "AttemptCount" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string attemptCountString = reader.ReadString();

                	if (attemptCountString != null && attemptCountString.Length > 0)
                	{
                		// Int32.Parse throws on text that is not an integer or does not fit in an
                		// int. Either exception ends the parse.
                		attemptCount = Int32.Parse(attemptCountString);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastAttemptTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                	string lastAttemptTimeString = reader.ReadString();
                	
                	if (lastAttemptTimeString != null && lastAttemptTimeString.Length > 0)
                	{
               			// This field is parsed with DateTime.Parse in the invariant culture, while
               			// the event classes use Util.ParseDateTime. An ISO value such as one
               			// ending in "Z" is converted to local time by DateTime.Parse.
               			lastAttemptTime = DateTime.Parse(lastAttemptTimeString, CultureInfo.InvariantCulture);
                	}                	
                }
                else if (reader.IsStartElement() && reader.LocalName == "AdditionalInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                     additionalInfo = reader.ReadString();
                }
                

                // Only the closing or empty NonIndexableItemDetail element in the types namespace
                // ends the loop. Child elements with other names are simply stepped past.
                if (reader.LocalName == "NonIndexableItemDetail" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
        
        /// <summary>
        /// The item identifier.
        /// </summary>
        public ItemId ItemId
        {
            get
            {
                return this.itemId;
            }
        }
        
        /// <summary>
        /// The error code.
        /// </summary>
        public ItemIndexError ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }
        
        /// <summary>
        /// A detailed description of the error that occurred. only returned if requested
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return this.errorDescription;
            }
        }
        
         /// <summary>
        /// True/1 if item is partially indexed, false/0 if item is not indexed at all.
        /// </summary>
        public bool IsPartiallyIndexed
        {
            get
            {
                return this.isPartiallyIndexed;
            }
        }
        
         /// <summary>
        /// True/1 if permanent failure, false/0 if possible to revisit the item.
        /// </summary>
        public bool IsPermanentFailure
        {
            get
            {
                return this.isPermanentFailure;
            }
        }
        
		/// <summary>
        /// Recipients, Subject + date, or Filename.
        /// </summary>
        public string SortValue
        {
            get
            {
                return this.sortValue;
            }
        }
        
        /// <summary>
        /// The number of attempts made to process the item for search.
        /// </summary>
        public int AttemptCount
        {
            get
            {
                return this.attemptCount;
            }
        }
        
		/// <summary>
        /// The time of the last attempt made to process the item for search.
        /// </summary>
        public DateTime LastAttemptTime
        {
            get
            {
                return this.lastAttemptTime;
            }
        }
        
        /// <summary>
        /// Additional information about the indexing error of item. Includes error location, config if possible.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                return this.additionalInfo;
            }
        }
	}
}
