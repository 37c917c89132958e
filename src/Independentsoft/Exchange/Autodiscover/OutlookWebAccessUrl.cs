/*
 * Reads one OWAUrl element: its comma-separated AuthenticationMethod attribute becomes a list of
 * methods and its text becomes the URL. The reader is then moved to the OWAUrl end tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class OutlookWebAccessUrl
	{
		private string									url;
		private IList<AuthenticationMethod>				authenticationMethods				= new List<AuthenticationMethod>();
		
		/// <summary>
		/// Creates new Outlook Web Access (OWA) URL
		/// </summary>
		public OutlookWebAccessUrl()
		{   
		}

		internal OutlookWebAccessUrl(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// The attribute is read first because ReadString moves the reader off the start tag,
			// and its attributes are no longer available there.
			string authenticationMethodsValue = reader.GetAttribute("AuthenticationMethod");

			if(authenticationMethodsValue != null && authenticationMethodsValue.Length > 0)
			{
				string [] methods = authenticationMethodsValue.Split(',');
				for(int i=0; i<methods.Length; i++)
				{
					// The length test runs on the untrimmed piece, so single-character pieces such
					// as a lone space are dropped. For "Ab, Cd", the pieces "Ab" and " Cd" pass
					// and are trimmed to "Ab" and "Cd".
					if(methods[i] != null && methods[i].Length > 1)
					{
						AuthenticationMethod method = EnumUtil.ParseAuthenticationMethod(methods[i].Trim());
						authenticationMethods.Add(method);
					}
				} 
			}

			url = reader.ReadString(); 
			   
			while (true)
			{
				if (reader.LocalName == "OWAUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
		
		public string Url 
		{ 
			get
			{
				return url;
			}  
		}
		
		public IList<AuthenticationMethod> AuthenticationMethods 
		{ 
			get
			{
				return authenticationMethods;
			}
		}
	}
}
