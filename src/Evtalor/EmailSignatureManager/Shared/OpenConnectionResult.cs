/*
 * Bundles the outcome flag of a connection attempt with the connection and the read-only setting
 * copied from the options used to open it.
 */
#region Using Directives

using System.Data;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

#endregion

namespace Evtalor.EmailSignatureManager.Shared
{
	public class OpenConnectionResult
	{
		#region Constructors/Finalisers

		internal OpenConnectionResult(OpenConnectionResultFlag flag, IDbConnection connection, OpenConnectionOptions options)
		{
			Flag = flag;
			Connection = connection;
			ReadOnly = options.ReadOnly;
		}

		#endregion

		#region Public Properties

		public IDbConnection Connection { get; }
		public OpenConnectionResultFlag Flag { get; }
		public bool ReadOnly { get; }

		#endregion
	}
}
