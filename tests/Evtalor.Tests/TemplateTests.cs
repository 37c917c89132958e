/*
 * Runs the signature template pipeline end to end: classic field templates are resolved against a
 * fixed in-memory value table, classic syntax is converted to Scriban, Word-generated HTML is
 * cleaned, and signature HTML is prepared for installation into a folder. FixedValues feeds
 * TemplateFieldResolver, which TemplateParser takes through WithResolver before Parse is called.
 * The install test reaches non-public members by name through the Internals helper, and works in a
 * unique temporary folder that it deletes afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Parsing;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// The classic template language through TemplateParser and TemplateFieldResolver.
    /// </summary>
    public class TemplateTests
    {
        /// <summary>User data as a fixed table of field values.</summary>
        private sealed class FixedValues : IFieldValueResolver
        {
            /// <summary>
            /// Plain result holder. DisableEncoding is fixed at false for every value.
            /// </summary>
            private sealed class FieldValue : IResolvedFieldValue
            {
                public string Name { get; set; }
                public bool WasMatched { get; set; }
                public string Value { get; set; }
                public bool DisableEncoding => false;
            }

            /// <summary>
            /// Keys must be upper case, because lookups upper-case the requested name first.
            /// </summary>
            private readonly Dictionary<string, string> _values;

            internal FixedValues(Dictionary<string, string> values) => _values = values;

            /// <summary>
            /// When the upper-cased name is absent, WasMatched is false and Value is null. Names
            /// that differ only in case share one entry.
            /// </summary>
            public IResolvedFieldValue ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation) =>
                new FieldValue { Name = name, WasMatched = _values.TryGetValue(name.ToUpperInvariant(), out string v), Value = v };

            /// <summary>
            /// Reports no whitespace handling, no resolved fields and no errors, so any errors
            /// asserted later are added by TemplateFieldResolver.
            /// </summary>
            public bool NormaliseWhitespace => false;
            public bool TrimFieldValues => false;
            public ResolvedFieldCollection GetResolvedFields() => new ResolvedFieldCollection();
            public IReadOnlyCollection<string> GetErrors() => new string[0];
        }

        [Fact]
        public void FieldsModifiersAndConditionalsAreResolvedForAUser()
        {
            // FAX and MOBILE exist but are blank, and the conditionals below treat them as false.
            var values = new FixedValues(new Dictionary<string, string>
            {
                ["FIRSTNAME"] = "Ann", ["LASTNAME"] = "SMITH", ["TITLE"] = "sales manager", ["COMPANY"] = "Acme Ltd",
                ["FAX"] = "", ["PHONE"] = "123", ["MOBILE"] = ""
            });
            var resolver = new TemplateFieldResolver(values);
            // The expected output shows what each modifier does: U upper-cases, L lower-cases and
            // T title-cases.
            const string template = "{FIRSTNAME:U} {LASTNAME:L} {TITLE:T}|{COMPANY:R(\"^Ltd\",\"Limited\")}|" +
                "{$if TITLE = \"Sales Manager\" $and COMPANY}A{$else}B{$}|{$ifno FAX}nofax{$}|{$if MOBILE $or PHONE}call{$}|{UNKNOWN}";

            ParsedTemplate parsed = new TemplateParser(ParseEngine.Classic, template, false).WithResolver(resolver).Parse(new CoreTests.TestOperation("TemplateTests", "Parse", null));

            // Trace: the TITLE and COMPANY test holds, which gives A. Blank FAX makes $ifno true.
            // MOBILE is blank but PHONE is 123, so $or is true. UNKNOWN has no value and stays in
            // its braces.
            Assert.Equal("ANN smith Sales Manager|Acme Limited|A|nofax|call|{UNKNOWN}", parsed.Content);
            // The unmatched field is recorded as an error even though its text is kept.
            Assert.Contains(((IFieldValueResolver)resolver).GetErrors(), e => e.Contains("UNKNOWN"));
        }

        [Fact]
        public void UnresolvedFieldInsideATrueConditionalIsKept()
        {
            // Only PHONE has a value, which makes the $if condition true.
            var resolver = new TemplateFieldResolver(new FixedValues(new Dictionary<string, string> { ["PHONE"] = "123" }));

            ParsedTemplate parsed = new TemplateParser(ParseEngine.Classic, "{$if PHONE}call {PHONE} {UNKNOWN}{$}", false).WithResolver(resolver)
                .Parse(new CoreTests.TestOperation("TemplateTests", "Parse", null));

            // Inside a true conditional, the unknown field is output unchanged rather than
            // dropped.
            Assert.Equal("call 123 {UNKNOWN}", parsed.Content);
        }

        [Fact]
        public void ClassicTemplateIsConvertedToScriban()
        {
            // No resolver is attached. Conversion rewrites syntax only and does not look up
            // values.
            ParsedTemplate parsed = new TemplateParser(ParseEngine.ConvertToScriban, "{FIRSTNAME} {LASTNAME:U}{$if MOBILE}m{$else}x{$}{BOGUS}", false)
                .Parse(new CoreTests.TestOperation("TemplateTests", "Parse", null));

            // Known names become mixed-case Scriban names, and U becomes a string.upcase pipe.
            // $else and $ become else and end. BOGUS keeps its original spelling and is reported
            // as an error.
            Assert.Equal("{{FirstName}} {{LastName | string.upcase}}{{if Mobile}}m{{else}}x{{end}}{{BOGUS}}", parsed.Content);
            Assert.Contains(parsed.Resolver.GetErrors(), e => e.StartsWith("BOGUS"));
        }

        [Fact]
        public void DesignerHtmlIsCleanedForUseAsASignature()
        {
            const string word = "<!DOCTYPE html><html xmlns:o=\"urn:schemas-microsoft-com:office:office\"><head><meta name=Generator content=\"Microsoft Word 15\">" +
                "<link rel=File-List href=\"x_files/filelist.xml\"></head><body lang=EN-GB><div class=WordSection1><P><STRONG>Ann</STRONG> <EM>Smith</EM><o:p></o:p></P></div></body></html>";

            string clean = new HtmlTransformationEngine(word).Transform(new HtmlTransformationEngineOptions(), new CoreTests.TestOperation("TemplateTests", "Parse", null));

            // Word's doctype, meta, link, namespace, lang and section markup are all removed.
            Assert.DoesNotContain("DOCTYPE", clean);
            Assert.DoesNotContain("Generator", clean);
            Assert.DoesNotContain("File-List", clean);
            Assert.DoesNotContain("xmlns:o", clean);
            Assert.DoesNotContain("lang=", clean);
            Assert.DoesNotContain("o:p", clean);
            Assert.DoesNotContain("WordSection1", clean);
            // Upper-case P, STRONG and EM become p, b and i, and the empty o:p element disappears.
            Assert.Contains("<p><b>Ann</b> <i>Smith</i></p>", clean);
        }

        [Fact]
        public void HtmlIsPreparedForInstallIntoAFolder()
        {
            // The GUID in N format is 32 hex digits, which keeps each run's folder unique.
            string folder = Path.Combine(Path.GetTempPath(), "evtalor-install-" + Guid.NewGuid().ToString("N"));
            // The 40 and 20 given here come back as the width and height in the img assertion
            // below.
            using (var images = new ImageServer(40, 20))
            {
                try
                {
                    string html = "<html><head><meta http-equiv=Content-Type content=\"text/html; charset=Unicode\"></head><body><p>Ann</p><img src=\"" + images.Url + "logo.png\"></body></html>";
                    // Every step: charset, image sizes, local image copies, VML.
                    object options = Enum.ToObject(typeof(SignRuntime).Assembly.GetType("Evtalor.EmailSignatureManager.Shared.Enumerations.ProcessHtmlForInstallOptions"), 15);
                    // Static method, so the instance argument is null.
                    object result = Internals.Call(typeof(SignRuntime), null, "ProcessHtmlForInstall", "Sig", html, new DirectoryInfo(folder), null, options);
                    // Writes filelist.xml into Sig_files, which the last assertion reads.
                    Internals.Call(result.GetType(), result, "WriteFileListFile", Path.Combine(folder, "Sig.htm"));
                    string updated = Internals.Get<string>(result, "Html");

                    // The Unicode charset in the input meta tag is replaced.
                    Assert.Contains("charset=Windows-1252", updated);
                    Assert.Contains("<v:imagedata src=\"Sig_files/logo.png\"", updated);
                    Assert.Contains("<img v:shapes=\"Picture_x0020_1\" width=\"40\" height=\"20\" src=\"Sig_files/logo.png\">", updated);
                    Assert.True(File.Exists(Path.Combine(folder, "Sig_files", "logo.png")));
                    Assert.Contains("logo.png", File.ReadAllText(Path.Combine(folder, "Sig_files", "filelist.xml")));
                }
                finally
                {
                    // Cleanup errors are swallowed so that they cannot hide the test's own
                    // outcome.
                    try { Directory.Delete(folder, true); } catch { }
                }
            }
        }
    }
}
