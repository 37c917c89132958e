/*
 * Reads the server's answer to a name-lookup request from a stream and keeps its status, paging
 * attributes and list of matches. The internal constructor runs Parse once over the whole stream.
 * Status values such as the response class, code and message text go into members inherited from
 * Response, while the paging values and the Resolution list live here. The properties are
 * read-only views of what Parse filled in.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a response from the ResolveNames service operation call.
	/// </summary>
	public class ResolveNamesResponse : Response
	{
		/// <summary>
		/// Paging values stay 0 or false when the ResolutionSet lacks the matching attribute or
		/// when no ResolutionSet arrives.
		/// </summary>
		private int indexedPagingOffset;
		private int numeratorOffset;
		private int absoluteDenominator;
		private bool includesLastItemInRange;
		private int totalItemsInView;
		/// <summary>
		/// The list is created empty and never reassigned, so Resolutions is never null, even for a
		/// response with no matches.
		/// </summary>
		private IList<Resolution> resolutions = new List<Resolution>();

		private ResolveNamesResponse()
		{
		}

		internal ResolveNamesResponse(Stream stream)
		{
			Parse(stream);
		}

		/// <summary>
		/// Reads until the stream ends and acts only on ServerVersionInfo in the types namespace
		/// and ResolveNamesResponseMessage in the messages namespace. If the stream holds several
		/// response messages, later ones overwrite the status and paging fields, while their
		/// resolutions are appended to the same list.
		/// </summary>
		private void Parse(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
		
			while(reader.Read())
			{	
				if(reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.Types)
				{
					this.serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "ResolveNamesResponseMessage" && reader.NamespaceURI == Namespace.Messages)
				{
					// ResponseClass is read before the reader moves into the children, because
					// attributes are only available while the reader is positioned on the element.
					string stringResponseClass = reader.GetAttribute("ResponseClass");

					if(stringResponseClass != null && stringResponseClass.Length > 0)
                    {
                        this.responseClass = EnumUtil.ParseResponseClass(stringResponseClass);
                    }

                    while (true)
					{	
						if(reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == Namespace.Messages)
						{
							this.message = reader.ReadString();
						}
						else if(reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.Messages)
						{
                            string stringResponseCode = reader.ReadString();

                            this.responseCode = EnumUtil.ParseResponseCode(stringResponseCode);
                        }
						else if(reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == Namespace.Messages)
						{
							this.descriptiveLinkKey = reader.ReadString();
						}
						else if(reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.Messages)
						{
							// ReadInnerXml keeps the raw markup of MessageXml's children as a
							// string instead of parsing it.
							this.xmlMessage = reader.ReadInnerXml();
						}
						else if(reader.IsStartElement() && reader.LocalName == "ResolutionSet" && reader.NamespaceURI == Namespace.Messages)
						{
							// All five attributes are read while the reader still sits on
							// ResolutionSet, and each is parsed only if present and non-empty. For
							// example, IndexedPagingOffset 3 with TotalItemsInView 10 sets 3 and
							// 10 and leaves the others at their defaults. A malformed number or
							// Boolean throws FormatException out of the constructor.
							string stringIndexedPagingOffset = reader.GetAttribute("IndexedPagingOffset");
							string stringNumeratorOffset = reader.GetAttribute("NumeratorOffset");
							string stringAbsoluteDenominator = reader.GetAttribute("AbsoluteDenominator");
							string stringIncludesLastItemInRange = reader.GetAttribute("IncludesLastItemInRange");
							string stringTotalItemsInView = reader.GetAttribute("TotalItemsInView");

							if(stringIndexedPagingOffset != null && stringIndexedPagingOffset.Length > 0)
							{
								indexedPagingOffset = Int32.Parse(stringIndexedPagingOffset);
							}
							if(stringNumeratorOffset != null && stringNumeratorOffset.Length > 0)
							{
								numeratorOffset = Int32.Parse(stringNumeratorOffset);
							}
							if(stringAbsoluteDenominator != null && stringAbsoluteDenominator.Length > 0)
							{
								absoluteDenominator = Int32.Parse(stringAbsoluteDenominator);
							}
							if(stringIncludesLastItemInRange != null && stringIncludesLastItemInRange.Length > 0)
							{
								includesLastItemInRange = Boolean.Parse(stringIncludesLastItemInRange);
							}
							if(stringTotalItemsInView != null && stringTotalItemsInView.Length > 0)
							{
								totalItemsInView = Int32.Parse(stringTotalItemsInView);
							}

							while(true)
							{
								// Resolution elements are in the types namespace, although their
								// ResolutionSet parent is in the messages namespace. Each one is
								// parsed by Resolution up to its closing tag and added in document
								// order.
								if(reader.IsStartElement() && reader.LocalName == "Resolution" && reader.NamespaceURI == Namespace.Types)
								{
									Resolution tempResolution = new Resolution(reader);
									resolutions.Add(tempResolution);
								}
														   
								// An empty ResolutionSet stops here on the first pass, leaving the
								// list unchanged.
								if(reader.LocalName == "ResolutionSet" && reader.NamespaceURI == Namespace.Messages && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
								{
									break;
								}

								reader.Read();
							}
						}

						if(reader.LocalName == "ResolveNamesResponseMessage" && reader.NamespaceURI == Namespace.Messages && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Gets a value that represents the zero-based index of the entry contained in the response. 
		/// </summary>
		public int IndexedPagingOffset
		{
			get
			{
				return indexedPagingOffset;
			}
		}

		/// <summary>
		/// Gets a value that represents the base 1 pagination offset.
		/// </summary>
		public int NumeratorOffset
		{
			get
			{
				return numeratorOffset;
			}
		}

		/// <summary>
		/// Gets a value that represents the absolute pagination offset.
		/// </summary>
		public int AbsoluteDenominator
		{
			get
			{
				return absoluteDenominator;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the last item in the range is includes.
		/// </summary>
		public bool IncludesLastItemInRange
		{
			get
			{
				return includesLastItemInRange;
			}
		}

		/// <summary>
		/// Gets a value representing the total number of items in the view. 
		/// </summary>
		public int TotalItemsInView
		{
			get
			{
				return totalItemsInView;
			}
		}

		/// <summary>
		/// Gets a list of resolved names.
		/// </summary>
		public IList<Resolution> Resolutions
		{
			get
			{
				return resolutions;
			}
		}
	}
}
