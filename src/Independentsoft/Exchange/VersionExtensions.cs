using System;

namespace Independentsoft.Exchange
{
    internal static class VersionExtensions
    {
        /// <summary>
        /// Maps an Exchange server version (major.minor) to the highest request version it accepts:
        /// 8.0 = 2007, 8.1+ = 2007 SP1, 14.0 = 2010, 14.1 = 2010 SP1, 14.2+ = 2010 SP2, 15.0 = 2013,
        /// 15.1 and later = 2016. A null version, or one older than Exchange 2007, gives defaultVersion.
        /// </summary>
        internal static RequestServerVersion ToRequestServerVersion(this Version version, RequestServerVersion defaultVersion)
        {
            if (version == null || version.Major < 8)
            {
                return defaultVersion;
            }

            switch (version.Major)
            {
                case 8:
                    return (version.Minor == 0) ? RequestServerVersion.Exchange2007 : RequestServerVersion.Exchange2007_SP1;
                case 14:
                    return (version.Minor == 0) ? RequestServerVersion.Exchange2010 : (version.Minor == 1) ? RequestServerVersion.Exchange2010_SP1 : RequestServerVersion.Exchange2010_SP2;
                case 15:
                    return (version.Minor == 0) ? RequestServerVersion.Exchange2013 : RequestServerVersion.Exchange2016;
                default:
                    return (version.Major > 15) ? RequestServerVersion.Exchange2016 : defaultVersion;
            }
        }
    }
}
