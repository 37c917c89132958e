/*
 * Holds the outcome of reading one mailbox's delegates: on success, the delegates and the
 * mailbox's meeting-request setting; on failure, the exceptions. Every constructor first chains to
 * the base constructor, which sets the defaults, and then fills in its own case. The constructors
 * that take exceptions choose the final Result from what they are given.
 * HasMailboxStoreUnavailableResponse searches the stored exceptions, and each one's inner chain,
 * for a mailbox-store-unavailable error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Independentsoft.Exchange;

using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;


namespace Evtalor.ExchangeWebServices.Delegates
{
	public class GetDelegatesResult
	{
		#region Constructors

		/// <summary>
		/// Base constructor: Delegates and Exceptions start as null and DeliverMeetingRequests as
		/// NoForward, so callers must null-check both lists whenever Result is not Success.
		/// </summary>
		internal GetDelegatesResult( IEWSObject mailbox, EWSCallResult result )
		{
			this.Mailbox = mailbox;
			this.Result = result;
			this.Delegates = null;
			this.DeliverMeetingRequests = DeliverMeetingRequests.NoForward;
			this.Exceptions = null;
		}

		internal GetDelegatesResult( IEWSObject mailbox, DelegateResponse response ) : this( mailbox, EWSCallResult.Success )
		{
			this.Delegates = new List<DelegateUser>( response.DelegateUserResponses.Count );
			foreach( DelegateUserResponse __item in response.DelegateUserResponses )
			{
				// Responses with no DelegateUser are skipped, so Delegates can hold fewer items
				// than DelegateUserResponses.
				if( __item.DelegateUser != null ) this.Delegates.Add( __item.DelegateUser );
			}
			this.DeliverMeetingRequests = response.DeliverMeetingRequests;
		}

		internal GetDelegatesResult( IEWSObject mailbox, Exception exception ) : this( mailbox, EWSCallResult.ExceptionThrown )
		{
			this.Exceptions = new List<Exception>(1);
			this.Exceptions.Add( exception );
			// A NoEWSServersException replaces the general ExceptionThrown with the more specific
			// NoEWSServersFound.
			if( exception is NoEWSServersException ) this.Result = EWSCallResult.NoEWSServersFound;
		}

		internal GetDelegatesResult( IEWSObject mailbox, IList<Exception> exceptions ) : this( mailbox, EWSCallResult.Failure )
		{
			this.Exceptions = exceptions;
			// The list is stored as given. Result stays Failure when it is null or empty, and
			// becomes ExceptionThrown as soon as it holds any item.
			if( !exceptions.IsNullOrEmpty<Exception>() ) this.Result = EWSCallResult.ExceptionThrown;
		}

		#endregion

		#region Properties

		public IEWSObject Mailbox { get; private set; }

		public EWSCallResult Result { get; private set; }

		public List<DelegateUser> Delegates { get; private set; }

		public DeliverMeetingRequests DeliverMeetingRequests { get; set; }

		public IList<Exception> Exceptions { get; private set; }

		#endregion

		#region Methods

		public bool HasMailboxStoreUnavailableResponse()
		{
			bool __result = false;

			if( this.Exceptions != null )
			{
				foreach( Exception ex in this.Exceptions )
				{
					// Stops at the first exception whose chain matches. Returns false when
					// Exceptions is null or empty.
					__result = HasMailboxStoreUnavailableResponse( ex );
					if( __result ) break;
				}
			}

			return __result;
		}

		/// <summary>
		/// Checks one exception for an ErrorMailboxStoreUnavailable response code, or for a wrapper
		/// that reports the store unavailable. If neither matches, it recurses into InnerException
		/// until it finds a match or reaches null.
		/// </summary>
		private static bool HasMailboxStoreUnavailableResponse( Exception ex )
		{
			bool __result = false;

			if( ex != null )
			{
				// Check for Exceptions.WebServiceResponseException.
				if( !__result )
				{
					ExchangeWebServicesResponseException ewsResponseException = ex as ExchangeWebServicesResponseException;
					if( ewsResponseException != null && ewsResponseException.Response != null )
					{
						__result = ( ewsResponseException.Response.ResponseCode == ResponseCode.ErrorMailboxStoreUnavailable );
					}
				}

				// Check for Exceptions.ServiceRequestException.
				if( !__result )
				{
					ExchangeWebServicesServiceRequestException ewsSvcRequestException = ex as ExchangeWebServicesServiceRequestException;
					if( ewsSvcRequestException != null && ewsSvcRequestException.Wrapper != null )
					{
						__result = ewsSvcRequestException.Wrapper.IsMailboxStoreUnavailable();
					}
				}

				// Then recurse for inner, as needed.
				if( !__result ) __result = HasMailboxStoreUnavailableResponse( ex.InnerException );
			}

			return __result;
		}
		#endregion
	}
}
