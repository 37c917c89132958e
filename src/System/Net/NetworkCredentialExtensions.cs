using System.Net;

namespace System.Net;

public static class NetworkCredentialExtensions
{
    public static bool HasUserName(this NetworkCredential nc)
    {
        return nc != null && !nc.UserName.IsNullOrWhiteSpace();
    }

    /// <summary>
    /// Gets the user name, with any domain name appended.
    /// </summary>
    /// <param name="nc">The network credential to read from.</param>
    /// <param name="valueIfNotSpecified">The value returned if the user name is not set.</param>
    /// <returns>The full user name.</returns>
    public static string GetFullUserName(this NetworkCredential nc, string valueIfNotSpecified = "<not specified>")
    {
        if (nc == null)
        {
            // A null credential gives "<null>", which is kept apart from an empty user name.
            return "<null>";
        }

        string result = nc.UserName;

        if (result.IsNullOrWhiteSpace())
        {
            result = valueIfNotSpecified;
        }
        else if (nc.IsMarshalled())
        {
            result = "<marshalled>";
        }
        else if (!nc.Domain.IsNullOrWhiteSpace())
        {
            if (nc.Domain.Contains("."))
            {
                result += "@" + nc.Domain;
            }
            else
            {
                result = nc.Domain + "\\" + result;
            }
        }

        return result;
    }

    /// <summary>
    /// Replaces the characters of the password with asterisks.
    /// </summary>
    /// <param name="nc">The network credential to read from.</param>
    /// <param name="valueIfNotSpecified">The value returned if the password is not set.</param>
    /// <returns>The obfuscated password.</returns>
    public static string GetObfuscatedPassword(this NetworkCredential nc, string valueIfNotSpecified = "<not specified>")
    {
        if (nc == null)
        {
            return "<null>";
        }

        if (nc.IsMarshalled())
        {
            return "<marshalled>";
        }

        if (!nc.Password.IsNullOrWhiteSpace())
        {
            // Only the length of the password shows: "abc" becomes "***".
            return new string('*', nc.Password.Length);
        }

        return valueIfNotSpecified;
    }

    public static bool IsMarshalled(this NetworkCredential nc)
    {
        return nc != null && !nc.UserName.IsNullOrWhiteSpace() && CredentialManagement.Credential.IsMarshalledCredential(nc.UserName);
    }
}
