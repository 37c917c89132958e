/*
 * Holds the set of injection rules loaded from a data reader or from XML, sending rules that fail
 * IsValid to a separate ignored list instead of the collection. It gives copies sorted by name or
 * by Ordinal, writes the rules back as XML and turns them into concrete IInjectionRule objects.
 * The default rule is placed after the others: EnsureDefaultRule appends it at Count + 1, and
 * AddAndSave gives each new rule the default's ordinal and moves the default up by one. When the
 * rules come from a file, its last write time is kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;

using Evtalor.Common;
using Evtalor.Common.Signatures.Injection;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class SignatureInjectionRuleCollection : DataObjectCollectionBase<SignatureInjectionRule, Int32>
    {
        public static class Constants
        {
            public const String DEFAULT_FILE_NAME = "rules.xml";

            internal const String XML_ELEMENT_NAME_ROOT = "Rules";
        }

        // *************
        // ** Members **
        // *************
        private readonly List<SignatureInjectionRule> mIgnoredRules = new List<SignatureInjectionRule>();
        /// <summary>
        /// UTC last write time of the source file, or null when the collection was not built from a
        /// file.
        /// </summary>
        private readonly DateTime? mFileTimeStampUtc;

        // ******************
        // ** Constructors **
        // ******************
        internal SignatureInjectionRuleCollection()
        {
            mFileTimeStampUtc = null;
        }

        /// <summary>
        /// A null source leaves the timestamp null, the same as the parameterless constructor.
        /// </summary>
        internal SignatureInjectionRuleCollection(FileInfo source)
            : this()
        {
            if (source != null)
            {
                mFileTimeStampUtc = source.LastWriteTimeUtc;
            }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Object is added to collection; no further action is required.")]
        internal SignatureInjectionRuleCollection(IDataReader reader)
            : this()
        {
            // Consumes the reader to its end, one rule per row; rows that fail validation go to
            // the ignored list rather than being dropped.
            while (reader.Read())
            {
                var rule = new SignatureInjectionRule(reader);

                if (rule.IsValid() == true)
                {
                    ProtectedAdd(rule);
                }
                else
                {
                    AddIgnored(rule);
                }
            }
        }

        // **************
        // ** Methods  **
        // **************
        #region Regular Methods
        public List<SignatureInjectionRule> GetAlphabeticalList()
        {
            // Sorts a copy, so the collection's own order is untouched; string CompareTo is a
            // culture-sensitive comparison.
            var results = new List<SignatureInjectionRule>(mItems);
            results.Sort((x, y) =>
                         x.Name.CompareTo(y.Name));

            return results;
        }

        public List<SignatureInjectionRule> GetOrderedList()
        {
            // List.Sort is not stable, so rules that share an Ordinal can come back in any
            // relative order.
            var results = new List<SignatureInjectionRule>(mItems);
            // Sorted by Ordinal, the order in which rules are applied.
            results.Sort((x,
                          y) => x.Ordinal.CompareTo(y.Ordinal));

            return results;
        }

        /// <summary>
        /// Writes a Rules element with each rule's own serialisation inside, passing the limited
        /// flag through unchanged.
        /// </summary>
        public void Serialise(XmlWriter writer, Boolean limited)
        {
            Guard.NotNull(nameof(writer), writer);

            writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);

            foreach (var rule in this)
            {
                rule.Serialise(writer, limited);
            }

            writer.WriteEndElement();
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Object is added to collection; no further action is required.")]
        public static SignatureInjectionRuleCollection Deserialise(XmlReader reader,
                                                                   FileInfo source = null)
        {
            Guard.NotNull(nameof(reader), reader);

            var collection = new SignatureInjectionRuleCollection(source);

            // An empty Rules element has no end tag to look for, so Skip steps past it and the
            // collection comes back empty.
            if (reader.IsEmptyElement == true)
            {
                reader.Skip();
            }
            else
            {
                // The child depth, one below the Rules element, marks its end: the loop stops
                // once the reader climbs back above that depth, and other sibling elements are
                // stepped over.
                var depth = reader.Depth + 1;
                var couldRead = reader.Read();

                // With well-formed input the loop ends on the Rules end tag, because that node
                // sits one level above the children.
                while (couldRead == true && reader.Depth >= depth)
                {
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == SignatureInjectionRule.Constants.XML_ELEMENT_NAME_ROOT)
                    {
                        var rule = SignatureInjectionRule.Deserialise(reader);

                        // Rules that fail IsValid go to the ignored list, so GetIgnored can report
                        // what was left out.
                        if (rule.IsValid() == true)
                        {
                            collection.Add(rule);
                        }
                        else
                        {
                            collection.AddIgnored(rule);
                        }
                    }

                    couldRead = reader.Read();
                }
            }

            return collection;
        }

        public IReadOnlyList<IInjectionRule> BuildConcreteRules()
        {
            var rules = new List<IInjectionRule>(Count);

            foreach (var ruleAsIInjectionRule in this)
            {
                var concreteRule = ruleAsIInjectionRule.BuildConcreteRule();

                // A null from BuildConcreteRule leaves that rule out, so the result can be shorter
                // than Count.
                if (concreteRule != null)
                {
                    rules.Add(concreteRule);
                }
            }

            return rules.AsReadOnly();
        }

        /// <summary>
        /// Adds the default rule only when none exists; with 4 rules it gets Ordinal 5. The rule is
        /// added to the collection but not saved.
        /// </summary>
        public void EnsureDefaultRule(bool active = false)
        {
            if (HasDefaultRule == false)
            {
                var defaultRule = SignatureInjectionRule.BuildDefault(active);

                defaultRule.Ordinal = Count + 1;

                Add(defaultRule);
            }
        }

        public SignatureInjectionRule FindDefaultRule()
        {
            return this.FirstOrDefault(c => c.IsDefaultRule);
        }

        /// <summary>
        /// Wraps and saves each standard rule that has match-and-replace options, unless a matching
        /// rule already exists. A failed save does not stop the loop, and the method returns false
        /// if any save failed.
        /// </summary>
        internal bool AddStandardRules(Boolean includeNormal, Boolean includeDirectReplacement, Store store)
        {
            var success = true;
            var builderOptions = BuildStandardRulesOptions.None;

            if (includeNormal == true)
            {
                builderOptions |= BuildStandardRulesOptions.Normal;
            }
            if (includeDirectReplacement == true)
            {
                builderOptions |= BuildStandardRulesOptions.DirectReplacement;
            }

            var rules = InjectionHelper.BuildStandardRules(builderOptions);

            foreach (var rule in rules)
            {
                var options = rule.GetMatchAndReplaceInjectionOptions();

                if (options != null && FindMatching(options) == null)
                {
                    var wrapper = new SignatureInjectionRule(rule.Name, options)
                                  {
                                      Description = "Default rule for " + rule.Name,
                                      Active = true
                                  };

                    success &= AddAndSave(wrapper, store);
                }
            }

            return success;
        }

        /// <summary>
        /// Both saves run even if the first one fails; the result is true only when every save
        /// succeeded.
        /// </summary>
        internal bool AddAndSave(SignatureInjectionRule rule, Store store)
        {
            var success = true;
            var defaultRule = FindDefaultRule();

            if (defaultRule != null)
            {
                // The post-increment gives the new rule the default's old ordinal and moves the
                // default up one: with the default at 5, the new rule gets 5 and the default 6,
                // and the default is saved first.
                rule.Ordinal = defaultRule.Ordinal++;
                success &= store.SaveSignatureInjectionRule(defaultRule);
            }
            else
            {
                // Count is read before the add, so with 3 rules the new rule gets 4.
                rule.Ordinal = Count + 1;
            }

            ProtectedAdd(rule);
            success &= store.SaveSignatureInjectionRule(rule);

            return success;
        }

        /// <summary>
        /// A rule matches only if its Method is Normal, its DirectReplacement equals the options'
        /// flag and its text equals TextToMatch ignoring case; returns the first match, or null.
        /// </summary>
        private SignatureInjectionRule FindMatching(MatchAndReplaceInjectionOptions options)
        {
            return this.Where(r => r.Method == InjectionMethod.Normal)
                       .Where(r => r.DirectReplacement == options.DirectReplacement)
                       .FirstOrDefault(r => r.TextToReplace.Equals(options.TextToMatch, StringComparison.OrdinalIgnoreCase));
        }

        private void AddIgnored(SignatureInjectionRule rule)
        {
            mIgnoredRules.Add(rule);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored ignored list.
        /// </summary>
        public List<SignatureInjectionRule> GetIgnored()
        {
            return new List<SignatureInjectionRule>(mIgnoredRules);
        }

        #endregion Regular Methods

        // *************************
        // ** Regular Properties  **
        // *************************
        #region Regular Properties

        public bool HasDefaultRule => this.Any(c => c.IsDefaultRule);

        public DateTime? FileTimeStampUtc => mFileTimeStampUtc;
        #endregion Regular Properties
    }
}
