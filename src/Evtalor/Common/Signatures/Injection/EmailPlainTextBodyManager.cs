/*
 * Wraps a plain-text source for injection. BuildFor is the only way to create one, and the base is
 * given the source's text. Each update asks the options for a plain-text injector and runs it on
 * the kept source.
 */
namespace Evtalor.Common.Signatures.Injection
{
    /// <summary>
    /// Plain-text manager that hands the source to the injector that the options build.
    /// </summary>
    public class EmailPlainTextBodyManager : EmailBodyManagerBase
    {
        private readonly EmailPlainTextBodySource _source;

        private EmailPlainTextBodyManager(EmailPlainTextBodySource source) : base(source.PlainText)
        {
            _source = source;
        }

        private PlainTextInjectionResult PerformInjection(InjectionEngineOptions options, OperationBase parentOperation)
        {
            var injector = options.BuildForPlainText();
            return injector.Inject(_source, parentOperation);
        }

        /// <summary>
        /// The parent operation is passed on as given, even when it is null.
        /// </summary>
        protected override InjectionResultBase UpdateImplementation(InjectionEngineOptions options, OperationBase? parentOperation)
            => PerformInjection(options, parentOperation!);

        public static EmailPlainTextBodyManager BuildFor(EmailPlainTextBodySource source) => new(source);

        protected override string BodyDescription => "plain-text";
    }
}
