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

        public PlainTextInjectionResult Update(InjectionEngineOptions options, OperationBase? parentOperation)
        {
            Guard.NotNull(nameof(options), options);

            PlainTextInjectionResult result = null!;
            using (var op = new InjectionOperation(nameof(EmailPlainTextBodyManager), nameof(Update), parentOperation))
            {
                op.Verbose("Processing the plain-text content ({ContentLengthBefore:#,##0} characters)", _body.Length);

                result = PerformInjection(options, op);

                if (result.WasUpdated)
                {
                    op.Verbose("The plain-text content was updated ({ContentLengthAfter:#,##0} characters)", result.UpdatedContent.Length);
                }
                else
                {
                    op.Verbose("The plain-text content is unchanged");
                }
            }
            return result;
        }

        private PlainTextInjectionResult PerformInjection(InjectionEngineOptions options, OperationBase parentOperation)
        {
            var injector = options.BuildForPlainText();
            return injector.Inject(_source, parentOperation);
        }

        protected override InjectionResultBase UpdateImplementation(InjectionEngineOptions options, OperationBase? parentOperation)
            => PerformInjection(options, parentOperation!);

        public static EmailPlainTextBodyManager BuildFor(EmailPlainTextBodySource source) => new(source);

        protected override string BodyDescription => "plain-text";
    }
}
