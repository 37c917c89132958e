using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Evtalor.Common;

/// <summary>
/// An object representing a working folder (<see cref="DirectoryInfo"/>) and a potential application context for its use.
/// </summary>
[DebuggerDisplay("WorkingFolder: {this._folder}")]
public class WorkingFolder
{
    /// <summary>
    /// Gets a WorkingFolder object configured and ready to use for application configuration and data files.
    /// </summary>
    public static readonly WorkingFolder StandardDataFolder = BuildInCommonApplicationData();

    /// <summary>
    /// Initialises a new instance of the <see cref="WorkingFolder" /> class.
    /// </summary>
    /// <param name="info">
    /// The folder to use.
    /// </param>
    /// <param name="isInCommonApplicationDataFolder">
    /// Whether the folder in question is in the common application data folder.
    /// </param>
    public WorkingFolder( DirectoryInfo info, bool isInCommonApplicationDataFolder = false )
    {
        Guard.NotNull( nameof( info ), info, null );

        _folder                     = info;
        _isInCommonApplicationDataFolder = isInCommonApplicationDataFolder;
    }

    /// <summary>
    /// Gets the full path of the folder.
    /// </summary>
    public string FullName => _folder.FullName;

    /// <summary>
    /// Gets a value indicating whether the folder exists.
    /// </summary>
    public bool Exists => _folder.Exists;

    /// <summary>
    /// Gets the underlying info/folder.
    /// </summary>
    public DirectoryInfo Info => _folder;

    /// <summary>
    /// Gets the folder's parent.
    /// </summary>
    public DirectoryInfo? Parent => _folder.Parent;

    /// <summary>
    /// Refreshes the working folder.
    /// </summary>
    /// <returns>
    /// Itself.
    /// </returns>
    public WorkingFolder Refresh()
    {
        _folder.Refresh();
        return this;
    }

    /// <summary>
    /// Gets a file object representing the name specified within the working folder.
    /// </summary>
    /// <param name="fileName">
    /// The file name.
    /// </param>
    /// <returns>
    /// A <see cref="FileInfo"/> object representing the file in the folder.
    /// </returns>
    public FileInfo GetFile( string fileName )
    {
        return _folder.GetFile( fileName, null, true );
    }

    /// <summary>
    /// Gets a working folder by name <b>within</b> the this working folder.
    /// </summary>
    /// <param name="subFolderName">
    /// The sub folder name.
    /// </param>
    /// <returns>
    /// A <see cref="WorkingFolder"/> object representing the sub-folder.
    /// </returns>
    public WorkingFolder GetFolder( string subFolderName )
    {
        DirectoryInfo folder = _folder.GetDirectory( subFolderName );
        return new WorkingFolder( folder, this._isInCommonApplicationDataFolder );
    }

    public bool IsSameAs( WorkingFolder other )
    {
        return other != null && this._folder.IsSameAs( other._folder );
    }

    /// <summary>
    /// Ensures the on-disk working folder exists and refreshes the object to confirm so.
    /// </summary>
    /// <param name="expectedFiles">Files expected to have permissions changed if required.</param>
    /// <returns>Itself.</returns>
    public WorkingFolder Establish( params string[] expectedFiles )
    {
        if ( !Directory.Exists( this._folder.FullName ) )
        {
            this._folder.Create();
        }

        this.Refresh();

        if ( !this._folder.Exists )
        {
            throw new DirectoryNotFoundException( "Failed to create working folder '" + this._folder.FullName + "'" );
        }

        if ( this._isInCommonApplicationDataFolder )
        {
            SetPermissions( expectedFiles );
        }

        return this;
    }

    /// <summary>
    /// Creates the working folder on disk if it doesn't exist, otherwise empties its content.
    /// </summary>
    /// <param name="parentOperation">
    /// The parent operation.
    /// </param>
    /// <returns>
    /// Itself.
    /// </returns>
    public WorkingFolder CreateOrEmpty( OperationBase? parentOperation = null )
    {
        if ( !Directory.Exists( this._folder.FullName ) )
        {
            this._folder.Create();
        }
        else
        {
            this._folder.Empty( recursive: true, parentOperation: parentOperation );
        }

        this.Refresh();

        return this;
    }

    /// <summary>
    /// Compress the content of the working folder (non-recursive) into the specified file name.
    /// </summary>
    /// <param name="zipFile">
    /// The zip file to create.
    /// </param>
    /// <param name="parentOperation">The parent operation.</param>
    public void CompressToZipFile( FileInfo zipFile, OperationBase parentOperation )
    {
        this._folder.CompressToZipFile( zipFile, parentOperation: parentOperation );
    }

