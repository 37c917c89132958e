/*
 * Tests whether the database described by TestDatabaseSettings can be opened and reports the
 * outcome as a DataSourceWorkResult. Test runs inside an audited operation block and an exception
 * handler, opens a Store with the configured settings, and loads application settings only when
 * they were requested and the connection succeeded. Exceptions thrown while opening or loading are
 * logged and become a Failure result instead of reaching the caller.
 */
using System;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// Encapsulates testing and validation of a database.
	/// </summary>
	public class DatabaseTester
	{
		private readonly TestDatabaseSettings _settings;

		public DatabaseTester(TestDatabaseSettings settings)
		{
			Guard.NotNull(nameof(settings), settings);
			_settings = settings;
		}

		/// <summary>
		/// Executes a test using the current settings.
		/// </summary>
		public DataSourceWorkResult Test()
		{
			DataSourceWorkResult result = null;
			var operation = new SignSharedOperation(nameof(DatabaseTester) + "." + nameof(Test));

			using (var block = new AuditedBlock(operation))
			{
				using (var trapper = new GenericExceptionHandler())
				{
					DatabaseSettings settings = _settings.Settings;
					try
					{
						using (var store = new Store(settings))
						{
							var flag = store.OpenConnection(block.ConvertedOperation);
							if (flag == OpenConnectionResultFlag.Success)
							{
								if (_settings.LoadApplicationSettings)
								{
									var applicationSettings = store.LoadApplicationSettings();
									result = new DataSourceWorkResult(OpenConnectionResultFlag.Success, settings, true, applicationSettings);
								}
								else
								{
									result = new DataSourceWorkResult(OpenConnectionResultFlag.Success, settings);
								}
							}
							else
							{
								// On a non-success flag, the handler's last trapped exception
								// supplies the error message if there is one; otherwise the
								// message is null.
								if (trapper.LastExcepton != null)
								{
									result = new DataSourceWorkResult(flag, trapper.LastExcepton.Message, settings);
								}
								else
								{
									result = new DataSourceWorkResult(flag, null, settings);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Evtalor.RuntimeSupport.ApplicationLog.WriteFrameworkException(ex, operation);
						// The Failure result carries the exception message and the settings that
						// were tried.
						result = new DataSourceWorkResult(OpenConnectionResultFlag.Failure, ex.Message, settings);
					}
				}
			}

			return result;
		}
	}
}
