/*
 * Wraps one email body, HTML or plain text, behind a common Update call. BuildFor picks the
 * concrete manager from a flag. Update logs the body, hands the actual change to the subclass's
 * UpdateImplementation inside a child InjectionOperation, and then logs whether the returned
 * result changed the content. Subclasses pass the body text to the constructor and supply a short
 * description that appears in every log line.
 */
using System;

namespace Evtalor.Common.Signatures.Injection
{
    public abstract class EmailBodyManagerBase
    {
        protected readonly string _body;

        protected abstract InjectionResultBase UpdateImplementation(InjectionEngineOptions options, OperationBase? parentOperation);

        protected abstract string BodyDescription { get; }

        protected EmailBodyManagerBase(string body)
        {
            _body = body;
        }

        /// <summary>
        /// reportContent decides only whether the full body text is written to the verbose log; the
        /// lengths are logged either way, formatted with grouping, e.g. 12345 as 12,345 in an
        /// English culture.
        /// </summary>
        public InjectionResultBase Update(InjectionEngineOptions options, bool reportContent, OperationBase? parentOperation)
        {
            Guard.NotNull(nameof(options), options);

            InjectionResultBase result = null!;
            using (var op = new InjectionOperation(nameof(EmailBodyManagerBase), nameof(Update), parentOperation))
            {
                if (reportContent)
                {
                    op.Verbose($"Processing the {BodyDescription} content ({_body.Length:#,##0} characters):{Environment.NewLine}{_body}");
                }
                else
                {
                    op.Verbose($"Processing the {BodyDescription} content ({_body.Length:#,##0} characters)");
                }

                // op is passed as the parent, so on this path UpdateImplementation always receives
                // a non-null operation.
                result = UpdateImplementation(options, op);

                if (result.WasUpdated)
                {
                    if (reportContent)
                    {
                        op.Verbose($"The {BodyDescription} content was updated ({result.UpdatedContent.Length:#,##0} characters):{Environment.NewLine}{result.UpdatedContent}");
                    }
                    else
                    {
                        op.Verbose($"The {BodyDescription} content was updated ({result.UpdatedContent.Length:#,##0} characters)");
                    }
                }
                else
                {
                    op.Verbose($"The {BodyDescription} content is unchanged");
                }
            }
            return result;
        }

        /// <summary>
        /// The flag alone chooses the path; the content itself is not inspected.
        /// </summary>
        public static EmailBodyManagerBase BuildFor(string content, bool contentIsHtml)
        {
            if (contentIsHtml)
            {
                var source = EmailHtmlBodySource.BuildWithDefaultParseOptions(content);
                return EmailHtmlBodyManager.BuildFor(source);
            }
            else
            {
                var source = new EmailPlainTextBodySource(content);
                return EmailPlainTextBodyManager.BuildFor(source);
            }
        }
    }
}
