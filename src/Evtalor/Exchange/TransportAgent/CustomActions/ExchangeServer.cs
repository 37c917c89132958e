/*
 * Exchange Server generations the installer tells apart, with Unknown when none is detected.
 */
namespace Evtalor.Exchange.TransportAgent.CustomActions
{
    public enum ExchangeServer
    {
        ExchangeServer2007 = 0,
        ExchangeServer2010 = 1,
        ExchangeServer2013OrHigher = 2,
        Unknown = 3,
    }
}
