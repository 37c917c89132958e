/*
 * Provides one shared ICredentials instance whose explicit GetCredential returns null for every
 * URI and authentication type.
 */
using System.Net;

namespace Evtalor.ExchangeWebServices {

  public class AcquireOAuthToken : System.Net.ICredentials {

    AcquireOAuthToken() { }

    public static readonly AcquireOAuthToken Instance = new AcquireOAuthToken();

    NetworkCredential System.Net.ICredentials.GetCredential(System.Uri uri, string authType) => null;

  }
}
