/*
 * Collects the outcome of applying folder permissions for one mailbox or one folder and reduces it
 * to a single OperationResult. Each public constructor stores either the mailbox or the folder,
 * never both. It also stores either per-call SetFolderPermissionsResult values or exceptions,
 * presets Result, and then lets CalculateResult or CalculateResultFromExceptions replace it. Those
 * methods map every entry to an OperationResult and pass the list to CalculateOverallResult.
 * FromResult wraps a single per-folder call result.
 */
using System;
using System.Collections.Generic;

using Independentsoft.Exchange;

using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;

namespace Evtalor.ExchangeWebServices.Folders
{
	public class ApplyPermissionsResult
	{
		/// <summary>
		/// Every constructor chain ends here; it nulls all members so the public constructors only
		/// fill the ones their arguments supply.
		/// </summary>
		private ApplyPermissionsResult(OperationResult result)
		{
			Mailbox = null;
			Folder = null;
			Result = result;
			ApplyResults = null;
			Exceptions = null;
		}

		public ApplyPermissionsResult(EWSMailbox mailbox, OperationResult result)
			: this(result)
		{
			Mailbox = mailbox;
		}

		/// <summary>
		/// Result starts as Success and is recomputed from the per-call results; with a null list
		/// CalculateResult does nothing and Success stays.
		/// </summary>
		public ApplyPermissionsResult(EWSMailbox mailbox, IList<SetFolderPermissionsResult> results)
			: this(mailbox, OperationResult.Success)
		{
			ApplyResults = results;

			CalculateResult();
		}

		public ApplyPermissionsResult(EWSMailbox mailbox, OperationResult result, IList<Exception> exceptions)
			: this(mailbox, result)
		{
			Exceptions = exceptions;
		}

		/// <summary>
		/// Result is preset to Failed, which stays when HasExceptions is false; otherwise each
		/// exception decides it.
		/// </summary>
		public ApplyPermissionsResult(EWSMailbox mailbox, IList<Exception> exceptions)
			: this(mailbox, OperationResult.Failed, exceptions)
		{
			CalculateResultFromExceptions();
		}

		/// <summary>
		/// The single exception goes into a one-element list, so a NoEWSServersException turns the
		/// preset ExceptionThrown into NoEWSServersFound.
		/// </summary>
		public ApplyPermissionsResult(EWSMailbox mailbox, Exception ex)
			: this(mailbox, OperationResult.ExceptionThrown)
		{
			Exceptions = new List<Exception>(1);
			Exceptions.Add(ex);

			CalculateResultFromExceptions();
		}

		public ApplyPermissionsResult(Folder folder, OperationResult result)
			: this(result)
		{
			Folder = folder;
		}

		public ApplyPermissionsResult(Folder folder, IList<SetFolderPermissionsResult> results)
			: this(folder, OperationResult.Success)
		{
			ApplyResults = results;

			CalculateResult();
		}

		public ApplyPermissionsResult(Folder folder, OperationResult result, IList<Exception> exceptions)
			: this(folder, result)
		{
			Exceptions = exceptions;
		}

		public ApplyPermissionsResult(Folder folder, IList<Exception> exceptions)
			: this(folder, OperationResult.Failed, exceptions)
		{
			CalculateResultFromExceptions();
		}

		public ApplyPermissionsResult(Folder folder, Exception ex)
			: this(folder, OperationResult.ExceptionThrown)
		{
			Exceptions = new List<Exception>(1);
			Exceptions.Add(ex);

			CalculateResultFromExceptions();
		}

		public EWSMailbox Mailbox { get; }

		public Folder Folder { get; }

		public OperationResult Result { get; private set; }

		public IList<SetFolderPermissionsResult> ApplyResults { get; }

		public IList<Exception> Exceptions { get; }

		public bool HasExceptions
		{
			get
			{
				return Exceptions.NotNullNorEmpty();
			}
		}

		/// <summary>
		/// Maps each per-call EWSCallResult onto an OperationResult in list order; any value
		/// without its own branch counts as Failed.
		/// </summary>
		private void CalculateResult()
		{
			if (ApplyResults != null)
			{
				List<OperationResult> indResults = new List<OperationResult>(ApplyResults.Count);

				foreach (SetFolderPermissionsResult applyResult in ApplyResults)
				{
					if (applyResult.Result == EWSCallResult.Success)
					{
						// A successful call still yields SuccessWithErrors when its modified
						// folder reports skipped or invalid permissions, so two clean folders and
						// one such folder give the list Success, Success, SuccessWithErrors.
						if (applyResult.ModifiedFolder != null && applyResult.ModifiedFolder.HasSkippedOrInvalidPermissions)
						{
							indResults.Add(OperationResult.SuccessWithErrors);
						}
						else
						{
							indResults.Add(OperationResult.Success);
						}
					}
					else if (applyResult.Result == EWSCallResult.ImpersonationError)
					{
						indResults.Add(OperationResult.ImpersonationError);
					}
					else if (applyResult.Result == EWSCallResult.NoEWSServersFound)
					{
						indResults.Add(OperationResult.NoEWSServersFound);
					}
					else if (applyResult.Result == EWSCallResult.Cancelled)
					{
						indResults.Add(OperationResult.Cancelled);
					}
					else
					{
						indResults.Add(OperationResult.Failed);
					}
				}

				Result = indResults.CalculateOverallResult();
			}
		}

		/// <summary>
		/// Only NoEWSServersException keeps its own outcome; every other exception type is recorded
		/// as ExceptionThrown.
		/// </summary>
		private void CalculateResultFromExceptions()
		{
			if (HasExceptions)
			{
				List<OperationResult> indResults = new List<OperationResult>(Exceptions.Count);

				foreach (Exception exception in Exceptions)
				{
					if (exception is NoEWSServersException)
					{
						indResults.Add(OperationResult.NoEWSServersFound);
					}
					else
					{
						indResults.Add(OperationResult.ExceptionThrown);
					}
				}

				Result = indResults.CalculateOverallResult();
			}
		}

		/// <summary>
		/// Returns null when the call result or its ModifiedFolder is missing; otherwise builds a
		/// folder-based result whose Result comes from this one call.
		/// </summary>
		public static ApplyPermissionsResult FromResult(SetFolderPermissionsResult individual)
		{
			ApplyPermissionsResult combinedResult = null;

			if (individual != null && individual.ModifiedFolder != null)
			{
				Folder folder = individual.ModifiedFolder.Folder;

				List<SetFolderPermissionsResult> iResults = new List<SetFolderPermissionsResult>(1);
				iResults.Add(individual);

				combinedResult = new ApplyPermissionsResult(folder, iResults);
			}

			return combinedResult;
		}
	}
}
