/*
 * Settings bag for BuildClient: user agent, optional timeout, and optional authorisation scheme
 * and parameter.
 */
using System;

namespace Evtalor.RuntimeSupport;

public class BuildHttpClientOptions
{
    public string UserAgent { get; set; } = default!;
    public TimeSpan? Timeout { get; set; }
    public string? AuthorisationScheme { get; set; }
    public string? AuthorisationParameter { get; set; }
}
