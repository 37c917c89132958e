/*
 * Names a property by one field URI and writes it as a self-closing FieldURI element.
 */
using System;

namespace Independentsoft.Exchange
{
    public class UnindexedPropertyPath : PropertyPath
    {
        private string uri;
        
        /// <summary>
        /// Leaves uri null until Uri is set.
        /// </summary>
        public UnindexedPropertyPath()
            : base()
        {
        }

        public UnindexedPropertyPath(string uri)
        {
            this.uri = uri;
        }

        public override string ToString()
        {
            // With uri a:b this gives <t:FieldURI FieldURI="a:b" />; a null uri concatenates as
            // empty text, giving FieldURI="".
            return "<t:FieldURI FieldURI=\"" + uri + "\" />";
        }

        /// <summary>
        /// Gets or sets the FieldURI attribute of the UnindexedPropertyPath complex type
        /// </summary>
        public string Uri
        {
            get
            {
                return uri;
            }
            set
            {
                uri = value;
            }
        }
    }
}
