namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration defining the licence storage location.
    /// </summary>
    public enum StorageLocation
    {
        /// <summary>
        /// The HKEY_LOCAL_MACHINE collection.
        /// </summary>
        RegistryLocalMachine = 1,

        /// <summary>
        /// The HKEY_CURRENT_USER collection.
        /// </summary>
        RegistryCurrentUser = 2
    }
}
