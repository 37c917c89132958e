/*
 * Carries the outcome of reading XML from a mailbox. The first constructor records only an
 * operation result and leaves Count at -1 and FoundValidIdentifier at Unknown. The second
 * constructor chains to the first with Success and then fills in the match details and the XML.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    internal class ReadXmlFromMailboxResult
    {
        internal ReadXmlFromMailboxResult(EWSOperationResult result, string originalIdentifier)
        {
            this.Result = result;
            this.OriginalIdentifier = originalIdentifier;
            this.Count = -1;
            this.FoundValidIdentifier = TripleState.Unknown;
            this.MatchedIdentifier = null;
            this.Xml = null;
        }

        internal ReadXmlFromMailboxResult(string originalIdentifier, int count, TripleState foundValidIdentifier, string matchedIdentifier, string xml) : this((EWSOperationResult.Success),originalIdentifier)
        {
            this.Count = count;
            this.FoundValidIdentifier = foundValidIdentifier;
            this.MatchedIdentifier = matchedIdentifier;
            this.Xml = xml;
        }

        public EWSOperationResult Result { get; private set; }

        private string OriginalIdentifier { get; set; }

        private int Count { get; set; }

        private TripleState FoundValidIdentifier { get; set; }

        private string MatchedIdentifier { get; set; }

        public string Xml { get; }
        
        /// <summary>
        /// Falls back to the identifier that was searched for when no match was recorded or the
        /// match is blank.
        /// </summary>
        public string ResolvedIdentifier => System.String.IsNullOrWhiteSpace(this.MatchedIdentifier) ? this.OriginalIdentifier : this.MatchedIdentifier;

        /// <summary>
        /// Both conditions are required. A result from the first constructor has Count -1, which is
        /// non-zero, but its FoundValidIdentifier is Unknown, so this is false.
        /// </summary>
        public bool WasOldVersion => (this.Count != 0) && (this.FoundValidIdentifier == TripleState.False);
    }
}
