/*
 * Makes HTTP requests through Rebex around one shared HttpRequestCreator. That creator holds the
 * TLS versions, certificate validation options and an optional log writer. The Configure, Apply
 * and Disable methods change it, and CreateRequest reads it. CreateRequest looks up the system
 * proxy for each URI and, when one applies, builds a separate creator that copies those settings.
 * Changes to the shared creator affect only requests created afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using NodaTime;
using Serilog.Events;
using Rebex;
using Rebex.Net;
using Rebex.Security.Certificates;
using Evtalor.Common;
using Serilog;

namespace Evtalor.RuntimeSupport;

public static class RebexHelper
{
    /// <summary>
    /// Runs once before first use and creates the shared creator, so DefaultCreator is set before
    /// any other member reads it.
    /// </summary>
    static RebexHelper()
    {
        Rebex.Licensing.Key = "YOUR_REBEX_LICENSE_KEY";
        DefaultCreator = new HttpRequestCreator();
    }

    // HttpRequestCreator is documented as threadsafe.
    private static readonly HttpRequestCreator DefaultCreator;

    /// <summary>
    /// options may be null; CustomMessageHandler then uses its 100-second default timeout.
    /// </summary>
    public static HttpClient BuildClient(BuildHttpClientOptions? options = default)
    {
        return new HttpClient(new CustomMessageHandler(options)).WithTimeout(options).WithAuthorisation(options);
    }

    public static HttpRequest CreateRequest(string url, string? method = default, string? userAgent = default, Duration? timeout = default)
    {
        // The Uri constructor throws UriFormatException when url is not an absolute URI.
        return CreateRequest(new Uri(url), method, userAgent, timeout);
    }

    public static HttpRequest CreateRequest(this Uri uri, string? method = default, string? userAgent = default, Duration? timeout = default)
    {
        HttpRequest? request = null;

        Proxy? proxy = uri.GetProxy();

        if (proxy is not null)
        {
            // Proxy is a creator-level setting, so a proxied request gets its own creator; setting
            // it on DefaultCreator would route every other request through this proxy.
            HttpRequestCreator creator = new HttpRequestCreator
            {
                Proxy = proxy
            };
            // Copies the TLS versions, certificate validation options and log writer so proxied
            // requests keep the shared settings.
            creator.Settings.SslAllowedVersions = DefaultCreator.Settings.SslAllowedVersions;
            creator.Settings.SslServerCertificateValidationOptions = DefaultCreator.Settings.SslServerCertificateValidationOptions;
            creator.LogWriter = DefaultCreator.LogWriter;
            request = creator.Create(uri);
        }
        else
        {
            request = DefaultCreator.Create(uri);
        }

        if (!string.IsNullOrWhiteSpace(method))
        {
            request.Method = method;
        }

        if (timeout.HasValue)
        {
            // Negative durations are clamped to zero first, so a timeout of -5 seconds is sent as
            // zero.
            request.Timeout = timeout.Value.EnsureNotLessThan(Duration.Zero).GetTotalMillisecondsAsInt32();
        }

        // A null, empty or blank userAgent is replaced by the value from Utilities.GetUserAgent,
        // which is called only in that case.
        request.UserAgent = userAgent.OrIfNullOrWhiteSpace(() => Utilities.GetUserAgent());
        return request;
    }

    private static Proxy? GetProxy(this Uri uri)
    {
        Proxy? proxy = null;

        IWebProxy? wp = WebRequest.GetSystemWebProxy();
        if (wp is not null)
        {
            Uri? proxyAddress = wp.GetProxy(uri);
            // A null result, or the URI itself (which is what IWebProxy returns for a bypassed
            // destination), means the request connects directly.
            if (proxyAddress != null && proxyAddress != uri)
            {
                proxy = new Proxy
                {
                    ProxyType = ProxyType.HttpConnect,
                    Host = proxyAddress.Host,
                    Port = proxyAddress.Port
                };
            }
        }

        return proxy;
    }

    public static void ConfigureSecurityProtocols(SecurityProtocolType? protocol = default, OperationBase? parentOperation = default)
    {
        using RuntimeSupportOperation operation = OperationFactory.Default.Build<RuntimeSupportOperation>(nameof(RebexHelper));
        operation.WithParentOperation(parentOperation);

        // A null protocol means SystemDefault, which ToTlsVersion converts into the Rebex TLS
        // version set.
        TlsVersion version = (protocol ?? SecurityProtocolType.SystemDefault).ToTlsVersion();

        DefaultCreator.Settings.SslAllowedVersions = version;

        operation.Debug("The Rebex request creator is configured to use the following security protocol(s): {TlsVersion}", version);
    }

    internal static void ApplyValidationOptions(ValidationOptions options)
    {
        DefaultCreator.Settings.SslServerCertificateValidationOptions = options;
    }

    public static void ConfigureLogging(string basisFileName, string suffix ="TcpIp", LogLevel logLevel = LogLevel.Verbose)
    {
        // For example, basisFileName "logs/app.log" with suffix "TcpIp" gives the suffix
        // ".TcpIp.log" and the file name "logs/app.TcpIp.log".
        var fileSuffix = suffix.EnsureStartsWith(".") + Path.GetExtension(basisFileName).EnsureStartsWith(".");
        var fileName = Path.ChangeExtension(basisFileName, fileSuffix);
        var directoryName = Path.GetDirectoryName(fileName)!;

        // An existing file is deleted so that logging starts a fresh file. The directory is
        // checked and created only when no file exists.
        if (File.Exists(fileName))
        {
            FileUtilities.DeleteFile(fileName);
        }
        else if (!Directory.Exists(directoryName))
        {
            Directory.CreateDirectory(directoryName);
        }

        DefaultCreator.LogWriter = new FileLogWriter(fileName, logLevel);
    }

    public static void DisableLogging()
    {
        // Disposes the writer when it supports disposal, suppressing errors, then detaches it so
        // that later requests stop logging.
        if (DefaultCreator.LogWriter is IDisposable disposableLogWriter)
        {
            disposableLogWriter.DisposeWithoutException();
        }

        DefaultCreator.LogWriter = null;
    }

    internal static void ReportToLog(LogLevel level, string area, string message, params object[] args)
    {
        if (DefaultCreator.LogWriter is not null)
        {
            // string.Format runs only when arguments are given, so a message containing braces but
            // no arguments is written as is instead of throwing FormatException.
            if (!args.IsNullOrEmpty())
            {
                string updatedMessage = string.Format(message, args);
                DefaultCreator.LogWriter.Write(level, typeof(RebexHelper), 0, area, updatedMessage);
            }
            else
            {
                DefaultCreator.LogWriter.Write(level, typeof(RebexHelper), 0, area, message);
            }
        }
    }

    public static IPAddress? GetPublicIPAddress(OperationBase parentOperation)
    {
        IPAddress? address = null;

        using RuntimeSupportOperation operation = OperationFactory.Default.Build<RuntimeSupportOperation>(nameof(RebexHelper));
        try
        {
            // Asks a public web service for the address as plain text, with a 10-second limit. Any
            // failure, including a reply that cannot be parsed, goes to the operation's handler
            // and leaves null as the result.
            address = IPAddress.Parse(CreateRequest("https://ipinfo.io/ip", timeout: Duration.FromSeconds(10)).DownloadContentAsString(operation.CancellationToken));
        }
        catch (Exception ex)
        {
            operation.HandleException(ex, "An expected exception occurred resolving the public IP address of the computer");
        }

        return address;
    }
}
