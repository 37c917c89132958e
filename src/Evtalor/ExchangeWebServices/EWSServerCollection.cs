/*
 * Holds an ordered list of EWS servers for a mailbox, where the first entry is the primary.
 * Alongside it, the class keeps a running log of human-readable discovery steps and the raw
 * discovery results. Servers arrive through Add, AddFromResult, AddRange or AddOffice365, and each
 * of these can append a step message. The result-based flags such as HasAuthenticationError read
 * only the stored results, never the servers. The collection can be written to XML and read back,
 * but only the servers are stored; steps, results and the redirect flag are lost, so a
 * deserialised or cached collection reports no errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using static Evtalor.RuntimeSupport.XmlSerialisationUtilities;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.ExchangeWebServices
{
    public class EWSServerCollection : IEnumerable<EWSServer>
    {
        #region Private fields

        /// <summary>
        /// Order matters: index 0 is what GetPrimary returns and SetPrimary moves entries to.
        /// </summary>
        private readonly List<EWSServer> mServers;
        private readonly List<GetEWSServerResult> mResults = new List<GetEWSServerResult>();
        private readonly List<string> mStepsTaken = new List<string>();

        #endregion
        #region private constructor

        internal EWSServerCollection()
        {
            mServers = new List<EWSServer>();
        }

        /// <summary>
        /// Copies the servers, and the steps and results only when useState is true.
        /// WasRedirectedToOffice365 is not copied in either case.
        /// </summary>
        internal EWSServerCollection(EWSServerCollection collection, bool useState)
        {
            mServers = new List<EWSServer>(collection);
            if (useState)
            {
                AddStepsTakenFrom(collection);
                AddResultsFrom(collection);
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Appends to the end, so the new server never becomes primary unless SetPrimary is called.
        /// stepTaken only selects which log message, if any, is recorded. For example, CASVersion
        /// "15.1" logs "Found EWS server 'url' v15.1", "V15" is kept as is, and a blank version
        /// logs "(Unknown Version)".
        /// </summary>
        internal void Add(EWSServer server, AddServerStepTaken stepTaken)
        {
            mServers.Add(server);
            if (stepTaken != AddServerStepTaken.NoStepTaken)
            {
                var resolvedUrl = server.ResolvedUrl;
                if (stepTaken == AddServerStepTaken.AsStepTakenDefault)
                {
                    AddStepTaken($"Using default EWS server '{resolvedUrl}'");
                }
                else if (stepTaken == AddServerStepTaken.AsStepTakenFixed)
                {
                    AddStepTaken($"Using fixed EWS server '{resolvedUrl}'");
                }
                else
                {
                    var version = server.CASVersion;
                    if (version.IsNullOrWhiteSpace())
                    {
                        version = "(Unknown Version)";
                    }
                    else if (!version.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                    {
                        version = "v" + version;
                    }
                    AddStepTaken($"Found EWS server '{resolvedUrl}' {version}");
                }
            }
        }

        /// <summary>
        /// Every non-null result is kept, even one with no server, so the error flags can see
        /// failed attempts. The return value is true only when a server was added; a null result is
        /// ignored and returns false.
        /// </summary>
        internal bool AddFromResult(GetEWSServerResult result)
        {
            bool addServer = false;
            if (result != null)
            {
                mResults.Add(result);
                if (result.Server != null)
                {
                    Add(result.Server, AddServerStepTaken.AsStepTaken);
                    addServer = true;
                }
                else if (!result.ErrorMessage.IsNullOrWhiteSpace())
                {
                    AddStepTaken(result.ErrorMessage);
                }
            }

            return addServer;
        }

        /// <summary>
        /// The redirect flag is OR-ed, so once any merged collection was redirected, this one stays
        /// marked.
        /// </summary>
        internal void AddRange(EWSServerCollection collection)
        {
            if (collection != null)
            {
                mServers.AddRange(collection);
                AddStepsTakenFrom(collection);
                AddResultsFrom(collection);
                WasRedirectedToOffice365 |= collection.WasRedirectedToOffice365;
            }
        }

        /// <summary>
        /// Uses NoStepTaken, so the Office 365 server leaves no entry in the step log and is
        /// appended after any existing servers.
        /// </summary>
        internal void AddOffice365(string emailAddress, bool wasRedirected)
        {
            var office365 = Office365Settings.BuildServer(emailAddress, null);
            Add(office365, AddServerStepTaken.NoStepTaken);
            WasRedirectedToOffice365 |= wasRedirected;
        }

        internal void Clear()
        {
            mServers.Clear();
            mResults.Clear();
            mStepsTaken.Clear();
            WasRedirectedToOffice365 = false;
        }

        internal EWSServer GetPrimary()
        {
            return mServers.FirstOrDefault();
        }

        /// <summary>
        /// If the server is at index 0 it is already primary, and if it is absent IndexOf returns
        /// -1; either way nothing changes. For [A, B, C], SetPrimary(C) gives [C, A, B].
        /// </summary>
        internal void SetPrimary(EWSServer server)
        {
            int rank = mServers.IndexOf(server);
            if (rank >= 1)
            {
                mServers.RemoveAt(rank);
                mServers.Insert(0, server);
            }
        }

        #endregion

        #region Private methods
        private IReadOnlyCollection<GetEWSServerResult> GetResults()
        {
            return mResults.AsReadOnly();
        }

        private void AddResultsFrom(EWSServerCollection collection)
        {
            var results = collection.GetResults();
            if (!results.IsNullOrEmpty())
            {
                mResults.AddRange(results);
            }
        }

        public IReadOnlyCollection<string> GetStepsTaken()
        {
            return mStepsTaken.AsReadOnly();
        }

        /// <summary>
        /// Without args the step is stored as written, so URLs and error texts containing braces
        /// are never run through string.Format. With args, a malformed placeholder makes
        /// string.Format throw.
        /// </summary>
        internal void AddStepTaken(string step, params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                string message = string.Format(step, args);
                mStepsTaken.Add(message);
            }
            else
            {
                mStepsTaken.Add(step);
            }
        }

        private void AddStepsTakenFrom(EWSServerCollection collection)
        {
            var steps = collection.GetStepsTaken();
            if (!steps.IsNullOrEmpty())
            {
                mStepsTaken.AddRange(steps);
            }
        }

        /// <summary>
        /// A cache is stale when it is more than 14 days old, or when any server reports itself
        /// stale against the user's identities. For example, an entry cached 15 days ago fails the
        /// first test, and the identity check is then skipped. With no user, only the age test
        /// applies.
        /// </summary>
        public bool IsStale(ADUser user, DateTime whenCachedUtc, AuditedBlock reportTo = null)
        {
            bool isStale = false;

            if (!isStale)
            {
                var age = (DateTime.UtcNow - whenCachedUtc);
                isStale = age.TotalDays > 14;
                if (isStale)
                {
                    reportTo?.WriteLine("WARNING: The server(s) were cached more than 14 days ago and are now stale (age = {0}); the cached servers will be disregarded", age);
                }
            }

            if (!isStale && user != null)
            {
                var identities = user.GetIdentities(includeUserPrincipalName: true, includeEmailAddresses: true);
                isStale = mServers.Any(c => c.IsStale(identities));
                if (isStale)
                {
                    reportTo?.WriteLine("WARNING: The cached server(s) contained one or more stale servers; the cached servers will be disregarded");
                }
            }

            return isStale;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Credentials are left out by default. Each server writes its own element, in list order,
        /// so the primary is read back first.
        /// </summary>
        public string Serialise(bool omitDeclaration = false, bool omitCredentials = true)
        {
            StringBuilder sb = new StringBuilder();

            using (var xw = GetXmlWriter(sb, false, Encoding.Unicode, omitDeclaration))
            {
                xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);

                foreach (EWSServer server in mServers)
                {
                    server.SerialiseTo(xw, Constants.XML_ELEMENT_NAME_EWS_SERVER, omitCredentials);
                }

                xw.WriteEndElement();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null when the reader's current node is not the collection's root element. Empty
        /// or whitespace input is rejected by the guard.
        /// </summary>
        public static EWSServerCollection Deserialise(string xml)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(xml), xml);

            EWSServerCollection results = null;

            using (var xr = GetXmlReaderForString(xml, emptyStringOK: true))
            {
                if (xr.Name == Constants.XML_ELEMENT_NAME_ROOT)
                {
                    results = new EWSServerCollection();

                    // When a server element is found, the loop does not call Read itself; it
                    // continues from wherever EWSServer.Deserialise leaves the reader. Any other
                    // node is skipped with a single Read.
                    bool canRead = xr.Read();
                    while (canRead)
                    {
                        bool readRead = false;
                        if (xr.NodeType == XmlNodeType.Element)
                        {
                            readRead = true;
                            if (xr.Name == Constants.XML_ELEMENT_NAME_EWS_SERVER)
                            {
                                var addr = EWSServer.Deserialise(xr);
                                results.Add(addr, AddServerStepTaken.NoStepTaken);
                            }
                            else
                            {
                                readRead = false;
                            }
                        }

                        if (!readRead)
                        {
                            canRead = xr.Read();
                        }
                    }
                }
            }

            return results;
        }

        #endregion

        #region Public properties

        public int Count
        {
            get
            {
                return mServers.Count;
            }
        }

        public EWSServer this[int index]
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return mServers[index];
            }
        }

        public bool IsEmpty
        {
            get
            {
                return Count == 0;
            }
        }

        public bool HasServers
        {
            get
            {
                return Count > 0;
            }
        }

        /// <summary>
        /// Unlike HasServers, this checks each server's IsRealServer flag, so a non-empty list can
        /// still report false.
        /// </summary>
        public bool HasRealServer
        {
            get
            {
                bool foundRealServer = mServers.Any(c => c.IsRealServer);

                return foundRealServer;
            }
        }

        /// <summary>
        /// This and the two error flags below look only at stored discovery results, so they are
        /// false after Deserialise or a stateless copy.
        /// </summary>
        public bool HasOffice365Result
        {
            get
            {
                bool has365Result = mResults.Any(c => c.IsOffice365);

                return has365Result;
            }
        }

        public bool HasAuthenticationError
        {
            get
            {
                bool foundError = mResults.Any(c => c.AuthenticationFailure);

                return foundError;
            }
        }

        public bool HasOffice365AuthenticationError
        {
            get
            {
                bool foundError = mResults.Any(c => c.IsOffice365 && c.AuthenticationFailure);

                return foundError;
            }
        }

        public bool WasRedirectedToOffice365
        {
            get;
            private set;
        }

        #endregion

        #region IEnumerable implementation

        IEnumerator<EWSServer> IEnumerable<EWSServer>.GetEnumerator()
        {
            return this.mServers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.mServers.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Chooses the message Add logs: none, a found server with its version, a fixed server, or
        /// a default server.
        /// </summary>
        internal enum AddServerStepTaken
        {
            NoStepTaken,
            AsStepTaken,
            AsStepTakenFixed,
            AsStepTakenDefault,
        }

        private static class Constants
        {
            internal const string XML_ELEMENT_NAME_ROOT = "EWSServerCollection";
            internal const string XML_ELEMENT_NAME_EWS_SERVER = "EWSServer";
        }
    }
}
