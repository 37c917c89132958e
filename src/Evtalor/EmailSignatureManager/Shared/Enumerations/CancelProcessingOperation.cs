namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
	/// <summary>
	/// Indicates the stage of processing when the user cancels the operation
	/// </summary>
	public enum CancelProcessingOperation
	{
		/// <summary>
		/// A general type of cancellation request
		/// </summary>
		General,

		/// <summary>
		/// Indicates that the cancel request was fired inside the BeforeUserProcessedEventHandler event
		/// </summary>
		BeforeUserProcessed,

		/// <summary>
		/// Indicates that the cancel request was fired inside the AfterUserProcessedEventHandler event
		/// </summary>
		AfterUserProcessed,

		/// <summary>
		/// Indicates that the cancel request was fired inside the BeforeInactiveRecordCleanUpEventHandler event
		/// </summary>
		BeforeInactiveRecordCleanUp,

		/// <summary>
		/// Indicates that the cancel request was fired inside the AfterInactiveRecordCleanUpEventHandler event
		/// </summary>
		AfterInactiveRecordCleanUp,
	}
}
