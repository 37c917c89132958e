/*
 * Models the three outcomes of a service registration update as a value type wrapping a private
 * int, so outside code gets only the three static instances or default, whose value 0 equals
 * Failure. Equality and hashing go by that int, and the implicit conversion lets a custom action
 * return it directly as an ActionResult.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Evtalor.RuntimeSupport.CustomActions
{
    /// <summary>
    /// The outcome of <see cref="SessionExtensions.UpdateServiceRegistration"/>; as a custom action's result, Failure is
    /// Failure and the rest Success.
    /// </summary>
    public struct UpdateServiceRegistrationResult
    {
        /// <summary>
        /// Holds 0, 1 or 2, matching Failure, Registered and Unregistered.
        /// </summary>
        private readonly int _value;

        private UpdateServiceRegistrationResult(int value)
        {
            _value = value;
        }

        public static readonly UpdateServiceRegistrationResult Failure = new UpdateServiceRegistrationResult(0);
        public static readonly UpdateServiceRegistrationResult Registered = new UpdateServiceRegistrationResult(1);
        public static readonly UpdateServiceRegistrationResult Unregistered = new UpdateServiceRegistrationResult(2);

        public static bool operator ==(UpdateServiceRegistrationResult a, UpdateServiceRegistrationResult b) => a._value == b._value;

        public static bool operator !=(UpdateServiceRegistrationResult a, UpdateServiceRegistrationResult b) => a._value != b._value;

        /// <summary>
        /// Only Failure maps to ActionResult.Failure; Registered and Unregistered both count as
        /// Success.
        /// </summary>
        public static implicit operator ActionResult(UpdateServiceRegistrationResult result) => result == Failure ? ActionResult.Failure : ActionResult.Success;

        public override bool Equals(object obj) => obj is UpdateServiceRegistrationResult other && other._value == _value;

        public override int GetHashCode() => _value;

        /// <summary>
        /// Any value other than 1 or 2, including the default 0, prints as Failure.
        /// </summary>
        public override string ToString() => _value == 1 ? nameof(Registered) : _value == 2 ? nameof(Unregistered) : nameof(Failure);
    }
}
