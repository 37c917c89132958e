using System;

using Independentsoft.Json.Parser;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a OAuth token.
    /// </summary>
    public class OAuthToken
    {
        private string type;
        private int expiresIn;
        private string scope;
        private DateTime expiresOn;

        private DateTime notBefore;
        private string resource;

        private string accessToken;
        private string refreshToken;

        private string clientId;
        private string username;
        private string password;

        /// <summary>
        /// Initializes a new instance of the OAuthToken class.
        /// </summary>
        public OAuthToken(string accessToken)
        {
            // A token built from a bare access string never expires on its own, so ExpiresOn is
            // set to the largest DateTime rather than left at the default.
            this.accessToken = accessToken;
            this.expiresOn = DateTime.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the OAuthToken class.
        /// </summary>
        public OAuthToken(string clientId, string username, string password)
        {
            // No token fields are filled here; AccessToken, ExpiresOn and the rest stay at their
            // defaults until Parse runs with a server reply.
            this.clientId = clientId;
            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Reads a token endpoint reply. Missing or empty numeric fields leave their previous
        /// values; a present but non-numeric one makes Int32.Parse throw.
        /// </summary>
        internal void Parse(JsonObject jsonObject)
        {
            type = jsonObject.GetStringValue("token_type");

            string expiresInString = jsonObject.GetStringValue("expires_in");

            if (expiresInString != null && expiresInString.Length > 0)
            {
                // expires_in arrives as a string of seconds, for example "3599" gives 3599.
                expiresIn = Int32.Parse(expiresInString);
            }

            scope = jsonObject.GetStringValue("scope");
            resource = jsonObject.GetStringValue("resource");

            string expiresOnString = jsonObject.GetStringValue("expires_on");

            if (expiresOnString != null && expiresOnString.Length > 0)
            {
                // expires_on and not_before are seconds since 1970-01-01, so 1700000000 plus that
                // base gives a time in November 2023. The result has DateTimeKind.Unspecified even
                // though the value is UTC.
                int expiresOnInt = Int32.Parse(expiresOnString);
                expiresOn = new DateTime(1970, 1, 1).AddSeconds(expiresOnInt);
            }

            string notBeforeString = jsonObject.GetStringValue("not_before");

            if (notBeforeString != null && notBeforeString.Length > 0)
            {
                int notBeforeInt = Int32.Parse(notBeforeString);
                notBefore = new DateTime(1970, 1, 1).AddSeconds(notBeforeInt);
            }

            // Both tokens are overwritten even when the reply lacks them, so a reply with no
            // refresh_token clears any earlier one.
            accessToken = jsonObject.GetStringValue("access_token");
            refreshToken = jsonObject.GetStringValue("refresh_token");
        }

        /// <summary>
        /// Specifies token type, for example - Bearer.
        /// </summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>
        /// Specifies the duration (in seconds) for which the token will be valid..
        /// </summary>
        public int ExpiresIn
        {
            get { return expiresIn; }
        }

        /// <summary>
        /// Specifies the authorization scope.
        /// </summary>
        public string Scope
        {
            get { return scope; }
        }

        /// <summary>
        /// Specifies the date and time (in UTC) after which the token will expire.
        /// </summary>
        public DateTime ExpiresOn
        {
            get { return expiresOn; }
        }

        /// <summary>
        /// Specifies the date and time (in UTC) after which the token will be valid.
        /// </summary>
        public DateTime NotBefore
        {
            get { return notBefore; }
        }

        /// <summary>
        /// Gets resource that is the recipient of the requested token.
        /// </summary>
        public string Resource
        {
            get { return resource; }
        }

        /// <summary>
        /// Specifies access token which the client application used to obtain data from the resource.
        /// Access token is a Base64 encoded Json Web Token (JWT) that contains all the information about app and user needed to obtain the requested data.
        /// .
        /// </summary>
        public string AccessToken
        {
            get { return accessToken; }
        }

        /// <summary>
        /// Specifies an OAuth 2.0 refresh token. Apps can use this token to acquire additional access tokens after a current access token expires. Refresh tokens are long-lived, and can be used to retain access to resources for extended periods of time.
        /// </summary>
        public string RefreshToken
        {
            get { return refreshToken; }
        }

        /// <summary>
        /// Specifies the assigned id to the application when it registered with Azure AD B2C.
        /// </summary>
        public string ClientId
        {
            get { return clientId; }
        }

        /// <summary>
        /// Specifies the email address of the user. Only used if the resource owner password credentials flow is used.
        /// </summary>
        public string Username
        {
            get { return username; }
        }

        /// <summary>
        /// Specifies the password. Only used if the resource owner password credentials flow is used.
        /// </summary>
        public string Password
        {
            get { return password; }
        }
    }
}
