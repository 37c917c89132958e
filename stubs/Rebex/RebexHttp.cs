// Stand-in for Rebex.Http / Rebex.Networking / Rebex.Common (Rebex HTTP and TLS components: paid licence, not available).
// Only the members the product calls; requests are handed on to System.Net.HttpWebRequest, TLS versions to
// ServicePointManager, certificate validation to a per-request callback consulting the current CertificateEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Rebex.Security.Certificates;

namespace Rebex
{
    /// <summary>The Rebex licence key (kept only; the stand-in needs none).</summary>
    public static class Licensing
    {
        public static string Key { get; set; }
    }

    public enum LogLevel
    {
        Verbose = 0,
        Debug = 1,
        Info = 2,
        Error = 3,
        Off = 4,
    }

    public interface ILogWriter
    {
        void Write(LogLevel level, Type objectType, int objectId, string area, string message);
    }

    /// <summary>Appends log lines at or above a level to a file.</summary>
    public class FileLogWriter : ILogWriter, IDisposable
    {
        private readonly object _sync = new object();
        private StreamWriter _writer;

        public FileLogWriter(string path, LogLevel level)
        {
            Level = level;
            _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        public LogLevel Level { get; set; }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            if (level < Level)
                return;
            lock (_sync)
            {
                _writer?.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level.ToString().ToUpperInvariant()} {objectType?.Name}({objectId}) {area}: {message}");
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }
    }
}

namespace Rebex.Net
{
    [Flags]
    public enum TlsVersion
    {
        None = 0,
        TLS10 = 0x1,
        TLS11 = 0x2,
        TLS12 = 0x4,
        TLS13 = 0x8,
    }

    public enum ProxyType
    {
        None,
        Socks4,
        Socks4a,
        Socks5,
        HttpConnect,
    }

    public class Proxy
    {
        public ProxyType ProxyType { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
    }

    public class HttpRequestSettings
    {
        public TlsVersion SslAllowedVersions { get; set; } = TlsVersion.TLS12 | TlsVersion.TLS13;
        public ValidationOptions SslServerCertificateValidationOptions { get; set; }
    }

    /// <summary>Creates <see cref="HttpRequest"/>s sharing proxy, TLS and logging settings.</summary>
    public class HttpRequestCreator
    {
        public Proxy Proxy { get; set; }
        public HttpRequestSettings Settings { get; } = new HttpRequestSettings();
        public ILogWriter LogWriter { get; set; }

        public HttpRequest Create(Uri uri)
        {
            var inner = (HttpWebRequest)WebRequest.Create(uri);
            // Every proxy type other than None becomes a plain HTTP WebProxy for HttpWebRequest,
            // so Socks4, Socks4a and Socks5 proxies are addressed as if they were HTTP proxies,
            // whereas Rebex speaks those SOCKS protocols itself.
            if (Proxy != null && Proxy.ProxyType != ProxyType.None)
                inner.Proxy = new WebProxy(Proxy.Host, Proxy.Port);
            var protocols = ToSecurityProtocol(Settings.SslAllowedVersions);
            if (protocols != 0)
            {
                try
                {
                    // This sets the process-wide ServicePointManager value, so the versions of
                    // whichever creator last called Create apply to every HttpWebRequest in the
                    // process. Rebex instead applies SslAllowedVersions per request through its
                    // own TLS implementation.
                    ServicePointManager.SecurityProtocol = protocols;
                }
                catch (NotSupportedException)
                {
                    // TLS 1.3 is unknown to older runtimes (Mono): keep the other versions.
                    ServicePointManager.SecurityProtocol = protocols & ~(SecurityProtocolType)12288;
                }
            }
            var options = Settings.SslServerCertificateValidationOptions;
            inner.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => Validate(certificate, chain, errors, options);
            return new HttpRequest(inner, LogWriter);
        }

        private static SecurityProtocolType ToSecurityProtocol(TlsVersion versions)
        {
            SecurityProtocolType result = 0;
            if (versions.HasFlag(TlsVersion.TLS10)) result |= SecurityProtocolType.Tls;
            if (versions.HasFlag(TlsVersion.TLS11)) result |= SecurityProtocolType.Tls11;
            if (versions.HasFlag(TlsVersion.TLS12)) result |= SecurityProtocolType.Tls12;
            if (versions.HasFlag(TlsVersion.TLS13)) result |= (SecurityProtocolType)12288; // Tls13, missing from net48's enum
            return result;
        }

