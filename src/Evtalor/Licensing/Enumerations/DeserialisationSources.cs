namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration for storing the source of the license file that has been de-serialised.
    /// </summary>
    public enum DeserialisationSources
    {
        /// <summary>
        /// A local .xml file.
        /// </summary>
        Xml = 0,

        /// <summary>
        /// The HKEY_LOCAL_MACHINE registry collection.
        /// </summary>
        RegistryLocalMachine = 1,

        /// <summary>
        /// The HKEY_CURRENT_USER registry collection.
        /// </summary>
        RegistryCurrentUser = 2,

        /// <summary>
        /// The licensing database.
        /// </summary>
        Database = 3,

        /// <summary>
        /// No de-serialisation attempt was made.
        /// </summary>
        NotDeserialised = 4
    }
}
