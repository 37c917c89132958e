/*
 * Finds the EWS servers for an Active Directory user, either across a whole environment or for one
 * settings object. The environment overload runs up to three settings passes in a fixed order and
 * stops as soon as a pass yields a real server; every pass adds its servers and step notes to one
 * collection. The settings overload tries exactly one primary path: a fixed EWS URL, a fixed
 * autodiscover URL, or Service Connection Point lookup. If that leaves the collection empty, it
 * falls back to the user's email address and then, on-premises only, to a home-server default.
 * DiscoverEWSServers queries one autodiscover URL for each of the user's identities and follows
 * redirects. At each stage EWSUtilities.ShouldCancelAutodiscover is polled; once it reports
 * cancellation, no further queries start and the collection each method returns is cleared.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Operations;
using EWSE = Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory {
  /// <summary>
  ///   Extension methods for ADUser.
  /// </summary>
  public static partial class ADUserExtensions {

    /// <summary>
    ///   Get a collection of Exchange WebServices server available to a user in the specified environment.
    /// </summary>
    /// <param name="user">The user to query.</param>
    /// <param name="environment">The environment to be queried.</param>
    public static EWSServerCollection GetExchangeWebServicesServers(this ADUser user, EWSEnvironment environment) {
      Guard.NotNull(user);
      Guard.NotNull(nameof(environment), environment);

      // Accumulates the servers and step notes from every pass below; callers receive this single
      // merged collection.
      EWSServerCollection result = new EWSServerCollection();

      // Polled with a null block because the audit block does not exist yet; if this is already
      // true, every pass below is skipped and the result stays empty.
      bool cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(null);

      using (AuditedBlock block = new AuditedBlock(new EWSOperation(nameof(ADUserExtensions) + "." + nameof(GetExchangeWebServicesServers)))) {

        if (cancelDueToNotLeasedLicense)
          block.WriteLine("Autodiscover has been cancelled before this method was called; no action will be taken");
        else
          block.WriteLine("Determining available EWS Servers for user '{0}' ({1}, mailbox-enabled = {2})", user.DisplayOrCommonName, user.DistinguishedName, user.IsMailboxEnabled);

        // Gates every later pass: once a pass returns a collection whose HasRealServer is true,
        // the remaining passes are skipped, while a non-empty collection without a real server
        // lets the next pass run.
        Boolean foundRealServers = false;

        // On-premises runs here only when UseOnPremisesFirst is set, and the matching branch at
        // the end requires it unset, so on-premises is queried at most once; with all three
        // settings and the flag false, the order is Office 365, hosted, on-premises.
        if (!foundRealServers && environment.OnPremisesSettings != null && environment.UseOnPremisesFirst && !cancelDueToNotLeasedLicense) {

          result.AddStepTaken("### Querying for On-Premises Exchange Servers");
          // The true report flag makes the settings overload log the user and, when raw data
          // logging is on, the settings details.
          EWSServerCollection first = GetExchangeWebServicesServers(user, environment.OnPremisesSettings, true);

          result.AddRange(first);

          foundRealServers = first.HasRealServer;
          // Re-polled after each pass, this time passing the block, so a cancellation raised
          // during the query stops the passes that follow.
          cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
        }

        // Office 365...

        if (!foundRealServers && environment.Office365Settings != null && !cancelDueToNotLeasedLicense) {
          // Query the service configured in the settings...
          result.AddStepTaken("### Querying Office 365");

          // Same per-settings search as the other passes, using the Office 365 settings object.
          EWSServerCollection office365 = GetExchangeWebServicesServers(user, environment.Office365Settings, true);

          result.AddRange(office365);

          foundRealServers = office365.HasRealServer;
          cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
        }

        // Hosted (Off-Premises) servers...

        if (!foundRealServers && environment.HostedSettings != null && !cancelDueToNotLeasedLicense) {
          // Query the service configured in the settings...
          result.AddStepTaken("### Querying for Hosted (Off-Premises) Exchange Servers");

          // Hosted settings are searched only if neither earlier pass found a real server.
          EWSServerCollection off = GetExchangeWebServicesServers(user, environment.HostedSettings, true);

          result.AddRange(off);

          foundRealServers = off.HasRealServer;
          cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
        }


        // On-Premises...

        if (!foundRealServers && environment.OnPremisesSettings != null && !environment.UseOnPremisesFirst && !cancelDueToNotLeasedLicense) {
          // Query the service configured in the settings...
          result.AddStepTaken("### Querying for On-Premises Exchange Servers");

          // Last resort when UseOnPremisesFirst is false; when the flag is true, on-premises has
          // already run at the top.
          EWSServerCollection onPrem = GetExchangeWebServicesServers(user, environment.OnPremisesSettings, true);

          result.AddRange(onPrem);

          foundRealServers = onPrem.HasRealServer;
          cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
        }

        // Redirection...
        if (result.WasRedirectedToOffice365 && environment.Office365Settings != null && !cancelDueToNotLeasedLicense)
          block.WriteLine("The autodiscover mechanism redirected to Office 365...");

        // The summary is written only when not cancelled, because a cancelled result is emptied
        // below and the count would not match what callers get.
        if (!cancelDueToNotLeasedLicense)
          block.WriteLine("Found {0} EWS Server(s); foundRealServers = {1}", result.Count, foundRealServers);
      }

      // Servers gathered before a cancellation are discarded, so callers get an empty collection
      // rather than a partial one.
      if (cancelDueToNotLeasedLicense)
        result.Clear();

      // Done...

      return result;
    }

    /// <summary>
    ///   Get a collection of Exchange WebServices server available to the user.
    /// </summary>
    /// <param name="user">The user to query.</param>
    /// <param name="settings">The settings that will be used in determining the server addresses to query.</param>
    public static EWSServerCollection GetExchangeWebServicesServers(this ADUser user, EWSSettingsBase settings)

      => GetExchangeWebServicesServers(user, settings, true);


    /// <summary>
    ///   Get a collection of Exchange WebServices server available to the user.
    /// </summary>
    /// <param name="user">The user to query.</param>
    /// <param name="settings">The settings that will be used in determining the server addresses to query.</param>
    /// <param name="report">Whether to report the user and the settings being used.</param>
    private static EWSServerCollection GetExchangeWebServicesServers(this ADUser user, EWSSettingsBase settings, bool report) {

      // Both arguments are required; the settings drive which discovery path is taken below.
      Guard.NotNull(user);
      Guard.NotNull(nameof(settings), settings);

      // Because the EWS endpoint for specific users may be different, we obtain (if available) the full list of
      // ports and addresses that could be used...

      EWSServerCollection result = new EWSServerCollection();

      // Set only to true or false. It becomes false after a failed connectivity test or after a
      // fixed autodiscover URL query, and that suppresses both fallbacks further down.
      bool? found = true;
      // Polled once before any work; if already cancelled, only the cancellation note is logged
      // and the fallbacks are skipped as well.
      bool cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(null);

      using (AuditedBlock block = new AuditedBlock(new EWSOperation(nameof(ADUserExtensions) + "." + nameof(GetExchangeWebServicesServers)))) {

        if (!cancelDueToNotLeasedLicense) {

          if (report) {
            block.WriteLine("Determining available EWS Servers for user '{0}' ({1}, mailbox-enabled = {2})", user.DisplayOrCommonName, user.DistinguishedName, user.IsMailboxEnabled);

            // Settings details, including the credentials report, are written only when raw data
            // logging is enabled.
            if (ApplicationLog.RawDataLogging) {
              string settingsType = settings.Type.ToEnglishName();

              block.WriteLine("Settings Type: {0}", settingsType);
              settings.Credentials.ReportTo(block);

              if (!settings.FixedEwsUrl.IsNullOrWhiteSpace())
                block.WriteLine("Fixed EWS URL: {0}", settings.FixedEwsUrl);

              if (!settings.AutodiscoverUrl.IsNullOrWhiteSpace())
                block.WriteLine("Fixed autodiscover URL: {0}", settings.AutodiscoverUrl);

              block.WriteLine("Use first good EWS URL: {0}", settings.UseFirstGoodEwsUrl);
            }
          }

          // Precedence is fixed EWS URL, then fixed autodiscover URL, then SCP lookup; exactly one
          // of these three branches runs.
          if (!settings.FixedEwsUrl.IsNullOrWhiteSpace()) {
            block.WriteLine("Using fixed EWS URL: {0}", settings.FixedEwsUrl);

            // The server is built directly from the URL with the settings' credentials and type,
            // without any autodiscover query.
            EWSServer explicitService = EWSServer.Build(settings.FixedEwsUrl, user, settings.Credentials, settings.Type);

            // This may be a connectivity test...
            if (settings.TestMechanism.HasValue) {
              bool useDefaultCredentials = !explicitService.UsingDefaultCredentials;

              // The server is added only if the test succeeds; on failure found becomes false, so
              // the result stays empty and neither fallback runs.
              EWSServer.TestConnectivityResult connectivityResult = explicitService.TestConnectivity(useDefaultCredentials, settings.TestMechanism.Value);
              result.AddStepTaken("Result of connectivity test to '{0}': {1}", explicitService.ResolvedUrl, connectivityResult.Message);

              if (connectivityResult.Success) {
                // Without a test mechanism the fixed server is added unconditionally, also flagged
                // as a fixed step.
                result.Add(explicitService, EWSServerCollection.AddServerStepTaken.AsStepTakenFixed);
              } else {
                found = false;
              }
            }
            else
              result.Add(explicitService, EWSServerCollection.AddServerStepTaken.AsStepTakenFixed);

            cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
          }
          else if (!settings.AutodiscoverUrl.IsNullOrWhiteSpace()) {
            // In this branch SCP lookup is never done; only the given autodiscover URL is queried.
            block.WriteLine("Querying the fixed autodiscover URL (no SCP lookup will be performed)");

            try {
              // Get the list of combinations that have been tested...
              List<string> testedCombinations = new List<string>();

              // A fresh tested-combinations list is created for this single query and passed down
              // to the autodiscover calls.
              EWSServerCollection servers = DiscoverEWSServers(user, settings.AutodiscoverUrl, settings, testedCombinations);

              result.AddRange(servers);
              // Set whether or not any servers came back, so the fallbacks are skipped after a
              // completed query; if DiscoverEWSServers throws, found stays true and the fallbacks
              // may still run.
              found = false;

            } catch (Exception ex) {
              // The exception is passed to the audit block rather than rethrown; the cancellation
              // poll still follows.
              block.HandleFrameworkException(ex);
            }

            cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
          }

          else {
            bool doSCPLookup = true;

            // With SCP lookup disabled, nothing is queried in this branch, so the result stays
            // empty and the email-address fallback below takes over.
            if (settings.NoScpLookup) {
              block.WriteLine("NOTE: SCP lookup has been disabled through settings");
              result.AddStepTaken("Skipping SCP lookup");
              doSCPLookup = false;
            }

            if (doSCPLookup) {

              // Find the Service Control Points in Active Directory...
              block.WriteLine("Querying Active Directory for Service Connection Points...");
              result.AddStepTaken("Searching the domain for Service Connection Points");

              try {

                // Reads the autodiscover URLs published as Service Connection Points in the user's
                // domain.
                List<string> scps = ActiveDirectoryUtilities.GetExchangeServiceConnectionPointURLs(user.DomainName);

                // Both a null list and an empty list lead to the warning branch.
                if (scps != null && scps.Count > 0) {

                  block.WriteLine("Found {0} SCP(s) in Active Directory", scps.Count);

                  if (scps.Count == 1)
                    result.AddStepTaken("Found one Service Connection Point in the domain");
                  else
                    result.AddStepTaken("Found {0} Service Connection Points in the domain", scps.Count);

                  // Get the list of combinations that have been tested...
                  List<string> testedCombinations = new List<string>();

                  // Iterate through...
                  foreach (string scp in scps) {

                    // Blank entries are skipped, but the cancellation poll below still runs for
                    // them.
                    if (!scp.IsNullOrWhiteSpace()) {
                      // The same list is passed for every SCP, so combinations recorded while
                      // querying one SCP are visible when querying the next.
                      EWSServerCollection servers = DiscoverEWSServers(user, scp, settings, testedCombinations);

                      result.AddRange(servers);

                      // Because the result is cumulative, any entry stops the loop; for example,
                      // if the first of three SCPs yields nothing and the second yields a server,
                      // the third is not queried.
                      if (!result.IsEmpty && settings.UseFirstGoodEwsUrl)
                        break;
                    }

                    cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);

                    if (cancelDueToNotLeasedLicense)
                      break;
                  }
                }
                else {
                  block.WriteLine("WARNING: No SCPs were found in Active Directory");
                  result.AddStepTaken("No Service Connection Points were found in the domain");
                }

              } catch (Exception ex) {
                // Failures from the lookup or from discovery are reported to the block; servers
                // already added to the result are kept.
                block.HandleFrameworkException(ex);
              }
            }

          }

        }
        else
          block.WriteLine("Autodiscover has been cancelled before this method was called; no action will be taken");


        // First fallback: runs only when every path above produced nothing, found is still true
        // and autodiscover has not been cancelled.
        if (result.IsEmpty) {
          // We got nothing...

          if (found == true && !cancelDueToNotLeasedLicense) {
            // Just in case autodiscover doesn't manage to locate the EWS server, try from the primary SMTP address...

            string primaryEmailAddress = null;

            // On-premises settings use the user's primary SMTP address; other settings use the
            // mail attribute.
            if (settings.IsOnPremises)
              primaryEmailAddress = user.GetPrimarySMTPAddress();
            else
              primaryEmailAddress = user.Mail;

            if (!primaryEmailAddress.IsNullOrWhiteSpace()) {
              block.WriteLine("Continuing autodiscover using primary email address '{0}'...", primaryEmailAddress);

              // The overrides below are applied to the clone, and clearing both fixed URLs and
              // disabling SCP lookup means the address-based query is not steered to the paths
              // tried above.
              EWSSettingsBase clone = settings.Clone<EWSSettingsBase>();

              clone.AutodiscoverUrl = null;
              clone.FixedEwsUrl = null;
              clone.NoScpLookup = true;

              // Passing false keeps the nested search from repeating the user and settings report.
              EWSServerCollection deeperResult = EWSUtilities.GetExchangeWebServicesServers(primaryEmailAddress, clone, false);
              result.AddRange(deeperResult);
            }

            else
              result.AddStepTaken("Unable to autodiscover because the primary email address for user '{0}' could not be determined", user.DisplayOrCommonName);

            cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
          }
        }

        if (result.IsEmpty) {
          // An EWS implementation cannot be found for the remote user.
          // If we're in on-premises mode then default (OLD method) will be used...

          if (found == true && settings.IsOnPremises && !cancelDueToNotLeasedLicense) {
            block.WriteLine("WARNING: The standard autodiscover mechanism has not found any servers; using defaults...");

            // GetPrincipal with false returns null instead of throwing, and both an SMTP-type
            // identity and a home server are needed before the default server is added.
            UserIdentity identity = user.GetIdentities(false, true, false, true, block).GetPrincipal(false);
            string homeServer = user.GetHomeServer();

            if (identity != null && !homeServer.IsNullOrWhiteSpace()) {
              EWSServer defaultServer = EWSServer.Build("https://" + homeServer + "/EWS/Exchange.asmx", identity, settings.Credentials, settings.Type);

              result.Add(defaultServer, EWSServerCollection.AddServerStepTaken.AsStepTakenDefault);

              block.WriteLine("Added standard internal EWS server:");
              block.WriteLine("  URL: {0}", defaultServer.ResolvedUrl);
              block.WriteLine("  Identity: {0}", identity.Identity);
            }

            cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);
          }
        }
      }

      // The OR keeps any earlier cancellation set, and this final poll uses a null block because
      // the audit block has already been disposed.
      cancelDueToNotLeasedLicense |= EWSUtilities.ShouldCancelAutodiscover(null);

      if (cancelDueToNotLeasedLicense)
        result.Clear();

      return result;
    }


    /// <summary>
    ///   Query the autodiscover mechanism using all possible combinations of ExchangeImpersonation and Credentials.
    /// </summary>
    private static EWSServerCollection DiscoverEWSServers(this ADUser user, string autodiscoverUrl, EWSSettingsBase settings, List<string> testedCombinations) {
      // Each call gets its own collection; only testedCombinations is shared with the caller.
      EWSServerCollection result = new EWSServerCollection();

      // If cancellation is already signalled, no autodiscover query is made and an empty
      // collection is returned.
      Boolean cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(null);

      EWSOperation operation = new EWSOperation(nameof(ADUserExtensions) + "." + nameof(DiscoverEWSServers));

      // Logging...

      using (AuditedBlock block = new AuditedBlock(operation)) {

        if (!cancelDueToNotLeasedLicense) {

          block.WriteLine("Reading autodiscover information from '{0}' for '{1}'", autodiscoverUrl, user.FullDescription);

          // Dampen exception noise...
          ApplicationLog.SetHandleExceptionsSilently();

          // The finally clause restores normal exception handling even when identity lookup or a
          // query throws.
          try {

            block.WriteLine("Looking up identities to use for autodiscover...");

            // Uses the same identity lookup arguments as the on-premises default fallback in the
            // settings overload.
            List<UserIdentity> identities = user.GetIdentities(false, true, false, true, block);

            // The exception is caught below and logged as a warning, so the caller receives an
            // empty collection, not an exception.
            if (identities == null || identities.Count == 0)
              throw new ApplicationException("Unable to determine any identities for the user to query the autodiscover service");

            // Identities are tried in list order, and the loop ends at the first one that yields a
            // server, a redirect or a connection failure.
            foreach (UserIdentity identity in identities) {

              if (identity.Type == EWSE.IdentityType.UserPrincipalName)
                result.AddStepTaken("Querying autodiscover service '{0}' for UPN '{1}'", autodiscoverUrl, identity.Identity);
              else
                result.AddStepTaken("Querying autodiscover service '{0}' for email address '{1}'", autodiscoverUrl, identity.Identity);

              // Get the service by any means possible...
              GetEWSServerResult getResult = EWSUtilities.GetEWSServerFromAutodiscoverService(autodiscoverUrl, identity, null, settings, testedCombinations);

              // If we found an EWS service, we're done...

              if (result.AddFromResult(getResult))
                break;

              // We did not find a service, and it's possible this was because the autodiscover service redirected to another email address.

              // Deal with logging...

              if (!getResult.ErrorMessage.IsNullOrWhiteSpace())
                result.AddStepTaken(getResult.ErrorMessage);

              // Both kinds of redirect end the loop, so the remaining identities are not queried
              // against this URL.
              if (getResult.HasRedirectEmailAddress) {

                // An Office 365 redirect is only recorded with AddOffice365 and not queried here;
                // the environment overload later checks WasRedirectedToOffice365.
                if (getResult.IsRedirectToOffice365()) {

                  result.AddStepTaken("The request has been redirected to Office 365 email address '{0}'...", getResult.RedirectEmailAddress);
                  block.WriteLine("Redirecting to Office 365 email address '{0}'...", getResult.RedirectEmailAddress);

                  result.AddOffice365(getResult.RedirectEmailAddress, true);

                  break;
                }
                else {

                  result.AddStepTaken("The request has been redirected to email address '{0}'...", getResult.RedirectEmailAddress);
                  block.WriteLine("Redirecting to email address '{0}'...", getResult.RedirectEmailAddress);

                  // Query again using the redirected email address...
                  EWSServerCollection redirectedResult = EWSUtilities.GetExchangeWebServicesServers(getResult.RedirectEmailAddress, settings, false);

                  // The redirected address is searched with the same settings but without this
                  // call's tested-combinations list, and its results are merged in.
                  result.AddRange(redirectedResult);

                  break;
                }
              }
              else if (getResult.ConnectionFailure) {

                // A connection failure stops the loop, because every remaining identity would be
                // sent to the same unreachable URL.
                block.WriteLine("The server is not available; no further connection attempts will be made");
                break;
              }

              // Polled between identities so that a cancellation stops the loop before the next
              // query.
              cancelDueToNotLeasedLicense = EWSUtilities.ShouldCancelAutodiscover(block);

              if (cancelDueToNotLeasedLicense)
                break;
            }
          }
          catch (Exception ex)
            // Always report serious failures...
            { ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Warning); }
          finally
            { ApplicationLog.SetHandleExceptionsNormally(); }
        }
      }

      // Hard stop...

      cancelDueToNotLeasedLicense |= EWSUtilities.ShouldCancelAutodiscover(null);

      // Any partial results are discarded when cancellation was seen at any point, including this
      // final poll.
      if (cancelDueToNotLeasedLicense)
        result.Clear();

      // Done...

      return result;
    }
  }

  /// <summary>
  ///   This class supports the scenario in which an identity is to be selected from local Active Directory
  ///   with a preference for an SMTP email address.
  /// </summary>
  internal static class UserIdentityExtension {

    /// <summary>
    /// Maps a user principal name to PrincipalName and both SMTP kinds to PrimarySmtpAddress;
    /// returns null for a null identity, blank identity text or any other identity type.
    /// </summary>
    public static Independentsoft.Exchange.Identity ToIdentity(this UserIdentity userIdentity, AuditedBlock reportTo) {
      Independentsoft.Exchange.Identity result = null;

      if (userIdentity != null && !userIdentity.Identity.IsNullOrWhiteSpace()) {
        if (userIdentity.Type == EWSE.IdentityType.UserPrincipalName)
          result = new Independentsoft.Exchange.Identity() { PrincipalName = userIdentity.Identity };
        else if (userIdentity.Type == EWSE.IdentityType.SmtpAddress)
          result = new Independentsoft.Exchange.Identity() { PrimarySmtpAddress = userIdentity.Identity };
        else if (userIdentity.Type == EWSE.IdentityType.UnknownLikelytoBeSmtpAddress) {
          // The block is optional, so a null reportTo only skips the note.
          reportTo?.WriteLine("NOTE: Assuming mail property '{0}' is the correct Primary SMTP Address", userIdentity.Identity);
          result = new Independentsoft.Exchange.Identity() { PrimarySmtpAddress = userIdentity.Identity };
        }
      }

      return result;
    }

    /// <summary>
    /// Returns null for a null sequence or when no SMTP-type identity exists, unless
    /// throwIfNotFound asks for an exception; identities of type UserPrincipalName are never
    /// chosen.
    /// </summary>
    internal static UserIdentity GetPrincipal(this IEnumerable<UserIdentity> identities, Boolean throwIfNotFound) {

      if (identities == null) {
        if (throwIfNotFound)
          throw new ArgumentNullException(nameof(identities));

        return null;
      }

      UserIdentity principal = null;

      // An identity of type SmtpAddress is taken before one of type UnknownLikelytoBeSmtpAddress.
      // The first match of each type wins.
      principal ??= identities.FirstOrDefault(candidate => candidate.Type == EWSE.IdentityType.SmtpAddress);
      principal ??= identities.FirstOrDefault(candidate => candidate.Type == EWSE.IdentityType.UnknownLikelytoBeSmtpAddress);

      // With throwIfNotFound false, a missing principal comes back as null, which the
      // default-server fallback checks before building a URL.
      if (principal == null && throwIfNotFound)
        throw new ApplicationException("Failed to find an identity to query the Outlook provider autodiscover service");

      return principal;
    }
  }

}
