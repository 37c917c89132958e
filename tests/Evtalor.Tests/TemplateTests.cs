using System.Collections.Generic;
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
        private sealed class TestOperation : OperationBase
        {
            internal TestOperation() : base("TemplateTests", "Parse") { }

            protected override string NamespaceName => "Evtalor.Tests";
        }

        /// <summary>User data as a fixed table of field values.</summary>
        private sealed class FixedValues : IFieldValueResolver
        {
            private sealed class FieldValue : IResolvedFieldValue
            {
                public string Name { get; set; }
                public bool WasMatched { get; set; }
                public string Value { get; set; }
                public bool DisableEncoding => false;
            }

            private readonly Dictionary<string, string> _values;

            internal FixedValues(Dictionary<string, string> values) => _values = values;

            public IResolvedFieldValue ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation) =>
                new FieldValue { Name = name, WasMatched = _values.TryGetValue(name.ToUpperInvariant(), out string v), Value = v };

            public bool NormaliseWhitespace => false;
            public bool TrimFieldValues => false;
            public ResolvedFieldCollection GetResolvedFields() => new ResolvedFieldCollection();
            public IReadOnlyCollection<string> GetErrors() => new string[0];
        }

        [Fact]
        public void FieldsModifiersAndConditionalsAreResolvedForAUser()
        {
            var values = new FixedValues(new Dictionary<string, string>
            {
                ["FIRSTNAME"] = "Ann", ["LASTNAME"] = "SMITH", ["TITLE"] = "sales manager", ["COMPANY"] = "Acme Ltd",
                ["FAX"] = "", ["PHONE"] = "123", ["MOBILE"] = ""
            });
            var resolver = new TemplateFieldResolver(values);
            const string template = "{FIRSTNAME:U} {LASTNAME:L} {TITLE:T}|{COMPANY:R(\"^Ltd\",\"Limited\")}|" +
                "{$if TITLE = \"Sales Manager\" $and COMPANY}A{$else}B{$}|{$ifno FAX}nofax{$}|{$if MOBILE $or PHONE}call{$}|{UNKNOWN}";

            ParsedTemplate parsed = new TemplateParser(ParseEngine.Classic, template, false).WithResolver(resolver).Parse(new TestOperation());

            Assert.Equal("ANN smith Sales Manager|Acme Limited|A|nofax|call|{UNKNOWN}", parsed.Content);
            Assert.Contains(((IFieldValueResolver)resolver).GetErrors(), e => e.Contains("UNKNOWN"));
        }

        [Fact]
        public void ClassicTemplateIsConvertedToScriban()
        {
            ParsedTemplate parsed = new TemplateParser(ParseEngine.ConvertToScriban, "{FIRSTNAME} {LASTNAME:U}{$if MOBILE}m{$else}x{$}{BOGUS}", false)
                .Parse(new TestOperation());

            Assert.Equal("{{FirstName}} {{LastName | string.upcase}}{{if Mobile}}m{{else}}x{{end}}{{BOGUS}}", parsed.Content);
            Assert.Contains(parsed.Resolver.GetErrors(), e => e.StartsWith("BOGUS"));
        }
    }
}
