using System;
using System.Collections.Generic;
using System.Linq;

using Independentsoft.Exchange;

using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;


namespace Evtalor.ExchangeWebServices.Delegates
{
	/// <summary>
	/// Extension methods for the Independentsoft.Service class.
	/// </summary>
	public static class ServiceRetryExtensions
	{
		#region GetDelegates

		/// <summary>
		/// Get the delegates for a specific mailbox.
		/// </summary>
		/// <param name="service">The EWS API.</param>
		/// <param name="mailbox">The specific mailbox.</param>
		/// <returns>The delegates configured for a specific mailbox.</returns>
		internal static DelegateResponse GetDelegateWithRetry( this Service service, Mailbox mailbox )
		{
			// The public entry point always starts at retry zero, and the private overload counts
			// up from there.
			return service.GetDelegateWithRetry( mailbox, 0 );
		}

		/// <summary>
		/// Get the delegates for a current <see cref="Service"/> instance.
		/// </summary>
		/// <param name="service">The current <see cref="Service"/> instance.</param>
		/// <param name="mailbox">The mailbox to fetch the delegates for.</param>
		/// <param name="retryCount">The internal count of retries.</param>
		/// <returns>The delegates.</returns>
		private static DelegateResponse GetDelegateWithRetry( this Service service, Mailbox mailbox, int retryCount )
		{
			// Only ServiceRequestException takes the retry path. Any other exception reaches the
			// caller at once.
			try
			{				
				DelegateResponse __delegates = service.GetDelegate( mailbox, true );
				return __delegates;
			}
			catch( ServiceRequestException ex )
			{
				// RetryOrThrow gets the retry count and a callback that re-enters this method with
				// the updated count.
				return service.RetryOrThrow<DelegateResponse>( ex, updated => service.GetDelegateWithRetry( mailbox, updated ), "fetch the delegates", retryCount );
			}
		}
		#endregion

		#region ApplyDelegateChanges

