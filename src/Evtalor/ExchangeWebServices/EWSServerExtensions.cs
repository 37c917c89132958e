/*
 * Adds a TestConnectivity overload on EWSServer that takes only the impersonation flag. It
 * forwards to the three-argument overload, passing EWSServer.DefaultTestConnectivityMechanism as
 * the mechanism.
 */
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Mailboxes;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.ExchangeWebServices.Permissions;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    public static partial class EWSServerExtensions
    {
        public static EWSServer.TestConnectivityResult TestConnectivity(this EWSServer server, bool useImpersonation)
        {
            return TestConnectivity(server, useImpersonation, EWSServer.DefaultTestConnectivityMechanism);
        }
    }
}
