/*
 * Manager for an HTML body: injection is delegated to the HTML injector built from the options and
 * runs against the parsed source, which is kept alongside the raw HTML passed to the base class.
 * The public Update here is a separate overload that returns the HTML result type and logs only
 * lengths. The base Update reaches the same injection through UpdateImplementation.
 */
namespace Evtalor.Common.Signatures.Injection
{
    public class EmailHtmlBodyManager : EmailBodyManagerBase
    {
        private readonly EmailHtmlBodySource _source;

        private EmailHtmlBodyManager(EmailHtmlBodySource source) : base(source.Html)
        {
            _source = source;
        }

        public HtmlInjectionResult Update(InjectionEngineOptions options, OperationBase? parentOperation)
        {
            Guard.NotNull(nameof(options), options);

            HtmlInjectionResult result = null!;
            using (var op = new InjectionOperation(nameof(EmailHtmlBodyManager), nameof(Update), parentOperation))
            {
                op.Verbose("Processing the HTML content ({ContentLengthBefore:#,##0} characters)", _body.Length);

                result = PerformInjection(options, op);

                if (result.WasUpdated)
                {
                    op.Verbose("The HTML content was updated ({ContentLengthAfter:#,##0} characters)", result.UpdatedContent.Length);
                }
                else
                {
                    op.Verbose("The HTML content is unchanged");
                }
            }
            return result;
        }

        private HtmlInjectionResult PerformInjection(InjectionEngineOptions options, OperationBase parentOperation)
        {
            var injector = options.BuildForHtml();
            return injector.Inject(_source, parentOperation);
        }

        /// <summary>
        /// The base Update always passes its own operation here, so the null-forgiving operator
        /// holds on that path.
        /// </summary>
        protected override InjectionResultBase UpdateImplementation(InjectionEngineOptions options, OperationBase? parentOperation)
            => PerformInjection(options, parentOperation!);

        public static EmailHtmlBodyManager BuildFor(EmailHtmlBodySource source) => new(source);

        protected override string BodyDescription => "HTML";
    }
}
