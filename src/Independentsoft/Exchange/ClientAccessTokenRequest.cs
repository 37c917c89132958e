/*
 * Describes a request for a client access token as an application id and a token type, and writes
 * them as a t:TokenRequest fragment. The t prefix is not declared in the fragment, so it is valid
 * XML only inside a document that binds that prefix.
 */
using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// NOT SUPPORTED.
    /// ONLY FOR COMPATIBILITY.
    /// </summary>
    public class ClientAccessTokenRequest
    {
        private string id;
        /// <summary>
        /// With the parameterless constructor this holds the enum's zero value until it is set, and
        /// ToXml writes whatever it holds.
        /// </summary>
        private ClientAccessTokenType type;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientAccessTokenRequest()
        {
                       
        }

        /// <summary>
        /// Constructs the request with the specified id and type.
        /// </summary>
        /// <param name="id">Application id in uri format.</param>
        /// <param name="type">Type of the client access token.</param>
        public ClientAccessTokenRequest(string id, ClientAccessTokenType type)
        {
            this.id = id;
            this.type = type;
        }
        
        internal string ToXml()
        {
            // Both child elements are always written, in the order Id then TokenType, with no null
            // check on id before it is passed to Util.EncodeEscapeCharacters.
            return "<t:TokenRequest>" +
                    "<t:Id>" + Util.EncodeEscapeCharacters(id) + "</t:Id>" +
                    "<t:TokenType>" + EnumUtil.ParseClientAccessTokenType(type) + "</t:TokenType>" +
                    "</t:TokenRequest>";
        }
      
        /// <summary>
        /// Gets or sets the id to identify the application. This is a uri format to identify the application.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }       
        
        /// <summary>
        /// Gets or sets the type of token. Currently the only token supported is CallerIdentity.
        /// </summary>
        public ClientAccessTokenType Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
