using System;
using System.Data;
using System.Text.RegularExpressions;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// This class is used by SignatureExpress to manage and share connections to database over the course of the application's operation.
	/// </summary>
	public static partial class Database
	{
		private static class Constants
		{
			internal const string CONNECT_STRING_MSJET_X86		= "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"%DATABASE%\"";
			internal const string CONNECT_STRING_MSJET_X86_READ_ONLY = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"%DATABASE%\";Mode=Read";
			internal const string CONNECT_STRING_MSJET_X64		= "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=\"%DATABASE%\"";
			internal const string CONNECT_STRING_MSJET_X64_READ_ONLY = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=\"%DATABASE%\";Mode=Read";
			internal const string CONNECT_STRING_MSSQL_WINDOWS_AUTHENTICATION = "Data Source=\"%SERVER%\";Initial Catalog=\"%DATABASE%\";Integrated Security=SSPI";
			internal const string CONNECT_STRING_MSSQL_WINDOWS_AUTHENTICATION_WITH_TIMEOUT = "Data Source=\"%SERVER%\";Initial Catalog=\"%DATABASE%\";Integrated Security=SSPI;Connection Timeout=%TIMEOUT%";
			internal const string CONNECT_STRING_MSSQL_SQL_SERVER_AUTHENTICATION = "Data Source=\"%SERVER%\";Initial Catalog=\"%DATABASE%\";User ID=\"%USER%\";Password=\"%PASSWORD%\"";
			internal const string CONNECT_STRING_MSSQL_SQL_SERVER_AUTHENTICATION_WITH_TIMEOUT = "Data Source=\"%SERVER%\";Initial Catalog=\"%DATABASE%\";User ID=\"%USER%\";Password=\"%PASSWORD%\";Connection Timeout=%TIMEOUT%";
			internal const string CONNECT_STRING_MSSQL_COMPACT_EDITION = "Data Source=\"%DATABASE%\"";

			internal const string CONNECT_STRING_FIELD_SERVER		= "%SERVER%";
			internal const string CONNECT_STRING_FIELD_DATABASE		= "%DATABASE%";
			internal const string CONNECT_STRING_FIELD_USER			= "%USER%";
			internal const string CONNECT_STRING_FIELD_PASSWORD		= "%PASSWORD%";
			internal const string CONNECT_STRING_FIELD_TIMEOUT		= "%TIMEOUT%";
		}

		/// <summary>
		/// Used to open a directconnection to a Store source without persistent state - callers are responsible for closing it.
		/// </summary>
		/// <param name="settings">The settings that specify the connection details.</param>
		/// <param name="readOnly">Whether the connection should be readonly.</param>
		/// <param name="parentOperation">Legacy operation to use for Logging</param>
		/// <returns></returns>
		public static IDbConnection OpenConnectionDirect(DatabaseSettings settings, bool readOnly, OperationBase parentOperation)
		{
			// Any non-success flag or null result becomes a null return, so the failure reason is
			// lost here. A returned connection belongs to the caller, who must close it.
			var options = new OpenConnectionOptions(readOnly, null);
			var result = OpenConnection(settings, options, parentOperation);
			if (result != null && result.Flag == OpenConnectionResultFlag.Success)
			{
				return result.Connection;
			}

			return null;
		}

		private static string SetConnectionStringField(string connectionString, string field, string value)
		{
			// A null value becomes empty, so the placeholder is still removed. For example, a null
			// password yields Password="".
			if (value == null)
			{
				value = String.Empty;
			}

			// The field is used as a regex pattern, which works because '%' and letters are not
			// special. The '$' in the value is doubled so that a value like "pa$1" is inserted
			// literally instead of being read as a substitution group. Matching ignores case.
			return Regex.Replace(connectionString, field, value.Replace("$", "$$"), RegexOptions.IgnoreCase);
		}

		private static string SetConnectionStringField(string connectionString, string field, int value)
		{
			// Convert.ToString formats the int with the current culture. For example, 30 gives
			// "30", which becomes Connection Timeout=30.
			var strValue = Convert.ToString(value);
			return SetConnectionStringField(connectionString, field, strValue);
		}

		/// <summary>
		/// Static method that provides a convenient way to test a database using the settings in a TestDatabaseSettings instance.
		/// </summary>
		public static DataSourceWorkResult TestDatabase(TestDatabaseSettings testSettings)
		{
			// A new tester is built for each call, and it rejects null settings in its
			// constructor.
			var tester = new DatabaseTester(testSettings);
			return tester.Test();
		}
	}
}
