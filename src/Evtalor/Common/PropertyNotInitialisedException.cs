/*
 * An exception whose message names the calling property or member, which the compiler supplies
 * through CallerMemberName when no name is passed.
 */
using System;
using System.Runtime.CompilerServices;

namespace Evtalor.Common
{
    public class PropertyNotInitialisedException : Exception
    {
        public PropertyNotInitialisedException([CallerMemberName] string callerName = "")
            : base($"The value of property '{callerName}' has not been initialised")
        { }
    }
}
