/*
 * Parses raw command-line arguments once into an ordered list of arguments and a map from
 * lower-cased "/name" switches to optional values. The getters normalise the names they are given
 * the same way before each lookup. Switch values can be read as strings, as Booleans or as
 * durations. A caller-supplied predicate run over the parsed list sets IsLoggingConfigured.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Evtalor.Common
{
	/// <summary>
	/// Represents the collection of command-line arguments passed to an application together with utility methods
	/// to parse their values.
	/// </summary>

	public class AppCommandLineArguments
	{

		/// <summary>
		/// Holds every argument in input order, with quotes stripped and switches reduced to their
		/// lower-cased names, so positional indexes count switches too.
		/// </summary>
		protected readonly List<String> _arguments = new List<String>();
		/// <summary>
		/// A switch given without "=value", or with a blank value, maps to null, which the Boolean
		/// readers treat as enabled.
		/// </summary>
		protected readonly Dictionary<String, String> _switchValues = new Dictionary<String, String>();

		protected AppCommandLineArguments(String[] args, Func<String, Boolean> isLoggingArgument = null)
		{

			if (args != null) {
				foreach (var arg in args) {
					// A quoted argument stays positional even when its text starts with "/",
					// because this branch is tested first.
					if (arg.Length >= 2 && arg.StartsWith("\"") && arg.EndsWith("\"")) {
						_arguments.Add(arg.Substring(1, arg.Length - 2));
					}
					else if (arg.StartsWith("/")) {
						String name = null;
						String value = null;
						int index = arg.IndexOf("=");
						if (index != -1) {
							// Names are lower-cased so lookups ignore case, while values keep
							// their case and only lose surrounding whitespace, e.g. "/Mode= Fast "
							// gives "/mode" mapped to "Fast".
							name = arg.Substring(0, index).ToLowerInvariant();
							value = arg.Substring(index + 1).Trim();
						}
						else {
							name = arg.ToLowerInvariant();
						}
						if (!value.IsNullOrWhiteSpace()) {
							// A repeated switch overwrites the earlier value, so the last one
							// wins.
							_switchValues[name] = value;
						}
						else {
							_switchValues[name] = default;
						}
						_arguments.Add(name);
					}
					else {
						_arguments.Add(arg);
					}
				}
			}

			if (isLoggingArgument != null) {
				// Stays null when no predicate is passed, which is the case for Parse; the
				// predicate sees switch names without their values.
				IsLoggingConfigured = _arguments.Any(c => isLoggingArgument(c));
			}

		}

		public String GetSwitchValue(String name, String defaultIfMissing = null)
		{
			var key = MakeSwitchName(name);
			if (_switchValues.TryGetValue(key, out var value)) {
				if (value != null) {
					return value;
				}
			}
			return defaultIfMissing;
		}

		public NodaTime.Duration GetSwitchValue(String name, DurationBasis basis, NodaTime.Duration defaultIfMissing)
		{
			var key = MakeSwitchName(name);
			// A missing, non-numeric or negative value falls back to the default; a parsed count
			// is turned into a duration through the basis.
			if (_switchValues.TryGetValue(key, out var valueString) && valueString.TryParseToUInt32(out var value)) {
				return basis.ToDuration(value);
			}
			else {
				return defaultIfMissing;
			}
		}

		public TimeSpan GetSwitchValue(String name, DurationBasis basis, TimeSpan defaultIfMissing)
		{
			return GetSwitchValue(name, basis, NodaTime.Duration.FromTimeSpan(defaultIfMissing)).ToTimeSpan();
		}

		public Boolean IsSwitchEnabled(String name, String alternativeName = null, Boolean defaultIfMissing = false)
		{
			return IsOptionalSwitchEnabled(name, alternativeName) ?? defaultIfMissing;
		}

		public Boolean? IsOptionalSwitchEnabled(String name, String alternativeName = null)
		{
			var key = MakeSwitchName(name);
			if (_switchValues.TryGetValue(key, out var value)) {
				// "/verbose" alone gives true; "/verbose=off" goes through ConvertArgToBoolean and
				// gives false.
				return (value == null) || ConvertArgToBoolean(value);
			}
			else if (!alternativeName.IsNullOrWhiteSpace()) {
				// The alternative name is checked only when the main name is absent, and the
				// recursive call passes no further alternative.
				return IsOptionalSwitchEnabled(alternativeName);
			}
			return null;
		}

		public String GetArgument(Int32 index)
		{
			String result = null;
			if (index >= 0 && index < _arguments.Count) {
				var value = _arguments[index];
				// Positions that hold a switch name return null, as do out-of-range indexes.
				if (!IsKnownSwitch(value)) {
					result = value;
				}
			}
			return result;
		}

		public String this[Int32 index] => GetArgument(index);

		public String this[String name] => GetSwitchValue(name, (String)null);

		public Boolean? IsLoggingConfigured { get; }

		internal Boolean IsKnownSwitch(String name)
		{
			var key = MakeSwitchName(name);
			return _switchValues.ContainsKey(key);
		}

		public static AppCommandLineArguments Parse(String[] args)
		{
			return new AppCommandLineArguments(args);
		}

		public static Boolean ConvertArgToBoolean(String argValue, Boolean defaultIfMissing = false)
		{
			var result = defaultIfMissing;
			// Values that TryParseToBoolean rejects are then matched against "1", "yes", "y" and
			// "on"; any other non-blank text gives false, and blank text keeps the default.
			if (argValue.TryParseToBoolean(out var testValue)) {
				result = testValue;
			}
			else if (!argValue.IsNullOrWhiteSpace()) {
				switch (argValue.ToLowerInvariant()) {
					case "1":
					case "yes":
					case "y":
					case "on":
						result = true;
						break;
					default:
						result = false;
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// For example "Debug" becomes "/debug", matching how the constructor stores switch names.
		/// </summary>
		private static String MakeSwitchName(String name) => name.EnsureStartsWith("/").ToLowerInvariant();

	}

}
