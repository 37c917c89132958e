namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Enumerates the long-running queries that the Active Directory Utilities support cancelling.
    /// </summary>
    public enum ActiveDirectoryCancellableQuery
    {
        /// <summary>
        /// Populating an object collection from query results.
        /// </summary>
        PopulatingObjectCollection = 0,

        /// <summary>
        /// Loading the members of a distribution group.
        /// </summary>
        LoadingGroupMembers = 1
    }
}
