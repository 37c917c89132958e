/*
 * Builds an Exchange UserId from a directory user or group, copying its display-or-common name,
 * primary SMTP address and SID. Any other directory object type is rejected with an
 * ArgumentException before anything is read.
 */
using Independentsoft.Exchange;
using Evtalor.Common;
using System;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    public static class ADDomainObjectBaseExtensions
    {
        public static UserId MakeUserId(this ADDomainObjectBase obj)
        {
            Guard.NotNull("obj", obj);

            if (!(obj is ADUser) && !(obj is ADGroup))
            {
                throw new ArgumentException("The supplied object is not of a supported type", "obj");
            }

            string primarySMTPAddress = obj.GetPrimarySMTPAddress();

            return new UserId()
            {
                DisplayName = obj.DisplayOrCommonName,
                PrimarySmtpAddress = primarySMTPAddress,
                Sid = obj.Sid
            };
        }
    }
}
