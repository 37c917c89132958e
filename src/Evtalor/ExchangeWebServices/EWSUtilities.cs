/*
 * Locates Exchange Web Services endpoints for an e-mail address, and resolves mailboxes from
 * directory paths. GetExchangeWebServicesServers is the entry point. It uses a configured EWS URL
 * or autodiscover URL when one is set. Otherwise it walks a fixed chain of steps (directory
 * service connection points, HTTP redirect, the autodiscover subdomain, the domain root, DNS SRV
 * records) and stops at the first step that yields servers. Each autodiscover URL is queried
 * through DiscoverEWSServersForEmailAddress and GetEWSServerFromAutodiscoverService, which recurse
 * when the service redirects to another URL or e-mail address. A list of tested URL/address keys
 * is shared across one discovery run, a per-thread set of redirected addresses stops address
 * redirect cycles, and the discovery methods poll the static CancelOperation event between steps,
 * dropping what they found once cancellation is reported.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Independentsoft.Exchange;
using Independentsoft.Exchange.Autodiscover;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Dns;
using ErrorCode = Independentsoft.Exchange.Autodiscover.ErrorCode;

namespace Evtalor.ExchangeWebServices
{
	public static class EWSUtilities
	{
		/// <summary>
		/// Accepts a redirect target only if its path contains an /autodiscover/ segment,
		/// optionally followed by more segments, and then autodiscover.xml, ignoring case. For
		/// example '/autodiscover/autodiscover.xml' and '/Autodiscover/eu/autodiscover.xml' match,
		/// while '/ews/exchange.asmx' does not. The pattern is not anchored, so the match may sit
		/// anywhere within the path.
		/// </summary>
		private static readonly Regex RedirectValidator = new Regex("/autodiscover/([^/]+/)*autodiscover.xml", RegexOptions.Compiled|RegexOptions.IgnoreCase);

		/// <summary>
		/// Email addresses whose redirect is currently being followed on this thread.
		/// </summary>
		[ThreadStatic]
		private static HashSet<string> redirectedEmailAddresses;

		/// <summary>
		/// Passes report as true, so the starting settings are written to the audit log; the
		/// recursive calls made for redirected addresses pass false instead.
		/// </summary>
		public static EWSServerCollection GetExchangeWebServicesServers(string emailAddress, EWSSettingsBase settings)
		{
			return GetExchangeWebServicesServers(emailAddress, settings, true);
		}

		/// <summary>
		/// Resolves a directory path to a user and pairs it with the environment as a mailbox;
		/// returns null when no user is found. Exceptions from the lookup are passed to the audited
		/// block's handler rather than handled here.
		/// </summary>
		public static EWSMailbox GetMailboxFromPath(string path,
			EWSEnvironment environment, ADSearchConfiguration searchConfiguration)
		{
			Guard.NotNull(nameof(path), path);
			Guard.NotNull(nameof(environment), environment);
			Guard.NotNull(nameof(searchConfiguration), searchConfiguration);

			if (!environment.IsValid(true, false, null, true))
				throw new ArgumentException("The supplied environment is not valid", nameof(environment));

			// The AllDomains query mode is rejected before any lookup, so only the narrower search
			// modes reach the directory.
			if (searchConfiguration.Mode == ADSearchConfiguration.QueryMode.AllDomains)
				throw new ArgumentException("The search configuration is set to query all known domains", nameof(searchConfiguration));

			EWSMailbox mailbox = null;

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(GetMailboxFromPath), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				try
				{
					auditedBlock.WriteLine("Looking for mailbox with path '{0}'...", path);

					var user = ActiveDirectoryUtilities.GetObjectFromPath<ADUser>(path, searchConfiguration);

					if (user != null)
						mailbox = new EWSMailbox(user, environment);
				}
				catch (Exception exception)
				{ auditedBlock.HandleFrameworkException(exception); }
				finally
				{
					// Runs whether or not the lookup threw, so the audit entry records an outcome
					// in every case.
					if (mailbox != null)
						auditedBlock.SetMethodResult("Found mailbox '{0}'", mailbox.DirectoryUser.DisplayOrCommonName);
					else
						auditedBlock.SetMethodResult("Failed to find the specified mailbox");
				}
			}
			return mailbox;
		}

		/// <summary>
		/// Performs the plain-HTTP redirect step of autodiscover for a host and returns the
		/// validated HTTPS redirect target. Returns null when there is no redirect, when the target
		/// fails validation, or when the request throws.
		/// </summary>
		internal static string GetAutodiscoverRedirectUrl(string domainName)
		{
			string redirectUrl = null;

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(GetAutodiscoverRedirectUrl), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				auditedBlock.WriteLine("Checking for redirect for domain '{0}'...", domainName);

				try
				{
					string url = null;

					if (domainName.StartsWith("autodiscover.", StringComparison.OrdinalIgnoreCase))
						url = "http://" + domainName + "/autodiscover/autodiscover.xml";
					else
						url = "http://autodiscover." + domainName + "/autodiscover/autodiscover.xml";

					auditedBlock.WriteLine("Checking for redirect on '{0}'...", url);

					// The client requests the Autodiscover URL
					var req = (HttpWebRequest)WebRequest.Create(url);
					req.Method = "GET";
					// Automatic redirects are off so the redirect response itself comes back and
					// its Location header can be checked before anything follows it; no
					// credentials are sent up front on this unencrypted request.
					req.AllowAutoRedirect = false;
					req.PreAuthenticate = false;

					using (var response = req.GetResponse())
					{
						// Any non-redirect response leaves redirectUrl null.
						if (response.IsRedirection())
						{
							auditedBlock.WriteLine("A redirection response was received from '{0}'", url);

							// The client reads the Location redirection, and uses it to get the Autodiscover endpoint
							var location = response.Headers[HttpResponseHeader.Location];

							if (!location.IsNullOrWhiteSpace())
							{
								var locationUri = new Uri(response.ResponseUri, location);

								var matches = RedirectValidator.Match(locationUri.AbsolutePath);

								// Both checks must pass: the target must use HTTPS and its path
								// must match RedirectValidator. Otherwise a warning naming the
								// failed check is logged and null is returned.
								if ((locationUri.Scheme == Uri.UriSchemeHttps) && matches.Success)
								{
									redirectUrl = locationUri.OriginalString;

									auditedBlock.WriteLine("Found redirect URL '{0}'", redirectUrl);
								}
								else
								{
									if (locationUri.Scheme != Uri.UriSchemeHttps)
										auditedBlock.WriteLine("WARNING: The redirect URL '{0}' is not a valid scheme", locationUri.OriginalString);
									else
										auditedBlock.WriteLine("WARNING: The redirect URL '{0}' failed validation", locationUri.OriginalString);
								}
							}
							else
								auditedBlock.WriteLine("ERROR: There was no 'Location' header found in the response");
						}
					}
				}
				catch (Exception exception)
				{
					// Request failures are logged here and not rethrown, so an unreachable
					// redirect host just yields null and the caller records that no redirect was
					// found.
					ApplicationLog.WriteFrameworkException(exception, operation);

					var wrapper = WebExceptionWrapper.FromException(exception);

					// Log exceptions for possible investigation
					wrapper?.WriteExtendedDetails(true);
				}
			}
			return redirectUrl;
		}

		/// <summary>
		/// Discovery driver; report only controls the initial logging of settings. Throws
		/// ArgumentException when the address has no '@'. The collection is cleared if cancellation
		/// is in effect when the method finishes.
		/// </summary>
		internal static EWSServerCollection GetExchangeWebServicesServers(string emailAddress, EWSSettingsBase settings, bool report)
		{
			string domainName = null;

			Guard.NotNullEmptyOrWhitespace(nameof(emailAddress), emailAddress);
			Guard.NotNull(nameof(settings), settings);

			int index = emailAddress.IndexOf("@");

			if (index == -1)
				throw new ArgumentException("Invalid email address (unable to determine domain)", nameof(emailAddress));

			domainName = emailAddress.Substring(index + 1);

			var serverDetails = new EWSServerCollection();

			// Checked before any work, so a run that is already cancelled only logs and returns an
			// empty collection.
			var cancelAutoDiscover = ShouldCancelAutodiscover();

			// Starts true, and is cleared when a fixed EWS URL fails its connectivity test or a
			// configured autodiscover URL query completes. While false, the standard discovery
			// chain below is skipped.
			bool anyConnectionSuccess = true;

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(GetExchangeWebServicesServers), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				if (!cancelAutoDiscover)
				{
					if (report)
					{
						auditedBlock.WriteLine("Determining available EWS Servers for email address '{0}'", emailAddress);

						// Settings details are logged only when raw data logging is on and only on
						// a reported call, not on redirect recursion.
						if (ApplicationLog.RawDataLogging)
						{
							var typeName = settings.Type.ToEnglishName();

							auditedBlock.WriteLine("Settings Type: {0}", typeName);

							settings.Credentials.ReportTo(auditedBlock);

							if (!settings.FixedEwsUrl.IsNullOrWhiteSpace())
								auditedBlock.WriteLine("Fixed EWS Url: {0}", settings.FixedEwsUrl);

							if (!settings.AutodiscoverUrl.IsNullOrWhiteSpace())
								auditedBlock.WriteLine("Fixed autodiscover Url: {0}", settings.AutodiscoverUrl);
						}
					}

					// A fixed EWS URL takes precedence over a fixed autodiscover URL; at most one
					// of the two branches runs.
					if (!settings.FixedEwsUrl.IsNullOrWhiteSpace())
					{
						// Fix the EWS URL for this call, if necessary, and build an EWSServer object

						auditedBlock.WriteLine("Using fixed EWS URL: {0}", settings.FixedEwsUrl);

						var identity = new UserIdentity(IdentityType.EmailAddress, emailAddress);

						var server = EWSServer.Build(settings.FixedEwsUrl, identity, settings.Credentials, settings.Type);

						// The fixed server is tested only when a test mechanism is configured. A
						// failed test leaves the collection empty and also blocks the fallback
						// chain, so the method returns no servers.
						if (settings.TestMechanism != null)
						{
							bool autoDiscover = !server.UsingDefaultCredentials;

							var result = server.TestConnectivity(autoDiscover, settings.TestMechanism.Value);

							serverDetails.AddStepTaken("Result of connectivity test to '{0}': {1}", server.ResolvedUrl, result.Message);

							if (result.Success)
								serverDetails.Add(server, EWSServerCollection.AddServerStepTaken.AsStepTakenFixed);
							else
								anyConnectionSuccess = false;
						}
						else
							serverDetails.Add(server, EWSServerCollection.AddServerStepTaken.AsStepTakenFixed);

						// Polled again after each step, so a cancellation raised during the
						// network calls stops the remaining steps.
						cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
					}
					else if (!settings.AutodiscoverUrl.IsNullOrWhiteSpace())
					{
						auditedBlock.WriteLine("Querying the fixed autodiscover URL...");

						settings.Credentials.ReportTo(auditedBlock);

						try
						{
							// A fresh tested-combinations list per run keeps keys from one call
							// from suppressing queries in another, while redirects followed within
							// this run share it.
							var autodiscoverTestedCombinations = new List<string>();

							var servers = DiscoverEWSServersForEmailAddress(emailAddress, settings.AutodiscoverUrl, settings, autodiscoverTestedCombinations);

							serverDetails.AddRange(servers);

							// Reached only when the query did not throw. Clearing the flag keeps
							// the fallback chain from running after a configured autodiscover URL.
							// An exception skips this line and leaves the chain enabled if no
							// servers were added.
							anyConnectionSuccess = false;
						}
						catch (Exception exception)
						{ auditedBlock.HandleFrameworkException(exception); }

						cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
					}
				}
				else
					auditedBlock.WriteLine("Autodiscover has been cancelled before this method was called; no action will be taken");

				// Fallback chain: each step runs only while no servers have been found and no
				// cancellation is in effect, so the first step that yields servers ends discovery.
				if (serverDetails.IsEmpty)
				{
					if (anyConnectionSuccess && !cancelAutoDiscover)
					{
						// One list is shared by all steps, so the same URL and address pair is not
						// queried twice, for instance when the SCP and SRV steps lead to the same
						// autodiscover URL.
						var autodiscoverTestedCombinations = new List<string>();

						// For Microsoft-hosted domains the subdomain and root-domain HTTPS steps
						// below are skipped.
						bool isMicrosoftDomain = Office365Settings.IsOnMicrosoftDomain(domainName);

						if (serverDetails.IsEmpty && !cancelAutoDiscover)
						{
							if (settings.NoScpLookup)
							{
								auditedBlock.WriteLine("NOTE: Skipping the SCP lookup step of the autodiscover process");

								serverDetails.AddStepTaken("Skipping SCP lookup for domain");
							}
							else
							{
								serverDetails.AddStepTaken("Searching the domain for Service Connection Points");

								try
								{
									// Service connection point URLs are read from Active
									// Directory; blank entries are skipped in the loop below.
									var serviceConnectionPointUrls = ActiveDirectoryUtilities.GetExchangeServiceConnectionPointURLs(null);

									if (serviceConnectionPointUrls != null && serviceConnectionPointUrls.Count > 0)
									{
										auditedBlock.WriteLine("Found {0} SCP(s) in Active Directory", serviceConnectionPointUrls.Count);

										if (serviceConnectionPointUrls.Count == 1)
											serverDetails.AddStepTaken("Found one Service Connection Point in the domain");
										else
											serverDetails.AddStepTaken("Found {0} Service Connection Points in the domain", serviceConnectionPointUrls.Count);

										// Each SCP URL is queried in turn and the results
										// accumulate. The loop ends early when a query was
										// redirected to Office 365 or when cancellation is
										// reported.
										foreach (var serviceConnectionPointUrl in serviceConnectionPointUrls)
										{
											if (!serviceConnectionPointUrl.IsNullOrWhiteSpace())
											{
												var servers = DiscoverEWSServersForEmailAddress(emailAddress, serviceConnectionPointUrl, settings, autodiscoverTestedCombinations);

												if (servers != null)
												{
													serverDetails.AddRange(servers);

													if (servers.WasRedirectedToOffice365)
														break;
												}
											}

											cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);

											if (cancelAutoDiscover)
												break;
										}
									}
									else
									{
										auditedBlock.WriteLine("WARNING: No SCPs were found in Active Directory");

										serverDetails.AddStepTaken("No Service Connection Points were found in the domain");
									}
								}
								catch (Exception exception)
								{
									auditedBlock.HandleFrameworkException(exception);
								}
							}

							cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
						}

						if (serverDetails.IsEmpty && !cancelAutoDiscover)
						{
							if (settings.NoHttpRedirect)
							{
								auditedBlock.WriteLine("NOTE: Skipping the HTTP Redirect step of the autodiscover process");

								serverDetails.AddStepTaken("Skipping HTTP redirect for domain '{0}'", domainName);
							}
							else
							{
								serverDetails.AddStepTaken("Checking for HTTP redirect for domain '{0}'", domainName);

								// Uses the plain-HTTP check above; only a validated HTTPS target
								// is then queried.
								string autodiscoverRedirectUrl = GetAutodiscoverRedirectUrl(domainName);

								if (!autodiscoverRedirectUrl.IsNullOrWhiteSpace())
								{
									var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverRedirectUrl, settings, autodiscoverTestedCombinations);

									serverDetails.AddRange(servers);
								}
								else
									serverDetails.AddStepTaken("No redirect URL was found for the domain");
							}

							cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
						}

						if (serverDetails.IsEmpty && !cancelAutoDiscover)
						{
							if (settings.NoHttpsAutoDiscoverDomain || isMicrosoftDomain)
							{
								auditedBlock.WriteLine("NOTE: Skipping querying the autodiscover subdomain of the default domain during the autodiscover process");

								serverDetails.AddStepTaken("Skipping query of sub-domain for domain '{0}'", domainName);
							}
							else
							{
								var autodiscoverSubdomainUrl = "https://autodiscover." + domainName + "/autodiscover/autodiscover.xml";

								var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverSubdomainUrl, settings, autodiscoverTestedCombinations);

								serverDetails.AddRange(servers);
							}

							cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
						}

						if (serverDetails.IsEmpty && !cancelAutoDiscover)
						{
							if (settings.NoHttpsRootDomain || isMicrosoftDomain)
							{
								auditedBlock.WriteLine("NOTE: Skipping querying the default root domain during the autodiscover process");

								serverDetails.AddStepTaken("Skipping query of root of domain '{0}'", domainName);
							}
							else
							{
								var autodiscoverRootUrl = "https://" + domainName + "/autodiscover/autodiscover.xml";

								var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverRootUrl, settings, autodiscoverTestedCombinations);

								serverDetails.AddRange(servers);
							}

							cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
						}

						if (serverDetails.IsEmpty && !cancelAutoDiscover)
						{
							if (settings.NoSrvLookup)
							{
								auditedBlock.WriteLine("NOTE: Skipping querying SRV records during the autodiscover process");

								serverDetails.AddStepTaken("Skipping SRV record lookup for domain '{0}'", domainName);
							}
							else
							{
								serverDetails.AddStepTaken("Checking for SRV DNS records for domain '{0}'", domainName);

								// Returns null when no SRV records exist or when cancellation was
								// reported right after the DNS lookup.
								var servers = DiscoverEWSServersFromSRVRecords(emailAddress, domainName, settings, autodiscoverTestedCombinations);

								serverDetails.AddRange(servers);
							}

							cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);
						}
					}
				}
			}

			// Checked once more after the audited block closes, so a cancellation reported at the
			// very end still empties the result.
			cancelAutoDiscover |= ShouldCancelAutodiscover();

			if (cancelAutoDiscover)
				serverDetails.Clear();

			return serverDetails;
		}

		/// <summary>
		/// Queries one autodiscover URL and turns the outcome into a server collection. The
		/// collection holds servers found directly, an Office 365 entry for a redirect there, or
		/// the servers found by rerunning full discovery for any other redirected address.
		/// Exceptions are logged, not thrown, so callers get an empty collection on failure.
		/// </summary>
		private static EWSServerCollection DiscoverEWSServersForEmailAddress(string emailAddress, string autodiscoverUrl, EWSSettingsBase settings, List<string> testedCombinations)
		{
			var result = new EWSServerCollection();

			var cancelAutoDiscover = ShouldCancelAutodiscover();

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(DiscoverEWSServersForEmailAddress), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				if (!cancelAutoDiscover)
				{
					// Avoid spurious exceptions
					ApplicationLog.SetHandleExceptionsSilently();

					try
					{
						result.AddStepTaken("Querying autodiscover service '{0}' for email address '{1}'", autodiscoverUrl, emailAddress);

						// Passing null for identity makes the service call build an e-mail
						// identity from the address.
						var getServersResult = GetEWSServerFromAutodiscoverService(autodiscoverUrl, null, emailAddress, settings, testedCombinations);

						if (getServersResult != null)
						{
							// When AddFromResult reports false, the result's error text and any
							// redirect address are examined instead.
							if (!result.AddFromResult(getServersResult))
							{
								if (!getServersResult.ErrorMessage.IsNullOrWhiteSpace())
									result.AddStepTaken(getServersResult.ErrorMessage);

								if (getServersResult.HasRedirectEmailAddress)
								{
									// Office 365 redirects are recorded as an Office 365 entry
									// rather than being followed by recursion.
									if (getServersResult.IsRedirectToOffice365())
									{
										result.AddStepTaken("The request has been redirected to Office 365 email address '{0}'...", getServersResult.RedirectEmailAddress);

										auditedBlock.WriteLine("Redirecting to Office 365 email address '{0}'...", getServersResult.RedirectEmailAddress);

										result.AddOffice365(getServersResult.RedirectEmailAddress, true);
									}
									else
									{
										result.AddStepTaken("The request has been redirected to email address '{0}'...", getServersResult.RedirectEmailAddress);

										auditedBlock.WriteLine("Redirecting to email address '{0}'...", getServersResult.RedirectEmailAddress);

										var redirectKey = getServersResult.RedirectEmailAddress.ToLowerInvariant();

										// A ThreadStatic field starts as null on each thread, so
										// the set is created on first use per thread.
										if (redirectedEmailAddresses == null)
											redirectedEmailAddresses = new HashSet<string>();

										// Add returns false when the address is already being
										// followed further up this thread's call chain, which
										// stops an A-to-B-to-A redirect loop from recursing
										// forever.
										if (redirectedEmailAddresses.Add(redirectKey))
										{
											try
											{
												// Recurse using the supplied email address, but don't report the startup parameters
												var servers = GetExchangeWebServicesServers(getServersResult.RedirectEmailAddress, settings, false);

												result.AddRange(servers);
											}
											finally
											{
												// Removing the key as the recursion unwinds limits
												// the guard to the current chain, so a later,
												// unrelated redirect to the same address can still
												// be followed.
												redirectedEmailAddresses.Remove(redirectKey);
											}
										}
										else
											auditedBlock.WriteLine("E-mail address '{0}' is already being processed; the redirect will not be followed again", getServersResult.RedirectEmailAddress);
									}
								}
								else if (getServersResult.ConnectionFailure)
									auditedBlock.WriteLine("The server is not available; no further connection attempts will be made");
							}
						}
					}
					catch (Exception exception)
					{
						ApplicationLog.WriteFrameworkException(exception, operation);
					}
					finally
					{
						// Runs on every path through the try, so the silent exception mode set
						// above is restored even when the query throws.
						ApplicationLog.SetHandleExceptionsNormally();
					}
				}
			}

			cancelAutoDiscover |= ShouldCancelAutodiscover();

			if (cancelAutoDiscover)
				result.Clear();

			return result;
		}

		/// <summary>
		/// Handles the DNS SRV step: looks up the autodiscover SRV records for the domain and, for
		/// each target host, tries the host root, then its autodiscover subdomain, then its
		/// plain-HTTP redirect, until one yields servers. Returns null when there are no records or
		/// cancellation was reported right after the lookup. Otherwise it returns one collection
		/// holding the results of every record tried.
		/// </summary>
		private static EWSServerCollection DiscoverEWSServersFromSRVRecords(string emailAddress, string domainName, EWSSettingsBase settings, List<string> testedCombinations)
		{
			EWSServerCollection result = null;

			bool cancelAutoDiscover = false;

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(DiscoverEWSServersFromSRVRecords), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				auditedBlock.WriteLine("Checking for SRV record for domain '{0}'...", domainName);

				// 'example.com' gives the record name '_autodiscover._tcp.example.com'.
				var srvRecordName = "_autodiscover._tcp." + domainName;

				var srvRecords = Common.Dns.DnsClient.Default.LookupSrvRecords(srvRecordName, false, false, true, true);

				cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);

				if (!srvRecords.IsNullOrEmpty() && !cancelAutoDiscover)
				{
					// Records are sorted by their own comparison, and hosts are tried in that
					// order.
					srvRecords.Sort();

					result = new EWSServerCollection();

					// Every record is processed; finding servers for one host does not end the
					// loop, only cancellation does.
					foreach (var srvRecord in srvRecords)
					{
						var hostName = srvRecord.NameTarget;

						auditedBlock.WriteLine("Processing candidate SRV record '{0}'...", hostName);

						bool serverAdded = false;

						if (!serverAdded)
						{
							var autodiscoverUrl = "https://" + hostName + "/autodiscover/autodiscover.xml";

							var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverUrl, settings, testedCombinations);

							if (servers != null)
							{
								result.AddRange(servers);

								serverAdded = servers.HasServers;
							}
						}

						if (!serverAdded && !hostName.StartsWith("autodiscover.", StringComparison.OrdinalIgnoreCase))
						{
							var autodiscoverUrl = string.Format("https://autodiscover.{0}/autodiscover/autodiscover.xml", hostName);

							var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverUrl, settings, testedCombinations);

							if (servers != null)
							{
								result.AddRange(servers);

								serverAdded = servers.HasServers;
							}
						}

						if (!serverAdded)
						{
							// Last attempt for this host: the plain-HTTP redirect check, queried
							// only when it returns a validated HTTPS target.
							string autodiscoverUrl = GetAutodiscoverRedirectUrl(hostName);

							if (autodiscoverUrl != null)
							{
								var servers = DiscoverEWSServersForEmailAddress(emailAddress, autodiscoverUrl, settings, testedCombinations);

								if (servers != null)
								{
									result.AddRange(servers);

									serverAdded = servers.HasServers;
								}
							}
						}

						cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);

						if (cancelAutoDiscover)
							break;
					}
				}
			}

			cancelAutoDiscover |= ShouldCancelAutodiscover();

			if (cancelAutoDiscover)
				result?.Clear();

			return result;
		}

		/// <summary>
		/// Queries one autodiscover endpoint for one mailbox and wraps the server, redirect
		/// address, error text, and connection and authorisation flags in a GetEWSServerResult.
		/// Throws ArgumentNullException for a blank URL, for a missing identity and address, or for
		/// a user principal name identity. Apart from the repeated server-busy case, failures
		/// during the query are recorded in the result rather than thrown.
		/// </summary>
		internal static GetEWSServerResult GetEWSServerFromAutodiscoverService(string autodiscoverUrl,
			UserIdentity identity, string emailAddress, EWSSettingsBase settings, List<string> testedCombinations)
		{
			if (autodiscoverUrl.IsNullOrWhiteSpace())
				throw new ArgumentNullException(nameof(autodiscoverUrl), "The autodiscover Url has not been specified");

			if (identity == null && emailAddress.IsNullOrWhiteSpace())
				throw new ArgumentNullException(nameof(identity) + '/' + nameof(emailAddress), "Either the identity or the e-mail address must be specified");

			if (identity != null && identity.Type == IdentityType.UserPrincipalName)
				throw new ArgumentNullException(nameof(identity), "Unable to use the User Principal Name for autodiscover");

			EWSServer server = null;

			string redirectEmailAddress = null;
			string errorMessage = null;

			bool connectionFailure = false; // e.g. the web server cannot be contacted
			bool unauthorizedError = false;

			bool cancelAutoDiscover = false;
			bool skipAction = false;

			cancelAutoDiscover = ShouldCancelAutodiscover();

			var operation = new EWSOperation(nameof(EWSUtilities) + "." + nameof(GetEWSServerFromAutodiscoverService), true);

			using (var auditedBlock = new AuditedBlock(operation))
			{
				if (!cancelAutoDiscover)
				{
					// Note that when the method is redirected back to the calling code, we cannot tell the
					// difference between identity or email address, and whether both were supplied. This comes
					// out in the custom URL. The code assumes it was as successful via e-mail address, so
					// it would continue down that path... there is remote chance that this might affect
					// the outcome but it is a negligible cost and avoids considerable complexity in arranging
					// for callers to override the outcome because they wanted to pass both...

					if (identity != null && emailAddress.IsNullOrWhiteSpace())
						emailAddress = identity.Identity;
					else if (identity == null && !emailAddress.IsNullOrWhiteSpace())
						identity = new UserIdentity(IdentityType.EmailAddress, emailAddress);

					var key = (autodiscoverUrl + '#' + emailAddress).ToLowerInvariant();

					if (!testedCombinations.Contains(key))
						testedCombinations.Add(key);
					else
					{
						auditedBlock.WriteLine("E-mail address '{0}' already tested at '{1}'...", emailAddress, autodiscoverUrl);

						skipAction = true;
					}
				}
				else
					auditedBlock.WriteLine("Autodiscover has been cancelled before this method was called; no action will be taken");

				// Each pass sets exitLoop to true at its start; only the server-busy handling in
				// the finally block sets it back to false.
				bool exitLoop = cancelAutoDiscover | skipAction;

				int tryNumber = 0;

				while (!exitLoop)
				{
					bool serverIsBusy = false;

					try
					{
						exitLoop = true;

						tryNumber++;

						auditedBlock.WriteLine("Querying autodiscover service at '{0}' using e-mail address '{1}'", autodiscoverUrl, emailAddress);

						var userAgent = Utilities.GetUserAgent();

						// Only use properties that we will use; beware, these properties make the method take
						// a very long time (15-30 seconds!)
						var autodiscoverService = new AutodiscoverService(autodiscoverUrl, settings.Credentials, userAgent);
						autodiscoverService.RequestServerVersion = RequestServerVersion.Exchange2013;

						var types = new List<Independentsoft.Exchange.Autodiscover.UserSettingName>();

						// Needed for version and configuration
						types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.Version);
						types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.EwsExternalUrl);

						// Needed for configuration
						types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.InternalMailboxServer);
						types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.ExternalMailboxServer);

						if (settings.ReadPublicFolderInformation)
						{
							// Public Folder support - either of these may be missing if there is no public folder server
							types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.PublicFolderServer);
							types.Add(Independentsoft.Exchange.Autodiscover.UserSettingName.PublicFolderInformation);
						}

						// Only one address is sent, so exactly one user response is expected
						// below; any other count raises an exception that becomes the error
						// message.
						var autodiscoverResponse = autodiscoverService.GetUserSettings(emailAddress, types);

						// No need to check rest of the codes

						if (autodiscoverResponse.ErrorCode == ErrorCode.NoError)
						{
							// Response may be null if the user's e-mail address is not known to the service

							if ((autodiscoverResponse.UserResponses != null) && (autodiscoverResponse.UserResponses.Count == 1))
							{
								var response = autodiscoverResponse.UserResponses[0];

								if (response.ErrorCode == ErrorCode.NoError)
								{
									// Every returned setting and setting error is written out only
									// when raw data logging is on.
									if (ApplicationLog.RawDataLogging)
									{
										if (response.UserSettings != null)
										{
											auditedBlock.WriteLine("Found {0} user setting(s)", response.UserSettings.Count);

											foreach (var setting in response.UserSettings)
												auditedBlock.WriteLine("  {0} = {1}", setting.Name, setting.Value);
										}

										if (!response.UserSettingErrors.IsNullOrEmpty())
										{
											auditedBlock.WriteLine("Found {0} user setting error(s)", response.UserSettingErrors.Count);

											foreach (var setting in response.UserSettingErrors)
											{
												var code = setting.ErrorCode.ToEnglishName();
												auditedBlock.WriteLine("  {0} = {1}, {2}", setting.SettingName, code, setting.ErrorMessage);
											}
										}
									}

									// Do not attempt to validate the server response

									server = response.BuildServer(autodiscoverUrl, identity, settings.Credentials, settings.Type);

									// A null server means required settings were missing from the
									// response; the result then carries neither a server nor an
									// error message.
									if (server != null)
									{
										var version = server.ResolvedVersion;

										if (!string.IsNullOrWhiteSpace(version))
											auditedBlock.WriteLine("Found Exchange Server at {0} v{1}", server.ResolvedUrl, version);
										else
											auditedBlock.WriteLine("Found Exchange Server at {0} (Unknown Version)", server.ResolvedUrl);
									}
									else
										auditedBlock.WriteLine("Unable to determine the server details as some settings were missing from the response");
								}
								else if (response.ErrorCode == ErrorCode.RedirectUrl)
								{
									// See http://msdn.microsoft.com/en-us/library/exchange/ff954079(v=exchg.140).aspx

									var redirectUrl = response.RedirectTarget;

									// The EWSException and NullReferenceException thrown in these
									// branches are caught by the general handler below and become
									// the result's error message.
									if (!redirectUrl.IsNullOrWhiteSpace())
									{
										auditedBlock.WriteLine("The autodiscover response has redirected to a new URL: {0}", redirectUrl);

										// Only HTTPS redirect URLs are followed, by recursing with
										// the same identity and tested-combinations list. The
										// recursion's result is returned as is, and a URL already
										// tried for this address is skipped by the key check.
										if (redirectUrl.StartsWith(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
											return GetEWSServerFromAutodiscoverService(redirectUrl, identity, emailAddress, settings, testedCombinations);
										else
											throw new EWSException("The redirect URL returned by the autodiscover server ('" + redirectUrl + "') is not an HTTPS URL; the response is being considered invalid");
									}
									else
										throw new NullReferenceException("The redirect URL was not supplied with the autodiscover response");
								}
								else if (response.ErrorCode == ErrorCode.RedirectAddress)
								{
									// An address redirect is not followed here; it is returned in
									// the result so that DiscoverEWSServersForEmailAddress can
									// rerun discovery for it. A redirect back to the same address,
									// ignoring case, is treated as invalid.
									var responseRedirectEmailAddress = response.RedirectTarget;

									if (!responseRedirectEmailAddress.IsNullOrWhiteSpace())
									{
										// If the response contains the same e-mail address, then something is
										// badly wrong with the server!!!

										if (!responseRedirectEmailAddress.Equals(emailAddress, StringComparison.OrdinalIgnoreCase))
										{
											auditedBlock.WriteLine("The autodiscover response has redirected to a new e-mail address: {0}", responseRedirectEmailAddress);

											redirectEmailAddress = responseRedirectEmailAddress;
										}
										else
											throw new EWSException("The email address returned by the autodiscover server ('" + responseRedirectEmailAddress + "') matches the requested address; the response is being considered invalid");
									}
									else
										throw new NullReferenceException("The redirect email address was not supplied with the autodiscover response");
								}
								else if (response.ErrorCode == ErrorCode.ServerBusy)
									serverIsBusy = true;
								else
								{
									var code = response.ErrorCode.ToEnglishName();

									auditedBlock.WriteLine("Invalid user response: {0}, {1}", code, response.ErrorMessage);

									// The error text is the message followed by the readable code
									// in parentheses, or 'Failed to read settings: ' plus the code
									// when the message is blank.
									if (response.ErrorMessage.IsNullOrWhiteSpace())
										errorMessage = "Failed to read settings: " + code;
									else
										errorMessage = response.ErrorMessage + " (" + code + ')';
								}
							}
							else
								throw new ApplicationException("Unexpected user response returned");
						}
						else if (autodiscoverResponse.ErrorCode == ErrorCode.ServerBusy)
							serverIsBusy = true;
						else
						{
							// A top-level error other than ServerBusy is reported the same way as
							// a per-user error.
							var code = autodiscoverResponse.ErrorCode.ToEnglishName();

							auditedBlock.WriteLine("Failed to read settings: {0}, {1}", code, autodiscoverResponse.ErrorMessage);

							if (string.IsNullOrWhiteSpace(autodiscoverResponse.ErrorMessage))
								errorMessage = "Failed to read settings: " + code;
							else
								errorMessage = autodiscoverResponse.ErrorMessage + " (" + code + ')';
						}
					}
					catch (AutodiscoverException aex)
					{
						ApplicationLog.WriteFrameworkException(aex, operation);

						errorMessage = aex.Message;

						// The exception's code string is parsed back into an ErrorCode, so a busy
						// server signalled by an exception gets the same retry as a busy response.
						var errorCode = EnumUtil.ParseErrorCode(aex.Code);

						serverIsBusy = (errorCode == ErrorCode.ServerBusy);
					}
					catch (Exception exception)
					{
						ApplicationLog.WriteFrameworkException(exception, operation);

						// When a wrapper is produced it supplies the connection and authorisation
						// flags; otherwise both stay false.
						var webWrapper = WebExceptionWrapper.FromException(exception);

						if (webWrapper != null)
						{
							webWrapper.WriteExtendedDetails(true);

							connectionFailure = webWrapper.IsConnectFailure;
							unauthorizedError = webWrapper.IsUnauthorisedError();
						}

						errorMessage = exception.Message;
					}
					finally
					{
						if (serverIsBusy)
						{
							// tryNumber counts attempts: after attempts 1, 2 and 3 report busy,
							// the thread waits five seconds and retries. A fourth busy attempt
							// throws 'Server is busy', and because the throw is in finally, it
							// leaves the method instead of becoming an error message.
							if (tryNumber <= 3)
							{
								auditedBlock.WriteLine("The server is busy; waiting to retry...");

								Thread.Sleep(5000);

								exitLoop = false;
							}
							else
								throw new ApplicationException("Server is busy");
						}

						cancelAutoDiscover = ShouldCancelAutodiscover(auditedBlock);

						// A cancellation reported after any attempt ends the loop, including
						// during a busy retry.
						exitLoop |= cancelAutoDiscover;
					}
				}
			}

			cancelAutoDiscover |= ShouldCancelAutodiscover();

			// A cancelled query returns no server but keeps any redirect address and error text
			// already gathered.
			if (cancelAutoDiscover)
				server = null;

			return new GetEWSServerResult(autodiscoverUrl, settings, server, redirectEmailAddress, errorMessage, connectionFailure, unauthorizedError);
		}

		/// <summary>
		/// Reads a hexadecimal string as a 32-bit value and slices its binary digits into fields: 4
		/// bits ignored, 6 bits of service pack, 6 of release version, 1 ignored bit and 15 of
		/// revision. They are returned as Version(servicePack, releaseVersion, revision); for
		/// example '704F8005' gives Version(1, 15, 5). A conversion failure is logged and null is
		/// returned.
		/// </summary>
		private static Version GetVersionFromHex(string value)
		{
			Version versionInfo = null;

			if (!value.IsNullOrWhiteSpace())
			{
				try
				{
					string binaryValue = Convert.ToString(Convert.ToInt32(value, 16), 2);

					// Convert.ToString drops leading zeros, so a value whose top bit is clear but
					// whose next bit is set gives 31 digits and gets one '0' back to keep the
					// field offsets; '704F8005' gives 31 digits and is padded to 32.
					if (binaryValue.Length == 31)
						binaryValue = '0' + binaryValue;

					Convert.ToInt32(binaryValue.Substring(0, 4), 2);	// format
					int servicePack = Convert.ToInt32(binaryValue.Substring(4, 6), 2);
					int releaseVersion = Convert.ToInt32(binaryValue.Substring(10, 6), 2);
					Convert.ToInt32(binaryValue.Substring(16, 1), 2);	// unused
					int revision = Convert.ToInt32(binaryValue.Substring(17, 15), 2);

					versionInfo = new Version(servicePack, releaseVersion, revision);
				}
				catch (Exception exception)
				{
					ApplicationLog.WriteFrameworkException(exception);
				}
			}
			return versionInfo;
		}

		/// <summary>
		/// Names of XML elements and attribute values, plus the default page size, held as
		/// compile-time constants.
		/// </summary>
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_DISPLAY_NAME = "DisplayName";
			internal const string XML_ELEMENT_NAME_PRIMARY_SMTP_ADDRESS = "PrimarySmtpAddress";
			internal const string XML_ELEMENT_NAME_EXTERNAL_IDENTIFIER = "ExternalIdentifier";
			internal const string XML_ELEMENT_NAME_SECURITY_IDENTIFIER = "Sid";
			internal const string XML_ATTRIBUTE_NAME_STANDARD_USER = "StandardUser";
			internal const string XML_ATTRIBUTE_VALUE_DEFAULT_USER = "Default";
			internal const string XML_ATTRIBUTE_VALUE_ANONYMOUS_USER = "Anonymous";

			// Determines the page size in the calls to EWSSendingMailbox.GetPublicFolders
			// should be between 50-250 when in use against Microsoft Office 365
			// and preferably between 50-100 when using on-premise servers
			internal const int DEFAULT_PAGE_SIZE = 100;
		}

		/// <summary>
		/// Raised synchronously, with a null sender, each time a cancellable operation checks
		/// whether to stop; handlers set Cancel on the arguments to request cancellation.
		/// </summary>
		public static event CancelOperationEventHandler CancelOperation;

		public delegate void CancelOperationEventHandler(object sender, CancelOperationEventArgs e);

		/// <summary>
		/// Arguments for one cancellation check. Cancel starts false and is read back once every
		/// handler has run, so with several handlers the last value written wins.
		/// </summary>
		public class CancelOperationEventArgs : EventArgs
		{
			internal CancelOperationEventArgs(EWSCancellableOperation operation)
			{
				Operation = operation;
				Cancel = false;
			}

			public EWSCancellableOperation Operation { get; }

			public bool Cancel { get; set; }
		}

		internal static void OnCancelOperation(CancelOperationEventArgs e)
		{
			// With no subscribers nothing is invoked and Cancel stays false.
			CancelOperation?.Invoke(null, e);
		}

		/// <summary>
		/// Returns the Cancel value the handlers left set, and logs a warning to the audited block
		/// when one is given and the operation was cancelled.
		/// </summary>
		internal static bool ShouldCancelOperation(EWSCancellableOperation operation, AuditedBlock auditedBlock = null)
		{
			var e = new CancelOperationEventArgs(operation);

			OnCancelOperation(e);

			if (e.Cancel && auditedBlock != null)
			{
				var name = operation.ToEnglishName(true).ToLowerInvariant();

				auditedBlock.WriteLine("WARNING: The {0} operation was cancelled", name);
			}
			return e.Cancel;
		}

		/// <summary>
		/// Used throughout the discovery methods. Passing an audited block also logs the
		/// cancellation warning there, while calls without one only poll.
		/// </summary>
		internal static bool ShouldCancelAutodiscover(AuditedBlock auditedBlock = null)
		{
			// See https://msdn.microsoft.com/en-us/library/exchange/hh352638(v=exchg.140).aspx

			return ShouldCancelOperation(EWSCancellableOperation.Autodiscover, auditedBlock);
		}
	}
}
