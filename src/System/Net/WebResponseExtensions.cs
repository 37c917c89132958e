namespace System.Net
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Extension methods for <see cref="WebResponse"/>.
    /// </summary>
    public static partial class WebResponseExtensions
    {
        /// <summary>
        /// Read the response data and attempt to produce some useful descriptive text.
        /// </summary>
        /// <param name="response">The web response.</param>
        /// <returns>A textual description of the content of a web failure response stream.</returns>
        /// <remarks>
        /// Useful to embed in the exception Data dictionary to get some idea of the cause of a web error response,
        /// particularly when obtaining the content in an exception handler via WebException.Response.GetResponseStream
        /// will fail as the response cannot be read more than once.
        /// </remarks>
        public static string BuildDescription(this WebResponse response)
        {
            // The header lines are written before the body is read, so they survive even when
            // reading the body fails.
            StringBuilder builder = new StringBuilder();

            builder.Append("Response URI: ").Append(response.ResponseUri).AppendLine();
            builder.Append("Response Content-Type: ").AppendLine(response.ContentType);
            builder.Append("Response Content-Length: ").Append(response.ContentLength).AppendLine();

            try
            {
                // Copying to a buffer first decodes the whole body in one pass. The stream can
                // only be read once, so a second call gets the catch text instead of the content.
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        responseStream.CopyTo(stream);
                    }

                    byte[] responseContentBytes = stream.ToArray();
                    // The body is always decoded as UTF-8, whatever the Content-Type declares.
                    string responseContent = Encoding.UTF8.GetString(responseContentBytes);

                    builder.AppendLine("Response Content:").AppendLine(responseContent);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null stream, is reported inside the description instead
                // of being thrown.
                builder.Append("Failed to decode the content: ").AppendLine(ex.Message);
            }

            return builder.ToString();
        }
    }
}
