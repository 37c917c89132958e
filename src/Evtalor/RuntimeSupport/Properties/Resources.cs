using System.Resources;

namespace Evtalor.RuntimeSupport.Properties
{
    /// <summary>
    /// Access to the runtime support library's resources (Evtalor.RuntimeSupport.Properties.Resources.resources), as the
    /// resource designer generates it. The resource file itself is not part of the sources: where it is not embedded,
    /// reading a resource throws <see cref="MissingManifestResourceException"/>.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager sResourceManager;

        internal static ResourceManager ResourceManager =>
            sResourceManager ?? (sResourceManager = new ResourceManager("Evtalor.RuntimeSupport.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>The RSA public key (XML) used to encrypt configuration data.</summary>
        internal static string PublicKeyConfigurationXml => ResourceManager.GetString("PublicKeyConfigurationXml");
    }
}
