using System;
using System.Text;
using Evtalor.EmailSignatureManager.Shared.Parsing;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class ParseException : Exception
    {
        internal ParseException(string msg, CommandParser parser = null, Token token = null)
            : base(msg)
        {
            Parser = parser;
            Token = token;
        }

        internal CommandParser Parser { get; }

        internal Token Token { get; }

        public string CommandText
        {
            get { return Parser?.InputString; }
        }

        /// <summary>
        /// Gets a formatted message that can be displayed to an end-user as a modal alert: it includes basic line-breaks etc.
        /// </summary>
        /// <param name="format">Optional: describes the format of where the exception occurred (eg Rich text)</param>
        /// <param name="maximumCommandTextLength">
        /// Optional: maximum length of CommandText to include: longer CommandText is truncated.
        /// If maximumCommandTextLength is a negative or zero, CommandText is included in full.
        /// </param>
        public string GetFormattedMessage(string format = null, int maximumCommandTextLength = 60)
        {
            // Builds a multi-line message, for example "Error: ..." followed by "Statement: {first
            // 60 chars...}".
            StringBuilder sb = new StringBuilder();

            sb.Append("There is an error in the");
            if (!string.IsNullOrEmpty(format))
            {
                sb.Append(" ");
                sb.Append(format);
            }
            sb.AppendLine(" definiton of this template:");
            sb.AppendLine();

            string message = GetMessage(forUI: true);
            sb.Append("Error: ");
            sb.AppendLine(message);

            string commandText = GetCommandText(forUI: true);
            if (!string.IsNullOrEmpty(commandText))
            {
                sb.Append("Statement: {");

                if (maximumCommandTextLength > 0 && commandText.Length > maximumCommandTextLength)
                {
                    string part = commandText.Substring(0, maximumCommandTextLength);
                    sb.Append(part);
                    sb.Append("...");
                }
                else
                {
                    sb.Append(commandText);
                }

                sb.AppendLine("}");
            }

            return sb.ToString();
        }

        private string GetMessage(bool forUI)
        {
            string rtn = Message;
            if ((rtn != null) && forUI)
            {
                // '&' is doubled because UI labels treat a single '&' as a mnemonic prefix.
                rtn = rtn.Replace("&", "&&");
            }
            return rtn;
        }

        private string GetCommandText(bool forUI)
        {
            string rtn = CommandText;
            if ((rtn != null) && forUI)
            {
                rtn = rtn.Replace("&", "&&");
            }
            return rtn;
        }
    }
}
