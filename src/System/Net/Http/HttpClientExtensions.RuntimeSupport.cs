using Evtalor.RuntimeSupport;

namespace System.Net.Http;

/// <summary>
/// The <see cref="BuildHttpClientOptions"/> forms of the <see cref="HttpClient"/> settings; null options change nothing.
/// </summary>
public static partial class HttpClientExtensions
{
    public static HttpClient WithTimeout(this HttpClient client, BuildHttpClientOptions? options)
    {
        return client.WithTimeout(options?.Timeout);
    }

    public static HttpClient WithAuthorisation(this HttpClient client, BuildHttpClientOptions? options)
    {
        return client.WithAuthorisation(options?.AuthorisationScheme, options?.AuthorisationParameter);
    }
}
