using System.Text;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Provides base functionality for injection engines working with specific MIME types.
	/// </summary>
	public abstract class InjectionEngineBase
	{
		/// <summary>
		/// Required options
		/// </summary>
		protected readonly InjectionEngineOptions _options;

		/// <summary>
		/// Initializez a new instance
		/// </summary>
		/// <param name="options">Required options</param>
		protected InjectionEngineBase(InjectionEngineOptions options)
		{
			Guard.NotNull(nameof(options), options);
			_options = options;
		}
		/// <summary>
		/// Gets the content to inject in terms of string source content
		/// </summary>
		/// <param name="parentOperation">An optional parent for logging and diagnostics</param>
		/// <returns>The string to inject</returns>
		protected string GetContentToInject(InjectionOperation parentOperation)
		{
			if (_contentToInject is null)
			{
				// A null result is stored as an empty string, so BuildContentToInject runs only
				// once per engine instance.
				_contentToInject = BuildContentToInject(parentOperation) ?? string.Empty;
			}
			return _contentToInject;
		}
		/// <summary>
		/// Builds the content to inject in terms of a string: see <see cref="GetContentToInject(InjectionOperation)"/> which
		/// also caches the content.
		/// </summary>
		/// <param name="parentOperation">An optional parent for logging and diagnostics</param>
		protected abstract string BuildContentToInject(InjectionOperation parentOperation);
		private string _contentToInject = null;

		/// <summary>
		/// The global constant encoding format in this library.
		/// </summary>
		public static Encoding UnicodeEncoding => Encoding.UTF8;
	}
}
