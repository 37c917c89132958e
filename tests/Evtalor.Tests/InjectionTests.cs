/*
 * Runs the signature injection engine on sample bodies and checks which rule matched, where the
 * signature was placed and what the result flags say. InjectHtml builds the standard rules with
 * the Signature365Default option, joins them with the one SignatureDefinition into an HTML engine,
 * and injects into a body parsed with default HtmlParseOptions. The plain-text test builds its own
 * engine with BuildForPlainText. The nesting test calls only the HTML parser and never reaches the
 * engine.
 */
using System;
using Evtalor.Common.Signatures.Injection;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// Part 009: signature injection through the engine's own entry, with the standard rules.
    /// </summary>
    public class InjectionTests
    {
        /// <summary>
        /// Each test searches the output for this exact markup to find where the signature went.
        /// </summary>
        private const string SignatureHtml = "<p>Alice Example</p>";

        private static readonly SignatureDefinition Signature = new SignatureDefinition("Alice", SignatureHtml, "Alice Example");

        /// <summary>
        /// Rules and engine are rebuilt on every call, so the separator setting applies only to
        /// that call.
        /// </summary>
        private static HtmlInjectionResult InjectHtml(string html, bool stopAtFirstSeparator = false)
        {
            var rules = InjectionHelper.BuildStandardRules(BuildStandardRulesOptions.Signature365Default);
            var engine = new InjectionEngineOptions(rules, Signature).WithStopAtFirstSeparator(stopAtFirstSeparator).BuildForHtml();
            // A null second argument is passed to Inject in every test here.
            return engine.Inject(EmailHtmlBodySource.Build(html, new HtmlParseOptions()), null);
        }

        [Fact]
        public void ReplyWithQuotedMessage_GetsSignatureAboveSeparator()
        {
            // The quoted earlier message holds an older signature: only the part above the separator is checked.
            var html = "<html><body><div>Thanks, see below.</div><div id=\"appendonsend\"></div><hr>"
                + "<div id=\"divRplyFwdMsg\"><b>From:</b> Bob</div><div>Earlier text</div>"
                + "<div id=\"Signature-365-Signature\">Bob's signature</div></body></html>";

            // With the separator limit on, the older signature in the quoted part does not count
            // as an existing signature.
            var result = InjectHtml(html, stopAtFirstSeparator: true);

            Assert.Null(result.ThrownException);
            Assert.True(result.WasUpdated);
            Assert.Equal("Best Location", result.MatchedRule.Name);
            Assert.True(result.BeforeFirstSeparator);
            // The signature has to fall after the new reply text and before the appendonsend
            // marker, which puts it above the quoted message.
            var signatureIndex = result.UpdatedContent.IndexOf(SignatureHtml, StringComparison.Ordinal);
            Assert.True(signatureIndex > result.UpdatedContent.IndexOf("Thanks, see below.", StringComparison.Ordinal));
            Assert.True(signatureIndex < result.UpdatedContent.IndexOf("appendonsend", StringComparison.Ordinal));
        }

        [Theory]
        [InlineData("<p>Hello</p><p>{0}</p><p>Regards</p>", "{{Signature365Signature}}", "Fixed Signature 365 Placeholder (One)")]
        [InlineData("<div>See you then</div><div>{0}</div>", "Sent from my iPhone", "Apple iPhone English")]
        public void PlaceholderOrMobileFooter_IsReplacedWithSignature(string body, string replaced, string ruleName)
        {
            // The whole output is compared, so only the placeholder may change. For example,
            // <div>See you then</div><div>Sent from my iPhone</div> becomes <div>See you
            // then</div><div><p>Alice Example</p></div>.
            var result = InjectHtml("<html><body>" + string.Format(body, replaced) + "</body></html>");

            Assert.True(result.WasUpdated);
            Assert.Equal(ruleName, result.MatchedRule.Name);
            Assert.Equal("<html><body>" + string.Format(body, SignatureHtml) + "</body></html>", result.UpdatedContent);
        }

        [Fact]
        public void NoSignaturePlaceholder_IsRemovedAndBlankSignatureReported()
        {
            var result = InjectHtml("<html><body><div>Quick note</div><div>{{NoSignature}}</div></body></html>");

            Assert.True(result.WasUpdated);
            // Only the placeholder text is removed; its empty div stays in place.
            Assert.Equal("<html><body><div>Quick note</div><div></div></body></html>", result.UpdatedContent);
            // The result reports the built-in blank signature, not the definition passed to the
            // engine.
            Assert.Equal("Blank Signature (Built-In)", result.Signature.Name);
        }

        [Fact]
        public void PlainTextBody_GetsSignatureAfterTextOnce()
        {
            var rules = InjectionHelper.BuildStandardRules(BuildStandardRulesOptions.Signature365Default);
            var engine = new InjectionEngineOptions(rules, Signature).BuildForPlainText();

            var result = engine.Inject(new EmailPlainTextBodySource("Hi Bob,\r\n\r\nSee you tomorrow."), null);

            Assert.True(result.WasUpdated);
            Assert.Equal("Best Location", result.MatchedRule.Name);
            // The body uses \r\n, but the engine adds Environment.NewLine twice, so the expected
            // text follows the platform's line ending.
            Assert.Equal("Hi Bob,\r\n\r\nSee you tomorrow." + Environment.NewLine + Environment.NewLine + "Alice Example", result.UpdatedContent);

            // A body that already holds the signature is left as it is.
            Assert.False(engine.Inject(new EmailPlainTextBodySource(result.UpdatedContent), null).WasUpdated);
        }

        [Fact]
        public void BodyWithExistingSignature_IsLeftAsItIs()
        {
            var result = InjectHtml("<html><body><div>Hi</div><div id=\"Signature-365-Signature\">Alice Example</div></body></html>");

            // The engine does not throw here; it leaves UpdatedContent null and reports the
            // exception in the result.
            Assert.False(result.WasUpdated);
            Assert.Null(result.UpdatedContent);
            Assert.IsType<SourceNotValidForInjectionException>(result.ThrownException);
        }

        [Fact]
        public void BodyNestedDeeperThanAllowed_GivesMaximumNestedChildNodesExceeded()
        {
            // html, body and three divs nest deeper than the limit of 3, so Build itself throws.
            var options = new HtmlParseOptions { MaximumNestedChildNodes = 3 };

            var ex = Assert.Throws<MaximumNestedChildNodesExceededException>(() => EmailHtmlBodySource.Build("<html><body><div><div><div>Hi</div></div></div></body></html>", options));

            // The exception carries the same options instance that was passed in.
            Assert.Same(options, ex.Options);
        }

        [Fact]
        public void BodyWithMetaCharset_IsDeclaredAsUtf8()
        {
            var html = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"></head>"
                + "<body><div>Hello</div></body></html>";

            var result = InjectHtml(html);

            Assert.True(result.WasUpdated);
            // The charset is rewritten in addition to the signature insert, and the result flags
            // the charset change separately.
            Assert.True(result.WasCharacterSetUpdated);
            Assert.Contains("content=\"text/html; charset=utf-8\"", result.UpdatedContent);
            Assert.DoesNotContain("iso-8859-1", result.UpdatedContent);
            Assert.Contains(SignatureHtml, result.UpdatedContent);
        }
    }
}
