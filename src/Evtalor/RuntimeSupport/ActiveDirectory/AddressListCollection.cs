/*
 * A List<AddressList> that also records how it was filled. PopulateErrorCount counts entries that
 * failed to build, and CancelledDuringPopulate marks a fill that was cancelled, which also empties
 * the collection. It can be built from existing lists or directly from search results, and it can
 * merge another collection while carrying that collection's cancellation across. It also sorts its
 * lists, finds one by distinguished name, and filters out child lists or public-folder lists.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory {
    public class AddressListCollection : List < AddressList > {
        #region Constructors

        internal AddressListCollection ()
            : base () {
            this.PopulateErrorCount = 0;
            this.CancelledDuringPopulate = false;
        }

        private AddressListCollection ( int capacity )
            : base ( capacity ) {
            this.PopulateErrorCount = 0;
            this.CancelledDuringPopulate = false;
        }

        public AddressListCollection ( AddressList list )
            : this ( 1 ) {
            this.Add ( list );
        }

        internal AddressListCollection ( IEnumerable < AddressList > collection , int capacity )
            : this ( capacity ) {
            this.AddRange ( collection );
        }

        /// <summary>
        /// Each result becomes an AddressList. A failure increments PopulateErrorCount, is logged,
        /// and the loop moves on to the next result.
        /// </summary>
        internal AddressListCollection ( SearchResultCollection results , ProgressTracker progress , AuditedBlock auditedBlock )
            : this () {
            foreach ( SearchResult result in results ) {
                try {
                    AddressList list = new AddressList ( result );
                    this.Add ( list );

                    progress?.IncrementObjectsCompleted ();

                    auditedBlock?.WriteLine ( "Found address list '{0}' ({1})" , list.DisplayOrCommonName , list.DistinguishedName );
                }
                catch ( Exception exc ) {
                    this.PopulateErrorCount++;

                    if ( auditedBlock != null ) {
                        ApplicationLog.WriteFrameworkException ( exc , auditedBlock.Operation );
                    }
                    else {
                        ApplicationLog.WriteFrameworkException ( exc );
                    }
                }

                //
                // auto-cancel here only for better performance
                //
                if ( this.Count % 100 == 0 ) {
                    bool cancelQuery = ActiveDirectoryUtilities.ShouldCancelQuery ( ActiveDirectoryCancellableQuery.PopulatingObjectCollection , progress );
                    if ( cancelQuery ) {
                        auditedBlock?.WriteLine ( "WARNING: Populating this collection has been cancelled; it will be cleared and the 'CancelledDuringPopulate' property set to true" );

                        // SetPopulateErrorCount(-1) sets CancelledDuringPopulate and resets the
                        // error count to 0.
                        this.Clear ();
                        this.SetPopulateErrorCount ( -1 );
                        break;
                    }
                }
            }
        }
        #endregion

        #region Public properties

        public int PopulateErrorCount { get; private set; }

        public bool CancelledDuringPopulate { get; private set; }
        #endregion

        #region Internal methods

        /// <summary>
        /// A cancelled source cancels this collection too: it is cleared and flagged. Once this
        /// collection is cancelled, later merges add nothing. Otherwise the lists are appended and
        /// the error counts are summed, so 2 plus 3 gives 5.
        /// </summary>
        internal void AddRange ( AddressListCollection addressLists ) {
            if ( addressLists.CancelledDuringPopulate ) {
                this.Clear ();
                this.SetPopulateErrorCount ( -1 );
            }
            else if ( !this.CancelledDuringPopulate ) {
                base.AddRange ( addressLists );
                this.PopulateErrorCount += addressLists.PopulateErrorCount;
            }
        }
        #endregion

        #region Public methods

        public AddressList FindByDistinguishedName ( string distinguishedName ) {
            return this.Find ( delegate ( AddressList x ) { return string.Equals ( distinguishedName , x.DistinguishedName , StringComparison.OrdinalIgnoreCase ); } );
        }
        #endregion

        #region Private methods

        /// <summary>
        /// A value of 0 or more sets the count directly. A value of -1 means cancelled: the count
        /// drops to 0 and the flag is set. Any other negative value changes nothing.
        /// </summary>
        internal void SetPopulateErrorCount ( int errorCount ) {
            if ( errorCount >= 0 ) {
                this.PopulateErrorCount = errorCount;
            }
            else if ( errorCount == -1 ) {
                this.PopulateErrorCount = 0;
                this.CancelledDuringPopulate = true;
            }
        }

        public void SortAlphabetically () {
            // string.Compare with two arguments compares culture-sensitively and case-sensitively.
            this.Sort ( delegate ( AddressList x , AddressList y ) { return string.Compare ( x.DisplayOrCommonName , y.DisplayOrCommonName ); } );
        }

        /// <summary>
        /// Returns a new collection whose error count and cancelled flag start at 0 and false.
        /// </summary>
        public AddressListCollection Filter ( bool removeChildLists , bool removePublicFolderLists ) {
            AddressListCollection filteredList = new AddressListCollection ();
            foreach ( AddressList list in this ) {
                if ( ShouldIncludeAddressList ( list , removeChildLists , removePublicFolderLists ) ) {
                    filteredList.Add ( list );
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Removing child lists keeps only lists whose IsTopLevel is True, so Unknown lists are
        /// dropped. Removing public-folder lists drops only True, so Unknown lists are kept.
        /// IsTopLevel may query the directory for every candidate that has no cached answer yet.
        /// </summary>
        private static bool ShouldIncludeAddressList ( AddressList candidate , bool removeChildLists , bool removePublicFolderLists ) {
            bool shouldInclude = true;

            if ( shouldInclude ) {
                if ( removeChildLists ) {
                    shouldInclude = candidate.IsTopLevel () == TripleState.True;
                }
            }

            if ( shouldInclude ) {
                if ( removePublicFolderLists ) {
                    shouldInclude = candidate.ContainsPublicFolders () != TripleState.True;
                }
            }

            return shouldInclude;
        }
        #endregion
    }
}
