using System.Net.Http.Headers;
using Evtalor.Common;

namespace System.Net.Http;

/// <summary>
///  The <see cref="HttpClientExtensions"/> class defines extension methods for the <see cref="HttpClient"/> class.
/// </summary>
public static partial class HttpClientExtensions
{
    /// <summary>
    ///  Sets the timeout/duration notion in the current <see cref="HttpClient.Timeout">Timeout</see> property.
    /// </summary>
    /// <param name="client">
    ///  The <see cref="HttpClient"/>.
    /// </param>
    /// <param name="timeout">
    ///  The timeout/duration between the sending of the HTTP request and signalling a 'timed-out' task
    ///  'cancellation'.
    /// </param>
    /// <returns>
    ///  The <paramref name="client"/>.
    /// </returns>
    public static HttpClient WithTimeout(
        this HttpClient client,
        TimeSpan? timeout
    )
    {
        Guard.NotNull(client);

        if (timeout != null)
        {
            client.Timeout = timeout.Value;
        }

        return client;
    }

    public static HttpClient WithTimeout(
        this HttpClient client,
        NodaTime.Duration? timeout
    )
    {
        Guard.NotNull(client);

        if (timeout.HasValue)
        {
            client.Timeout = timeout.Value.ToTimeSpan();
        }

        return client;
    }

    public static HttpClient WithAuthorisation(
        this HttpClient client,
        string? scheme,
        string? parameter = null
    )
    {
        Guard.NotNull(client);

        if (!scheme.IsNullOrWhiteSpace())
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, parameter);
        }

        return client;
    }

    public static HttpClient WithUserAgent(this HttpClient client, string? userAgent)
    {
        Guard.NotNull(client);
        // NOTE: Do not use userAgent.NotNullNorWhiteSpace()!

        if (!userAgent.IsNullOrWhiteSpace())
        {
            client.DefaultRequestHeaders.UserAgent.ParseAdd(userAgent);
        }

        return client;
    }
}
