namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// 	Represents the result of the TransactionCoordinator.BeginTransaction method
	/// </summary>
	public enum BeginTransactionResult
	{
		/// <summary>
		/// 	A transaction was successfully started
		/// </summary>
		NewTransactionStarted,

		/// <summary>
		/// 	No transaction started because there was already one active
		/// </summary>
		ExistingTransaction,

		/// <summary>
		/// 	No transaction started because data updating is not allowed in the current context
		/// </summary>
		NotStarted,
	}
}
