/*
 * Holds a remote endpoint given either as an IP address or as a host name, and turns it into IP
 * addresses on request. Literal addresses skip DNS entirely.
 */
using System.Collections.Generic;
using System.Net;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
    public class FlexibleEndPoint
    {
        public FlexibleEndPoint(string addressOrHostName)
        {
            Guard.NotNullEmptyOrWhitespace("address", addressOrHostName);
            
            // Anything IPAddress.TryParse accepts is treated as an address, so this constructor
            // sets exactly one of Address and HostName.
            if (IPAddress.TryParse(addressOrHostName, out IPAddress _address))
            {
                Address = _address;
            }
            else
            {
                HostName = addressOrHostName;
            }
        }

        public FlexibleEndPoint(IPAddress address)
        {
            Guard.NotNull("address", address);
            Address = address;
        }

        public string? HostName { get; }
        public IPAddress? Address { get; }

        /// <summary>
        /// Prefers the address over the host name. The constructors here always set one of the two,
        /// so they never lead to "&lt;Unknown&gt;".
        /// </summary>
        internal string Formatted
        {
            get
            {
                if (Address != null)
                    return Address.ToString();

                if (HostName != null)
                    return HostName;

                return "<Unknown>";
            }
        }

        public IEnumerable<IPAddress> GetResolvedAddresses(OperationBase parentOperation)
        {
            List<IPAddress> retVal = new List<IPAddress>();

            using (RuntimeSupportOperation operation = new RuntimeSupportOperation(nameof(FlexibleEndPoint), nameof(GetResolvedAddresses), parentOperation))
            {
                if (Address != null)
                {
                    retVal.Add(Address);
                }
                else if (HostName != null)
                {
                    operation.RawData("Resolving host name '" + HostName + "'...");

                    // Dns.GetHostAddresses blocks while resolving and throws when the lookup
                    // fails; that exception is not caught here.
                    IPAddress[] ipAddresses = System.Net.Dns.GetHostAddresses(HostName);
                    retVal.AddRange(ipAddresses);

                    if (retVal.Count == 1)
                    {
                        operation.RawData("The host name resolved to one IP address");
                    }
                    else if (retVal.Count > 1)
                    {
                        operation.RawData($"The host name resolved to {retVal.Count} IP addresses");
                    }
                    else
                    {
                        // An empty list is returned here instead of an exception, so callers must
                        // handle zero addresses.
                        operation.Warning($"Host name '" + HostName + "' did not resolve to any IP addresses");
                    }
                }
            }

            return retVal;
        }
    }
}
