/*
 * Defines an exception with a fixed "key has been closed" message that carries the RegistryKeyEx
 * it concerns.
 */
using System;

namespace Evtalor.RuntimeSupport.Exceptions
{
    public class RegistryKeyClosedException : Exception
    {
        /// <summary>
        /// Being internal, only code in this assembly can create it.
        /// </summary>
        internal RegistryKeyClosedException(RegistryKeyEx key)
            : base("The registry key has been closed")
        {
            Key = key;
        }

        public RegistryKeyEx Key { get; private set; }
    }
}