        private static bool Validate(X509Certificate certificate, X509Chain chain, SslPolicyErrors errors, ValidationOptions options)
        {
            var engine = CertificateEngine.Current;
            if (engine != null && !ReferenceEquals(engine, CertificateEngine.Default) && certificate != null)
            {
                var extra = new List<Certificate>();
                if (chain != null)
                    foreach (var element in chain.ChainElements)
                        extra.Add(new Certificate(element.Certificate));
                var built = engine.BuildChain(new Certificate(certificate), extra);
                return engine.Validate(built, new CertificateValidationParameters { Options = options }).Valid;
            }

            // On the default engine only two options take effect. SkipRevocationCheck clears every
            // chain error, not only revocation failures, unlike Rebex, where it skips just the
            // revocation check. AllowUnknownCa, IgnoreTimeNotValid and IgnoreWrongUsage have no
            // effect on this path.
            if (options.HasFlag(ValidationOptions.SkipRevocationCheck))
                errors &= ~SslPolicyErrors.RemoteCertificateChainErrors;
            if (options.HasFlag(ValidationOptions.IgnoreCnNotMatch))
                errors &= ~SslPolicyErrors.RemoteCertificateNameMismatch;
            return errors == SslPolicyErrors.None;
        }
    }

    /// <summary>An HTTP request over <see cref="HttpWebRequest"/>; the body is buffered until <see cref="GetResponse"/>, so headers may follow it.</summary>
    public class HttpRequest : WebRequest
    {
        private readonly HttpWebRequest _inner;
        private readonly ILogWriter _log;
        private readonly WebHeaderCollection _headers = new WebHeaderCollection();
        private MemoryStream _body;

        internal HttpRequest(HttpWebRequest inner, ILogWriter log)
        {
            _inner = inner;
            _log = log;
        }

        public override string Method { get => _inner.Method; set => _inner.Method = value; }
        public override int Timeout { get => _inner.Timeout; set { _inner.Timeout = value; _inner.ReadWriteTimeout = value; } }
        public string UserAgent { get => _inner.UserAgent; set => _inner.UserAgent = value; }
        public override WebHeaderCollection Headers { get => _headers; set { _headers.Clear(); if (value != null) _headers.Add(value); } }
        public override string ContentType { get => _inner.ContentType; set => _inner.ContentType = value; }
        public override long ContentLength { get => _inner.ContentLength; set => _inner.ContentLength = value; }
        public override ICredentials Credentials { get => _inner.Credentials; set => _inner.Credentials = value; }
        public override bool PreAuthenticate { get => _inner.PreAuthenticate; set => _inner.PreAuthenticate = value; }
        public override string ConnectionGroupName { get => _inner.ConnectionGroupName; set => _inner.ConnectionGroupName = value; }
        public override Uri RequestUri => _inner.RequestUri;
        public override IWebProxy Proxy { get => _inner.Proxy; set => _inner.Proxy = value; }
        public bool AllowAutoRedirect { get => _inner.AllowAutoRedirect; set => _inner.AllowAutoRedirect = value; }
        public bool AllowWriteStreamBuffering { get => _inner.AllowWriteStreamBuffering; set => _inner.AllowWriteStreamBuffering = value; }
        public bool SendChunked { get => _inner.SendChunked; set => _inner.SendChunked = value; }
        public bool KeepAlive { get => _inner.KeepAlive; set => _inner.KeepAlive = value; }
        public CookieContainer CookieContainer { get => _inner.CookieContainer; set => _inner.CookieContainer = value; }
        public List<Certificate> ClientCertificates { get; } = new List<Certificate>();

        public override Stream GetRequestStream()
        {
            return _body ?? (_body = new MemoryStream());
        }

        public override WebResponse GetResponse()
        {
            foreach (string name in _headers.AllKeys)
            {
                var value = _headers[name];
                switch (name.ToLowerInvariant())
                {
                    case "content-type": _inner.ContentType = value; break;
                    case "content-length": _inner.ContentLength = long.Parse(value); break;
                    case "user-agent": _inner.UserAgent = value; break;
                    case "accept": _inner.Accept = value; break;
                    case "referer": _inner.Referer = value; break;
                    case "expect": _inner.Expect = value; break;
                    case "host": _inner.Host = value; break;
                    case "connection": if (value.Equals("keep-alive", StringComparison.OrdinalIgnoreCase)) _inner.KeepAlive = true; else if (value.Equals("close", StringComparison.OrdinalIgnoreCase)) _inner.KeepAlive = false; else _inner.Connection = value; break;
                    default: _inner.Headers[name] = value; break;
                }
            }
            foreach (var certificate in ClientCertificates)
                _inner.ClientCertificates.Add(certificate.X509);

            _log?.Write(LogLevel.Debug, typeof(HttpRequest), GetHashCode(), "HTTP", _inner.Method + " " + _inner.RequestUri);
            try
            {
                if (_body != null)
                {
                    var bytes = _body.ToArray();
                    _inner.ContentLength = bytes.Length;
                    using (var stream = _inner.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                var response = new HttpResponse((HttpWebResponse)_inner.GetResponse(), _inner.Method);
                _log?.Write(LogLevel.Debug, typeof(HttpRequest), GetHashCode(), "HTTP", $"{(int)response.StatusCode} {response.StatusDescription}");
                return response;
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse failed)
            {
                _log?.Write(LogLevel.Error, typeof(HttpRequest), GetHashCode(), "HTTP", ex.Message);
                throw new WebException(ex.Message, ex.InnerException, ex.Status, new HttpResponse(failed, _inner.Method));
            }
        }

        public override void Abort() => _inner.Abort();
    }

    /// <summary>An HTTP response over <see cref="HttpWebResponse"/>.</summary>
    public class HttpResponse : WebResponse
    {
        private readonly HttpWebResponse _inner;

        internal HttpResponse(HttpWebResponse inner, string method)
        {
            _inner = inner;
            Method = method;
        }

        public HttpStatusCode StatusCode => _inner.StatusCode;
        public string StatusDescription => _inner.StatusDescription;
        public Version ProtocolVersion => _inner.ProtocolVersion;
        public string Method { get; }
        public override string ContentType { get => _inner.ContentType; set => throw new NotSupportedException(); }
        public string ContentEncoding => _inner.ContentEncoding;
        public override long ContentLength { get => _inner.ContentLength; set => throw new NotSupportedException(); }
        public override Uri ResponseUri => _inner.ResponseUri;
        public override WebHeaderCollection Headers => _inner.Headers;
        public override Stream GetResponseStream() => _inner.GetResponseStream();
        public override void Close() => _inner.Close();
    }
}

namespace Rebex.Security.Certificates
{
    [Flags]
    public enum ValidationOptions
    {
        None = 0,
        AllowUnknownCa = 0x1,
        IgnoreTimeNotValid = 0x2,
        IgnoreCnNotMatch = 0x4,
        SkipRevocationCheck = 0x8,
        IgnoreWrongUsage = 0x10,
    }

