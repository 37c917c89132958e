using System;

namespace Evtalor.Common.Dns
{
    /// <summary>
    ///   Helper methods for Dns work.
    /// </summary>
    ///
    public static class DnsHelpers
    {
        public const string EXCHANGE_ONLINE_END_POINT_DOMAIN_NAME = ".mail.protection.outlook.com";

        /// <summary>
        ///   Determines if a specified (mail) end point is Exchange Online (bearing in mind an MX record
        ///   is not the same as an Exchange Online SPF or DKIM record).
        /// </summary>
        /// 
        /// <param name="endPoint">
        ///   The end point to test - this is likely to be the <see cref="MxRecord.Exchange"/> value for
        ///   the record - <b>but</b> at present it is not limited to only <see cref="MxRecord"/> instances.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified end point is an Exchange Online end point, 
        ///   <c>false</c> otherwise.
        /// </returns>
        /// 
        public static bool IsExchangeOnlineMailEndPoint(string endPoint)
        {
            bool result = false;

            // Sanity
            if (endPoint is not null && endPoint.Length > EXCHANGE_ONLINE_END_POINT_DOMAIN_NAME.Length)
            {
                result = endPoint.EndsWith(EXCHANGE_ONLINE_END_POINT_DOMAIN_NAME,
                                           StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }
        /// <summary>
        ///   Determines if a specified (mail) record end point is Exchange Online (bearing in mind an MX record
        ///   is not the same as an Exchange Online SPF or DKIM record).
        /// </summary>
        /// 
        /// <param name="record">
        ///   The record to test.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified record is an Exchange Online end point, 
        ///   <c>false</c> otherwise.
        /// </returns>
        /// 
        public static bool IsExchangeOnlineMailEndPoint(this MxRecord record)
        {
            // Sanity
            if (record is not null)
            {
                return IsExchangeOnlineMailEndPoint(record.Exchange);
            }

            return false;
        }

        public static bool IsExchangeOnlineMailEndPoint(this TxtRecord record)
        {
            // Sanity
            if (record is not null && record.Text is not null)
            {
                return IsExchangeOnlineMailEndPoint(record.Text);
            }

            return false;
        }
    }
}
