using System;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// 	Indicates the data connection method (e.g. Jet, SqlServer etc.)
	/// </summary>
	[Serializable]
	public enum ConnectionType
	{
		#region Legacy connections

		/// <summary>
		/// Microsoft Access/Excel
		/// </summary>
		[SerialisableEnum("Jet", "Microsoft Access")]
		Jet = 0,

		/// <summary>
		/// Microsoft SQL Server: Windows Authentication
		/// </summary>
		[SerialisableEnum("SqlServer_WindowsAuthentication", "Microsoft SQL Server (Windows Authentication)")]
		SqlServer_WindowsAuthentication = 1,

		/// <summary>
		/// Microsoft SQL Server: SQL Server Authentication
		/// </summary>
		[SerialisableEnum("SqlServer_SqlServerAuthentication", "Microsoft SQL Server (SQL Server Authentication)")]
		SqlServer_SqlServerAuthentication = 2,

		/// <summary>
		/// VistaDB
		/// </summary>
		[SerialisableEnum("VistaDB", "VistaDB")]
		VistaDB = 3,

		#endregion

		/// <summary>
		/// Exchange Web Services (EWS)
		/// </summary>
		[SerialisableEnum("ExchangeWebServices", "Exchange Web Services (EWS)")]
		ExchangeWebServices = 4,

		/// <summary>
		/// Client Access Service (CAS)
		/// </summary>
		[SerialisableEnum("ClientAccessService", "Client Access Service (CAS)")]
		ClientAccessService = 5,

		/// <summary>
		/// Oracle (Direct connection)
		/// </summary>
		[SerialisableEnum("OracleDirect", "Oracle (Direct)")]
		OracleDirect = 6,

		/// <summary>
		/// Oracle (Intermediary client)
		/// </summary>
		[SerialisableEnum("OracleClient", "Oracle")]
		OracleClient = 7,

		/// <summary>
		/// Signature 365
		/// </summary>
		[SerialisableEnum("Signature365", "Signature 365")]
		Signature365 = 8,

		/// <summary>
		/// An unknown database connection type.
		/// </summary>
		Unknown = -1,
	}
}