    [Flags]
    public enum ValidationStatus
    {
        Success = 0,
        TimeNotValid = 0x1,
        Revoked = 0x2,
        SignatureNotValid = 0x4,
        WrongUsage = 0x8,
        RootNotTrusted = 0x10,
        UnknownCa = 0x20,
        CnNotMatch = 0x40,
        UnknownError = 0x80,
    }

    /// <summary>A certificate (wrapping <see cref="X509Certificate2"/>).</summary>
    public class Certificate
    {
        public Certificate(X509Certificate certificate)
        {
            X509 = certificate as X509Certificate2 ?? new X509Certificate2(certificate);
        }

        internal X509Certificate2 X509 { get; }

        public static explicit operator Certificate(X509Certificate certificate) => certificate == null ? null : new Certificate(certificate);

        public DistinguishedName GetSubject() => new DistinguishedName(X509.SubjectName);
    }

    public class DistinguishedName
    {
        private readonly X500DistinguishedName _name;

        public DistinguishedName(X500DistinguishedName name) => _name = name;

        /// <summary>The value of the CN= part (null if none).</summary>
        public string GetCommonName()
        {
            foreach (var part in _name.Decode(X500DistinguishedNameFlags.UseNewLines).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var trimmed = part.Trim();
                if (trimmed.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(3).Trim('"');
            }
            return null;
        }

        public override string ToString() => _name.Name;
    }

    public class CertificateChain : List<Certificate>
    {
        public CertificateChain(Certificate[] certificates) : base(certificates ?? new Certificate[0]) { }

        public Certificate LeafCertificate => Count == 0 ? null : this[0];
    }

    public class CertificateValidationParameters
    {
        public ValidationOptions Options { get; set; }
    }

    public class ValidationResult
    {
        public ValidationResult(ValidationStatus status) => Status = status;

        public ValidationStatus Status { get; }

        public bool Valid => Status == ValidationStatus.Success;
    }

    /// <summary>Builds and validates certificate chains; the current engine decides every TLS server certificate.</summary>
    public abstract class CertificateEngine
    {
        public static CertificateEngine Default { get; } = new SystemCertificateEngine();

        internal static CertificateEngine Current { get; private set; } = Default;

        public static void SetCurrentEngine(CertificateEngine engine) => Current = engine ?? Default;

        public abstract CertificateChain BuildChain(Certificate certificate, IEnumerable<Certificate> extraStore);

        public abstract ValidationResult Validate(CertificateChain chain, CertificateValidationParameters parameters);

        private sealed class SystemCertificateEngine : CertificateEngine
        {
            /// <summary>
            /// The extraStore argument is ignored, and the chain holds only the given certificate.
            /// Validate then leaves X509Chain to find the intermediates and root, rather than
            /// building the chain the way the Rebex engine does.
            /// </summary>
            public override CertificateChain BuildChain(Certificate certificate, IEnumerable<Certificate> extraStore)
            {
                return new CertificateChain(new[] { certificate });
            }

            public override ValidationResult Validate(CertificateChain chain, CertificateValidationParameters parameters)
            {
                using (var x509Chain = new X509Chain())
                {
                    if (parameters?.Options.HasFlag(ValidationOptions.SkipRevocationCheck) == true)
                        x509Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    // Any failure gives UnknownError rather than a specific status such as
                    // RootNotTrusted or TimeNotValid. The host name is never checked here, and
                    // SkipRevocationCheck is the only option that changes the outcome.
                    var ok = chain.LeafCertificate != null && x509Chain.Build(chain.LeafCertificate.X509);
                    return new ValidationResult(ok ? ValidationStatus.Success : ValidationStatus.UnknownError);
                }
            }
        }
    }
}
namespace Rebex.Security.Cryptography { }