    /// <summary>
    /// Deletes the folder and its content.
    /// </summary>
    /// <param name="parentOperation">
    /// The parent operation.
    /// </param>
    public void Delete( OperationBase parentOperation )
    {
        this._folder.Delete( true, false, parentOperation );
    }

    /// <summary>
    /// Gets a working folder object that's possibly configured for the application common data folder (if running as a service).
    /// </summary>
    /// <param name="subFolderName">
    /// A sub-folder within the common application folder.
    /// </param>
    /// <returns>
    /// A <see cref="WorkingFolder"/> object.
    /// </returns>
    /// <remarks>
    /// Does not create the working folder.  Use Establish() or CreateOrEmpty() subsequently to ensure existence.
    /// </remarks>
    public static WorkingFolder BuildInCommonApplicationData( string? subFolderName = null )
    {
        var di = FileUtilities.GetCommonApplicationDataFolder( subFolderName );
        // IMPORTANT: Set "common data" flag to ensures that permissions on this working folder are modified
        // if we're running as a service (see <see cref="SetPermissions"/>).
        return new WorkingFolder( di, isInCommonApplicationDataFolder: true );
    }

    /// <summary>
    /// Gets a working folder object for temporary data.
    /// </summary>
    /// <param name="subFolderName">
    /// A sub-folder within the temporary working folder.
    /// </param>
    /// <returns>
    /// A <see cref="WorkingFolder"/> object.
    /// </returns>
    public static WorkingFolder BuildInTemporaryFolder( string? subFolderName = null )
    {
        var di = FileUtilities.GetTemporaryWorkingFolder( subFolderName );
        // IMPORTANT: Set "common data" flag to false since we're not operating in that folder.
        return new WorkingFolder( di, isInCommonApplicationDataFolder: false );
    }

    /// <summary>
    /// Sets the parent folder permissions to allow NETWORK SERVICE to write into it when running as a service.
    /// </summary>
    /// <param name="expectedFiles">Files expected to have permissions changed if required.</param>
    private void SetPermissions( params string[] expectedFiles )
    {
        SecurityIdentifier networkServiceSid = new SecurityIdentifier( WellKnownSidType.NetworkServiceSid, domainSid: null );
        SecurityIdentifier? domainUsersSid   = GetDomainUsersSid();

        DirectorySecurity directorySecurity = this._folder.GetAccessControl();
        FileSystemRights accessRule         = FileSystemRights.Modify;
        InheritanceFlags inheritanceFlags   = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;

        FileSystemAccessRule networkServiceRule = new FileSystemAccessRule( networkServiceSid, accessRule, inheritanceFlags, PropagationFlags.None, AccessControlType.Allow );
        directorySecurity.AddAccessRule( networkServiceRule );

        if ( domainUsersSid != null )
        {
            FileSystemAccessRule domainUsersRule = new FileSystemAccessRule( domainUsersSid, accessRule, inheritanceFlags, PropagationFlags.None, AccessControlType.Allow );
            directorySecurity.AddAccessRule( domainUsersRule );
        }

        this._folder.SetAccessControl( directorySecurity );
        if ( expectedFiles != null && expectedFiles.Length > 0 )
        {
            foreach ( string expectedFile in expectedFiles )
            {
                var info = this._folder.GetFile( expectedFile, null, true );
                info.EnsurePermissionsInherited( refresh: false );
            }
        }
    }

    /// <summary>
    /// Gets the security id for the domain users group of the current user's domain, or null.
    /// </summary>
    /// <returns></returns>
    private static SecurityIdentifier? GetDomainUsersSid()
    {
        SecurityIdentifier? domainUsersSid = null;

        try
        {
            using var currentUser = WindowsIdentity.GetCurrent();
            if ( currentUser != null && currentUser.User != null )
            {
                domainUsersSid = new SecurityIdentifier( WellKnownSidType.AccountDomainUsersSid, currentUser.User.AccountDomainSid );
            }
        }
        catch { }

        return domainUsersSid;
    }

    /// <summary>
    /// The folder.
    /// </summary>
    private readonly DirectoryInfo _folder;

    /// <summary>
    /// Whether the folder in question sits in the common application data folder, or not.
    /// </summary>
    private readonly bool _isInCommonApplicationDataFolder;
}
