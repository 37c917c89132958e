/*
 * Exception for a registry key that is not empty; it keeps the key and puts its FullName into the
 * message.
 */
namespace Evtalor.RuntimeSupport.Exceptions
{
    using System;

    public class RegistryKeyNotEmptyException : Exception
    {
        internal RegistryKeyNotEmptyException(RegistryKeyEx key) : base($"The registry key '{key.FullName}' is not empty")
        {
            Key = key;
        }

        public RegistryKeyEx Key { get; private set; }
    }
}
