/*
 * Collects the folders from a folder search together with the call's EWSCallResult, dropping
 * hidden folders on the way in. A folder is kept when it is not hidden, when the caller passes
 * addHidden, or when FolderUtilities.IgnoreHiddenFolders is false; a dropped folder is written to
 * the audited block if one is given. The list is exposed only through enumeration and Count.
 */
using System.Collections;
using System.Collections.Generic;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices.Folders
{
    public class FindFoldersResult : IEnumerable<Folder>
    {
        public EWSCallResult Result { get; }

        public int Count => mFolders.Count;

        private readonly List<Folder> mFolders;

        private FindFoldersResult(EWSCallResult result, int capacity)
        {
            mFolders = new List<Folder>(capacity);
            Result = result;
        }

        internal FindFoldersResult(EWSCallResult result)
            : this(result, 0)
        { }

        /// <summary>
        /// Marks the result Success and sizes the list to the input count, an upper bound since
        /// hidden folders may be dropped.
        /// </summary>
        internal FindFoldersResult(IList<Folder> folders, bool addHidden, AuditedBlock auditedBlock)
            : this(EWSCallResult.Success, folders.Count)
        {
            AddRange(folders, addHidden, auditedBlock);
        }

        /// <summary>
        /// Copying another result keeps its call result but filters its folders again under this
        /// call's addHidden setting.
        /// </summary>
        internal FindFoldersResult(FindFoldersResult result, bool addHidden, AuditedBlock auditedBlock)
            : this(result.Result, result.Count)
        {
            AddRange(result, addHidden, auditedBlock);
        }

        private bool Add(Folder folder, bool addHidden, AuditedBlock auditedBlock)
        {
            var result = !folder.IsHidden || addHidden || !FolderUtilities.IgnoreHiddenFolders;

            if (result)
            {
                mFolders.Add(folder);
            }
            else if (auditedBlock != null)
            {
                auditedBlock.WriteLine("Ignoring hidden folder '{0}'", folder.DisplayName);
            }

            return result;
        }

        /// <summary>
        /// Returns how many folders were kept. Example: five folders, two of them hidden, addHidden
        /// false and IgnoreHiddenFolders true give 3, plus two log lines when auditedBlock is set.
        /// </summary>
        internal int AddRange(IEnumerable<Folder> folders, bool addHidden, AuditedBlock auditedBlock)
        {
            var result = 0;

            foreach (var f in folders)
            {
                if (Add(f, addHidden, auditedBlock))
                {
                    result++;
                }
            }

            return result;
        }

        #region Interface IEnumerable<Folder> members

        /// <summary>
        /// Enumerates the internal list directly, so calling AddRange while an enumeration is
        /// running makes the List enumerator throw.
        /// </summary>
        IEnumerator<Folder> IEnumerable<Folder>.GetEnumerator()
        {
            return mFolders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mFolders.GetEnumerator();
        }

        #endregion
    }
}