		/// <summary>
		/// Applies delegates to the specified mailbox, this may include adding, removing or updating existing delegates.
		/// This util also deals with the resetting of permissions on the related Calendar folder(If available).
		/// </summary>
		/// <param name="service">The service wrapper.</param>
		/// <param name="mailbox">The mailbox to apply the update through to.</param>
		/// <param name="changes">The delegates to apply.</param>
		/// <param name="requests">Indicates who EWS will send meeting requests to when it receives meeting messages delegated from another user's mailbox.</param>
		/// <param name="isOnPremises">Indicates if the server is on-premises.</param>
		/// <returns>The call result.</returns>
		internal static EWSCallResult ApplyDelegatesWithRetry( this Service service, Mailbox mailbox, DelegateSettings.DelegateChanges changes, DeliverMeetingRequests requests, bool isOnPremises )
		{
			return service.ApplyDelegatesWithRetry( mailbox, changes, requests, isOnPremises, 0 );
		}
		/// <summary>
		/// Applies delegates to the specified mailbox, this may include adding, removing or updating existing delegates.
		/// </summary>
		/// <param name="service">The service endpoint.</param>
		/// <param name="mailbox">The mailbox to apply the update through to.</param>
		/// <param name="changes">The delegates updates/changes.</param>
		/// <param name="requests">Indicates who EWS will send meeting requests to when it receives meeting messages delegated from another user's mailbox.</param>
		/// <param name="isOnPremises">Indicates if the endpoint for the service is on-premises.</param>
		/// <param name="retryCount">The internal count of retries.</param>
		/// <returns>The call result.</returns>
		private static EWSCallResult ApplyDelegatesWithRetry( this Service service, Mailbox mailbox, DelegateSettings.DelegateChanges changes, DeliverMeetingRequests requests, bool isOnPremises, int retryCount )
		{
			// Failure is returned if no branch sets a different status.
			EWSCallResult status = EWSCallResult.Failure;
			
			using( var __tracer = new RuntimeSupport.AuditedBlock( new Operations.EWSOperation( "Service.ApplyDelegatesWithRetry", true ), false, false, false ) )
			{
				// A cancelled apply makes no server calls and returns Cancelled.
				if( !DelegateUtilities.ShouldCancelApplyDelegates( mailbox ) )
				{
					try
					{
						bool requiresOriginalCalendarPermissions = changes.RequiresOriginalCalendarPermissions();
						bool requiresUpdatedCalendarPermissions = changes.RequiresUpdatedCalendarPermissions();

						// Capture the calendar permissions before we started.
						IList<CalendarPermission> originalCalendarPermissions = null;
						// The original permissions must be read before any delegate is removed,
						// added or updated, because the later calculation needs the state from
						// before the changes.
						if( requiresOriginalCalendarPermissions )
						{
							CalendarFolder calendarFolder = service.GetCalendarFolder( mailbox, true );
							originalCalendarPermissions = calendarFolder.GetExistingPermissions( true );
						}

						// Now remove any delegates first.
						if( changes.DelegatesToDelete.Count > 0 )
						{
							__tracer.WriteLine( "Deleting {0} delegate(s) for mailbox '{1}' through EWS at '{2}'", changes.DelegatesToDelete.Count, mailbox.EmailAddress, service.Url );

							// Wrap up the impersonation call in a duplicate collection, we do this in case the service will modify the caller data, for us - the caller - this shouldn't matter
							// as we've already finished using the data, but it can cause problems if the caller data is being used later or by other operations (in turn blocking current operations).
							IList<UserId> delegateIds = UserIdExtensions.Duplicate( changes.DelegatesToDelete, isOnPremises, !isOnPremises );
							// Deletes run first, then adds, then updates. Each response is
							// validated with ThrowForAll, so a failed step stops the later ones
							// before they run.
							DelegateResponse response = service.RemoveDelegate( mailbox, delegateIds );
							response.Validate( service, InvalidResponseAction.ThrowForAll, __tracer, null );
						}

						// Now add any new delegates.
						if( changes.DelegatesToAdd.Count > 0 )
						{
							// Wrap up the impersonation call in a duplicate collection, we do this in case the service will modify the caller data, for us - the caller - this shouldn't matter
							// as we've already finished using the data, but it can cause problems if the caller data is being used later or by other operations (in turn blocking current operations).
							IList<DelegateUser> delegatesToAdd = DelegateUserExtensions.Duplicate( changes.DelegatesToAdd, isOnPremises, true );

							__tracer.WriteLine( "Adding {0} delegate(s) for mailbox '{1}' through EWS at '{2}'", delegatesToAdd.Count, mailbox.EmailAddress, service.Url );
							// The same DeliverMeetingRequests value goes to both the add call and
							// the update call.
							DelegateResponse response = service.AddDelegate( mailbox, delegatesToAdd, requests );
							response.Validate( service, InvalidResponseAction.ThrowForAll, __tracer, null );
						}

						// Now update any existing delegates.
						if( changes.DelegatesToUpdate.Count > 0 )
						{
							// Wrap up the impersonation call in a duplicate collection, we do this in case the service will modify the caller data, for us - the caller - this shouldn't matter
							// as we've already finished using the data, but it can cause problems if the caller data is being used later or by other operations (in turn blocking current operations).
							IList<DelegateUser> delegatesToUpdate = DelegateUserExtensions.Duplicate( changes.DelegatesToUpdate, isOnPremises, true );

							__tracer.WriteLine( "Updating {0} delegate(s) for mailbox '{1}' through EWS at '{2}'", delegatesToUpdate.Count, mailbox.EmailAddress, service.Url );
							DelegateResponse response = service.UpdateDelegate( mailbox, delegatesToUpdate, requests );
							response.Validate( service, InvalidResponseAction.ThrowForAll, __tracer, null );
						}

						// Once we are done we need to register the changes into the transaction.
						EWSTransaction transaction = EWSTransaction.GetCurrent();
						// The changes go into the transaction only after every delegate call has
						// succeeded, and before the calendar permissions are touched.
						if( transaction != null ) transaction.Add( changes );

						#region Check/Set the Calendar folder permissions

						// Now if we need to (re)apply delegates to the calendar folder we need to do it here.
						if( requiresOriginalCalendarPermissions || requiresUpdatedCalendarPermissions )
						{
							try
							{
								// The calendar folder is read again here, because the delegate
								// calls may have changed its permissions.
								CalendarFolder calendarFolder = service.GetCalendarFolder( mailbox, requiresUpdatedCalendarPermissions );

								IList<CalendarPermission> updatedCalendarPermissions = null;
								if( requiresUpdatedCalendarPermissions ) updatedCalendarPermissions = calendarFolder.GetExistingPermissions( true );

								IList<CalendarPermission> finalCalendarPermissions = changes.CalculateFinalCalendarPermissions( originalCalendarPermissions, updatedCalendarPermissions );
								if( finalCalendarPermissions != null ) // Can be null of the caller explicitly wants the permissions to remain the same.
								{
									SetFolderPermissionsResult result = service.SetCalendarFolderPermissions( calendarFolder, finalCalendarPermissions, isOnPremises );
									// A null result or any result other than Success is turned
									// into an exception, so the catch below reports it as a
									// calendar permission failure.
									if( result == null ) throw new NullReferenceException( "The FolderPermissions.SetCalendarFolderPermissions() method returned null" );
									if( result.Result != EWSCallResult.Success )
									{
										string operationResultDescription = result.Result.ToEnglishName();
										string error = String.Format( "The FolderPermissions.SetCalendarFolderPermissions() method returned a result of '{0}'", operationResultDescription );
										throw new ApplicationException( error, result.Exceptions.FirstOrDefault() );
									}
								}
							}
							catch( Exception ex )
							{
								// Any failure here, including a ServiceRequestException, is
								// wrapped before the outer catch can see it, so calendar
								// permission errors never trigger a retry.
								throw new ResetDelegateCalendarPermissionsException( String.Format( "Failed to reset the delegate calendar permissions on mailbox '{0}'", mailbox.EmailAddress ), ex );
							}
						}
						#endregion

						// The applied event fires only after both the delegate changes and the
						// calendar changes have succeeded.
						DelegateUtilities.OnDelegatesApplied( new DelegateUtilities.DelegateEventArgs( mailbox ) );
						status = EWSCallResult.Success;
					}
					catch( ServiceRequestException ex )
					{
						// A retry repeats the whole sequence from the start, including the read of
						// the original permissions.
						return service.RetryOrThrow<EWSCallResult>( ex, updated => service.ApplyDelegatesWithRetry( mailbox, changes, requests, isOnPremises, updated ), "apply the delegate changes", retryCount );
					}
				}
				else status = EWSCallResult.Cancelled;

				__tracer.SetReturnValue( status.ToEnglishName() );
			}

			return status;
		}
		#endregion
	}
}
