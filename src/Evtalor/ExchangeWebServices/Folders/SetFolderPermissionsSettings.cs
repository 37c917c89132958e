using System;
using System.Linq;
using Evtalor.ExchangeWebServices.Enumerations;
using Independentsoft.Exchange;
using Rebex;
using Folder = Independentsoft.Exchange.Folder;

namespace Evtalor.ExchangeWebServices.Folders
{
    /// <summary>
    /// Describes options used when performing the SetFolderPermissions call
    /// </summary>
    public class SetFolderPermissionsSettings
    {
        /// <summary>
        /// Paging is off by default. PageSize starts at 100 and matters only when ApplyInPages is
        /// set to true.
        /// </summary>
        internal SetFolderPermissionsSettings()
        {
            Object = null;
            ApplyInPages = false;
            PageSize = 100;
        }

        /// <summary>
        /// Creates a new settings object for use in SetFolderPermissions calls
        /// </summary>
        /// <param name="obj">The mailbox to select folders from. Can be any EWS object, e.g., User, SharedFolderRoot. Ignored for delegate folders</param>
        public SetFolderPermissionsSettings(IEWSObject obj) : this()
        {
            // Object has no setter, so this is the only place it can be given a value. The
            // internal constructor leaves it null, which is the state delegate folders need.
            Object = obj;
        }

        /// <summary>
        /// Gets the object to select folders from. Can be any type of EWS object, e.g., users or mailboxes, via the <see cref="IEWSObject"/> interface.
        /// Be sure to set this to null for delegate folders, otherwise the SetFolderPermissions call can fail
        /// </summary>
        public IEWSObject Object { get; }

        /// <summary>
        /// Whether to obey system-wide EWS subfolder paging. This cannot be used against folders of the default folder type DelegatePublicFolder
        /// </summary>
        public bool ApplyInPages { get; set; }

        /// <summary>
        /// The maximum number of folders to retrieve in a single call when using paging. Only used when ApplyInPages is true
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// Get or set a custom tag object that you may use for your own purposes, as required
        /// </summary>
        public Object Tag { get; set; }
    }
}
