/*
 * Addresses one entry of an indexed property and renders it as a t:IndexedFieldURI element; Uri
 * defaults to Street.
 */
using System;

namespace Independentsoft.Exchange
{
	public class IndexedPropertyPath : PropertyPath
	{
		private string index;
		private IndexedPropertyPathUri uri = IndexedPropertyPathUri.Street;

        public IndexedPropertyPath()
		{
		}

        public IndexedPropertyPath(IndexedPropertyPathUri uri, string index)
		{
			this.uri = uri;
			this.index = index;
		}

		public override string  ToString()
		{
			// The index is inserted unescaped, and a null index gives FieldIndex="". For example,
			// index "Home" produces FieldIndex="Home".
			return "<t:IndexedFieldURI FieldURI=\""+ EnumUtil.ParseIndexedPropertyPathUri(uri) + "\" FieldIndex=\"" + index + "\" />";
		}

		public IndexedPropertyPathUri Uri
		{
			get { return uri; }
			set { uri = value; }
		}

		public string Index
		{
			get { return index; }
			set { index = value; }
		}
	}
}
