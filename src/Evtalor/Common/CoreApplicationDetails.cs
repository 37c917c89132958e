using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Evtalor.Common.Attributes;


namespace Evtalor.Common
{
	/// <summary>
	/// Provides some default functionality to describe a Evtalor application or tool. Especially useful for generating command console headers.
	/// </summary>

	[DebuggerDisplay("CoreApplicationDetails: {Title} v{Version}")]
	public class CoreApplicationDetails
	{

		protected CoreApplicationDetails(Assembly assembly)
		{
			var attributes = assembly.GetCustomAttributes(false);
			foreach (var attribute in attributes) {
				if (attribute is AssemblyTitleAttribute titleAttribute) {
					Title = titleAttribute.Title;
				}
				else if (attribute is AssemblyFileVersionAttribute versionAttribute) {
					// An unparseable file version leaves Version null, and both writers then omit
					// the version.
					if (Version.TryParse(versionAttribute.Version, out Version version)) {
						Version = version;
					}
				}
				else if (attribute is AssemblyCopyrightAttribute copyrightAttribute) {
					Copyright = copyrightAttribute.Copyright;
				}
				else if (attribute is AssemblyCompanyAttribute companyAttribute) {
					Company = companyAttribute.Company;
				}
				else if (attribute is Evtalor.Common.Attributes.AssemblyDisplayNameAttribute displayNameAttribute) {
					DisplayName = displayNameAttribute.DisplayName;
				}
				else if (attribute is Evtalor.Common.Attributes.AssemblyShortNameAttribute shortNameAttribute) {
					ShortName = shortNameAttribute.ShortName;
				}
				else if (attribute is Evtalor.Common.Attributes.AssemblyUserAgentAttribute userAgentAttribute) {
					UserAgent = userAgentAttribute.UserAgent;
				}
			}

			// Validate and update properties ...

			if (DisplayName.IsNullOrWhiteSpace()) {
				DisplayName = Title;
			}

			// ... and some defaults ...

			if (ShortName.IsNullOrWhiteSpace()) {
				ShortName = Title;
			}

			if (UserAgent.IsNullOrWhiteSpace()) {
				// Runs last because the default user agent reads ShortName and Version set above.
				UserAgent = BuildDefaultUserAgent(assembly);
			}

		}

		public string Title { get; }

		public Version Version { get; }

		public string Copyright { get; }

		public string Company { get; }

		public string DisplayName { get; }

		public string ShortName { get; }

		public string UserAgent { get; }

		private string BuildDefaultUserAgent(Assembly assembly)
		{
			// Build the user agent to use when accessing Web site resources. Adjust this method to provide alternative functionality. ..

			var shortName = ShortName;
			// ShortName is still blank here only when no title was found, so the assembly file
			// name stands in.
			if (shortName.IsNullOrWhiteSpace() && !assembly.Location.IsNullOrWhiteSpace()) {
				shortName = Path.GetFileNameWithoutExtension(assembly.Location);
			}

			if (!shortName.IsNullOrWhiteSpace()) {
				shortName = shortName.RemoveLeading("Evtalor", false).Trim();
				var separators = new Char[] { ' ', '-', '.' };
				var parts = shortName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
				var appName = String.Concat(parts);
				return $"{appName}/{Version} (+https://www.vendor.example)";
			}

			return $"Evtalor (+https://www.vendor.example)";

		}

		public void WriteToConsole(Boolean isBetaRelease = false, bool excludeRevisionInVersion = false)
		{

			if (!Title.IsNullOrWhiteSpace()) {
				Console.Write(Title);
				if (Version != null) {
					if (!excludeRevisionInVersion || (Version.Build == -1)) {
						Console.Write(", v{0}", Version);
					}
					else {
						Console.Write(", v{0}", Version.ToString(3));
					} 
				}
				Console.WriteLine();
				var copyright = Copyright;
				if (!copyright.IsNullOrWhiteSpace()) {
					copyright = copyright.Replace("©", "(c)");
					Console.WriteLine(copyright);
				}
				if (isBetaRelease) {
					Console.ForegroundColor = ConsoleColor.Magenta;
					Console.WriteLine("WARNING: This is a beta release of this tool");
					// Resets the colour so later console output is not magenta.
					Console.ResetColor();
				}
				Console.WriteLine();
			}

		}

		public void WriteTo(OperationBase operation, Boolean isBetaRelease = false)
		{

			if (!Title.IsNullOrWhiteSpace()) {
				string message = Title;
				if (Version != null) {
					// Unlike the console header, this message always carries the full version and
					// has no option to drop the revision.
					message = message + ", v" + Version?.ToString();
				}
				if (isBetaRelease) {
					message += " (Beta Release)";
				}
				operation.Information(message);
			}

		}

		public static CoreApplicationDetails BuildForEntryAssembly()
		{
			// GetEntryAssembly can return null, in which case this returns null too.
			var assembly = Assembly.GetEntryAssembly();
			return BuildForAssembly(assembly);
		}

		[return: NotNullIfNotNull("assembly")]
		public static CoreApplicationDetails BuildForAssembly(Assembly assembly)
		{
			if (assembly != null) {
				return new CoreApplicationDetails(assembly);
			}
			else {
				return default;
			}
		}

	}

}
