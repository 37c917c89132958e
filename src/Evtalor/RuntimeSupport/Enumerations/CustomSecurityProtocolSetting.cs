using System.Net;

using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Enumerations
{
    /// <summary>
    /// Enumerates the choices of custom <see cref="SecurityProtocolType">transport layer security (TLS)</see> setting that can be configured on the client-side
    /// components of the Evtalor products on a <i>per-device(not per-user)</i> basis.
    /// </summary>
    public enum CustomSecurityProtocolSetting
    {
        /// <summary>
        /// Specifies that the default system settings should be used when configuring the underlying transport layer security (TLS) on internet
        /// communications.
        /// </summary>
        [SerialisableEnum("Auto", "Default", true)]
        Default,

        /// <summary>
        /// Enables the selection of the <see cref="SecurityProtocolType.Tls11">Tls11</see> protocol type in the <see cref="ServicePointManager"/> class.
        /// </summary>
        [SerialisableEnum("Tls11", "TLS 1.1", true)]
        Tls11,

        /// <summary>
        /// Enables the selection of the <see cref="SecurityProtocolType.Tls12">Tls12</see> protocol type in the <see cref="ServicePointManager"/> class.
        /// </summary>
        [SerialisableEnum("Tls12", "TLS 1.2", true)]
        Tls12,

        /// <summary>
        /// Enables the selection of the <see cref="SecurityProtocolType.Tls13">Tls13</see> protocol type in the <see cref="ServicePointManager"/> class.
        /// </summary>
        [SerialisableEnum("Tls13", "TLS 1.3", true)]
        Tls13,

        /// <summary>
        /// Enables the selection of the operating system default protocol, where
        /// <see cref="SecurityProtocolType.Tls12">Tls12</see> on Windows 7, 8.0, 8.1, and Windows Server 2008 R2; and
        /// <see cref="SecurityProtocolType.Tls13">Tls13</see> on Windows 10, Windows 11 and Windows Server 2016 or higher. This option can be used as a fallback
        /// setting for testing the transport layer security when configured on earlier builds of a product that do not offer the complete list of
        /// possible <i>Tls11</i>, <i>Tls12</i> etc. settings.
        /// </summary>
        [SerialisableEnum("OperatingSystemDefault", "Operating System Default", true)]
        OperatingSystemDefault
    }
}
