/*
 * Replaces the process-wide Rebex certificate engine with one that accepts whatever certificate it
 * is given, and can later put the Rebex default engine back. The private constructor and the
 * static instance mean that AcceptAll always installs the same object. Each switch runs inside a
 * CommonOperation that is a child of the caller's operation, and each is logged at debug level.
 */
using System.Collections.Generic;
using Rebex.Security.Certificates;

namespace Evtalor.Common
{
    internal class AcceptAllCerticatesEngine : CertificateEngine
    {
        // this is a singleton
        private static readonly AcceptAllCerticatesEngine Instance = new AcceptAllCerticatesEngine();

        private AcceptAllCerticatesEngine()
        {}

        /// <summary>
        /// The chain holds only the presented certificate; extraStore is ignored, so no
        /// intermediate or root certificates are looked up.
        /// </summary>
        public override CertificateChain BuildChain(Certificate certificate, IEnumerable<Certificate> extraStore)
        {
            return new CertificateChain(new[] { certificate });
        }

        public override ValidationResult Validate(CertificateChain chain, CertificateValidationParameters parameters)
        {
            // Every chain and parameter set gets a result built from the zero value of
            // ValidationStatus, and neither argument is inspected.
            return new ValidationResult(default(ValidationStatus));
        }

        public static void AcceptAll(OperationBase parentOperation)
        {
            using (var operation = new CommonOperation(nameof(AcceptAllCerticatesEngine), nameof(AcceptAll), parentOperation))
            {
                CertificateEngine.SetCurrentEngine(Instance);

                operation.Debug("The Rebex components are configured to accept all SSL/TLS certificates");
            }
        }

        public static void RestoreDefault(OperationBase parentOperation)
        {
            using (var operation = new CommonOperation(nameof(AcceptAllCerticatesEngine), nameof(RestoreDefault), parentOperation))
            {
                // SetCurrentEngine is process-wide, so this affects every Rebex connection made
                // afterwards, not only the caller's.
                CertificateEngine.SetCurrentEngine(CertificateEngine.Default);

                operation.Debug("The Rebex components have been restored to their default configuration for accepting SSL/TLS certificates");
            }
        }
    }
}
