using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Mail;
using HtmlAgilityPack;

namespace Evtalor.Common.Signatures.Injection
{
    /// <summary>
    /// Works out a sender address from the text of an HTML node, pairing an original address (text
    /// starting "E ") with one looked up from a display name in the table below.
    /// </summary>
    public class EmailAddressFromNameResolver
    {
        /// <summary>
        /// Keys are matched ignoring case. A value holding "@" is a complete address; otherwise it
        /// is a local part that needs a domain appended.
        /// </summary>
        internal static readonly IDictionary<string, string> EmailAddressLookup =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // Test company users:
            { "Adrian Bell", "adb" },
            { "Bertram Ashford", "bea" },
            { "Daniel Quill", "daq" },
            { "Horace Jenner", "hoj" },
            { "Jasper Ellis", "jae" },
            { "Jonas Marsh", "jom" },
            { "Karen Carter", "kac" },
            { "Stella Stone", "sts" },
            { "Toby Brook", "tob" },
            // Microsoft 365 demo users:
            { "Adele Vance", "AdeleV" },
            { "Alex Wilber", "AlexW" },
            { "Diego Siciliani", "DiegoS" },
            { "Grady Archie", "GradyA" },
            { "Henrietta Mueller", "HenriettaM" },
            { "Isaiah Langer", "IsaiahL" },
            { "Johanna Lorenz", "JohannaL" },
            { "Joni Sherman", "JoniS" },
            { "Lee Gu", "LeeG" },
            { "Lidia Holloway", "LidiaH" },
            { "Lynne Robbins", "LynneR" },
            { "Megan Bowen", "MeganB" },
            { "Miriam Graham", "MiriamG" },
            { "Nestor Wilke", "NestorW" },
            { "Patti Fernandez", "PattiF" },
            { "Pradeep Gupta", "PradeepG" },
            // Test domain users:
            { "Angelina Jolie", "aj@sampleco.example" },
            { "Jennifer Lawrence", "jl@sampleco.example" },
            { "Julia Roberts", "jr@sampleco.example" },
            { "Morgan Freeman", "mf@sampleco.example" },
            { "Tom Cruise", "tc@sampleco.example" },
            { "Tom Hanks", "th@sampleco.example" },
            { "Will Smith", "ws@sampleco.example" }
        };

        private readonly IEnumerable<string> _nodeText;
        private MailAddress? _original = null;
        private MailAddress? _resolved = null;

        public EmailAddressFromNameResolver(HtmlNode node, EmailHtmlBodySource source)
        {
            // The query is deferred, so the descendants are enumerated again on every call to
            // TryResolveEmailAddress.
            _nodeText = node.GetDescendants(source)
                .Select(n => n.GetDecodedText(source))
                .OfType<string>();
        }

        public MailAddress? OriginalEmailAddress => _original;

        public MailAddress? ResolvedEmailAddress => _resolved;

        /// <summary>
        /// Both addresses are non-null only when this returns true.
        /// </summary>
        [MemberNotNullWhen(true, nameof(OriginalEmailAddress))]
        [MemberNotNullWhen(true, nameof(ResolvedEmailAddress))]
        public bool TryResolveEmailAddress(string? domain, OperationBase? parentOperation = null)
        {
            bool returnValue = false;
            using var operation = parentOperation.BuildChild<InjectionOperation>(nameof(EmailAddressFromNameResolver), nameof(TryResolveEmailAddress));

            // Results from an earlier call are cleared so a failed attempt never leaves stale
            // addresses behind.
            _original = null;
            _resolved = null;

            foreach (var innerText in _nodeText)
            {
                var text = innerText.Trim();
                if (text.Length == 0) continue;

                if (EmailAddressLookup.TryGetValue(text, out var localPart))
                {
                    // The text matches a well-known user:
                    if (localPart.Contains("@"))
                    {
                        // The local part is actually a complete email address, so we can use it as is:
                        var lookupAddress = new MailAddress(localPart, text);
                        // A null domain never matches here, so a full lookup address is accepted
                        // only when its host equals the given domain.
                        if (lookupAddress.Host.Equals(domain, StringComparison.OrdinalIgnoreCase))
                        {
                            // The domain matches, so we found our resolved email address:
                            _resolved = lookupAddress;
                            operation.Verbose("Resolved text {DisplayText} to email address {ResolvedEmailAddress} (domains match)", text, _resolved.Address);
                        }
                        else
                        {
                            // The domain doesn't match, so the lookup address is invalid, and we won't be replacing the original address:
                            operation.Verbose("Text {DisplayText} was resolved to email address {ResolvedEmailAddress} but does not match domain {Domain}", text, lookupAddress.Address, domain);
                            // Clearing the original and stopping means the method returns false
                            // even if an original address was found earlier in the text.
                            _original = null; // since this is probably an older version of this person's original email address
                            break;
                        }
                    }
                    else if (domain is not null)
                    {
                        // The local part needs its domain inferring, which we can only do if we have the original email address of the user:
                        _resolved = new MailAddress($"{localPart}@{domain}", text);
                        operation.Verbose("Resolved text {DisplayText} to email address {ResolvedEmailAddress} (domain inferred)", text, _resolved.Address);
                    }
                }
                else if (text.StartsWith("E "))
                {
                    // Looks like a (well-formed) original email address:
                    var email = text.Substring(2).TrimStart();
                    // MailAddress throws FormatException if the text after "E " is not a valid
                    // address; such text is skipped.
                    try
                    {
                        _original = new MailAddress(email);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    operation.Verbose("Found original email address {OriginalEmailAddress}", _original.Address);
                }

                // The two addresses can come from different text nodes in either order, so the
                // check runs after every node and stops as soon as both are set.
                if (_original is not null && _resolved is not null)
                {
                    // We found everything we need:
                    returnValue = true;
                    break;
                }
            }

            if (!returnValue)
            {
                operation.Verbose("Unable to resolve an email address from the node text");
            }
            return returnValue;
        }
    }
}
