/*
 * Bundles the result of processing a template: the output text, whether that text is HTML, the
 * resolver that supplied field values, an optional post-processor and any parse exceptions. The
 * two count properties ask the resolver for its resolved fields on every read rather than storing
 * a number, so they reflect the resolver's state at the moment they are read.
 */
using Evtalor.EmailSignatureManager.Shared.Parsing;
using System.Collections.Generic;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class ParsedTemplate
    {
        private readonly IReadOnlyCollection<ParseException> _exceptions;

        internal ParsedTemplate(string content, bool contentIsHtml, IFieldValueResolver resolver, IParserPostProcessor postProcessor = null, ICollection<ParseException> exceptions = null)
        {
            Content = content;
            ContentIsHtml = contentIsHtml;
            Resolver = resolver;
            PostProcessor = postProcessor;

            // A null or empty collection both leave _exceptions null, so callers get null rather
            // than an empty list when nothing failed. A non-empty one is copied into a new list,
            // so later changes to the caller's collection don't show through.
            if (exceptions != null && (exceptions.Count > 0))
            {
                List<ParseException> wrapper = new List<ParseException>(exceptions);
                _exceptions = wrapper.AsReadOnly();
            }
            else
            {
                _exceptions = null;
            }
        }

        public string Content { get; }

        public bool ContentIsHtml { get; }

        public IFieldValueResolver Resolver { get; }

        public int UpdatedFieldsCount
        {
            get
            {
                // This is read afresh from the resolver on each access, and a null collection
                // counts as 0.
                ResolvedFieldCollection collection = Resolver.GetResolvedFields();
                if (collection != null)
                {
                    return collection.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int UpdatedNameFieldsCount
        {
            get
            {
                // This is the same lookup as UpdatedFieldsCount, but it reports only the
                // collection's NameFieldCount.
                var collection = Resolver.GetResolvedFields();
                if (collection != null)
                {
                    return collection.NameFieldCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        public IParserPostProcessor PostProcessor { get; }

        /// <summary>
        /// Exceptions that occurred when parsing the template.
        /// </summary>
        public IReadOnlyCollection<ParseException> Exceptions
        {
            get { return _exceptions; }
        }
    }
}
