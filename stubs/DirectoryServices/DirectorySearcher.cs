// Stand-in for System.DirectoryServices.DirectorySearcher, SearchScope, SearchResult, SearchResultCollection,
// ResultPropertyCollection and ResultPropertyValueCollection (the members part 022 calls), over DirectoryServer.cs. As ADSI:
// the search starts at the search root's object, no filter is (objectClass=*), no properties to load loads all, each
// result also has "adspath", SizeLimit 0 is no limit and FindOne gives the first object or null.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace System.DirectoryServices
{
    public enum SearchScope
    {
        Base = 0,
        OneLevel = 1,
        Subtree = 2,
    }

    public class DirectorySearcher : Component
    {
        public DirectorySearcher(DirectoryEntry searchRoot, string filter)
            : this(searchRoot, filter, null, SearchScope.Subtree)
        {
        }

        public DirectorySearcher(DirectoryEntry searchRoot, string filter, string[] propertiesToLoad)
            : this(searchRoot, filter, propertiesToLoad, SearchScope.Subtree)
        {
        }

        public DirectorySearcher(DirectoryEntry searchRoot, string filter, string[] propertiesToLoad, SearchScope scope)
        {
            SearchRoot = searchRoot;
            Filter = filter;
            if (propertiesToLoad != null)
                PropertiesToLoad.AddRange(propertiesToLoad);
            SearchScope = scope;
        }

        public DirectoryEntry SearchRoot { get; set; }

        public string Filter { get; set; }

        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchScope SearchScope { get; set; }

        public int SizeLimit { get; set; }

        /// <summary>
        /// PageSize is kept but never passed to the search, so every result comes back in one
        /// request; the real searcher runs a paged search when it is above zero.
        /// </summary>
        public int PageSize { get; set; }

        public TimeSpan ClientTimeout { get; set; } = TimeSpan.FromSeconds(-1);

        public SearchResult FindOne()
        {
            int sizeLimit = SizeLimit;
            SizeLimit = 1;
            try
            {
                return FindAll().Cast<SearchResult>().FirstOrDefault();
            }
            finally
            {
                SizeLimit = sizeLimit;
            }
        }

        public SearchResultCollection FindAll()
        {
            DirectoryEntry root = SearchRoot ?? new DirectoryEntry("LDAP://");
            using (DirectoryServer server = root.Open())
            {
                string[] properties = PropertiesToLoad.Cast<string>().ToArray();
                var found = server.Search(root.DistinguishedName, (int)SearchScope, Filter, properties, SizeLimit,
                    ClientTimeout > TimeSpan.Zero ? ClientTimeout : (TimeSpan?)null);
                return new SearchResultCollection(found.Select(result => new SearchResult(root.Parsed.For(result.Key), result.Value)).ToList());
            }
        }
    }

    public class SearchResult
    {
        internal SearchResult(string path, Dictionary<string, List<object>> properties)
        {
            Path = path;
            properties["adspath"] = new List<object> { path };
            Properties = new ResultPropertyCollection(properties);
        }

        public string Path { get; }

        public ResultPropertyCollection Properties { get; }

        public DirectoryEntry GetDirectoryEntry() => new DirectoryEntry(Path);
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal SearchResultCollection(List<SearchResult> results)
        {
            InnerList.AddRange(results);
        }

        public SearchResult this[int index] => (SearchResult)InnerList[index];

        /// <summary>
        /// Results are already held in a plain list, so Dispose frees nothing here; the real
        /// collection releases its native search handle.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, List<object>> _properties;

        internal ResultPropertyCollection(Dictionary<string, List<object>> properties)
        {
            _properties = properties;
        }

        public ResultPropertyValueCollection this[string name] =>
            new ResultPropertyValueCollection(_properties.TryGetValue(name, out var values) ? values : new List<object>());

        public bool Contains(string propertyName) => _properties.ContainsKey(propertyName);
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(List<object> values)
        {
            InnerList.AddRange(values);
        }

        public object this[int index] => InnerList[index];

        public void CopyTo(object[] values, int index) => InnerList.CopyTo(values, index);
    }
}
