using System.Net;
using System.Net.Security;

namespace BRINEMEX.Utilities
{
    /// <summary>
    /// Certificate helper.
    /// </summary>
    public static class CertificateHelper
    {

        /// <summary>
        /// Allows SSL certificates that pass standard validation.
        /// </summary>
        public static void AllowAllCertificates()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errs) => { return errs == SslPolicyErrors.None; };

            // Trust only valid certificates
            ServicePointManager.ServerCertificateValidationCallback =
                ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            // Validate the remote certificate
            ServicePointManager.ServerCertificateValidationCallback +=
                ValidateRemoteCertificate;
        }

        /// <summary>
        /// Validates the remote certificate.
        /// </summary>
        /// <returns><c>true</c>, if remote certificate was validated, <c>false</c> otherwise.</returns>
        /// <param name="sender">The caller as an object instance.</param>
        /// <param name="cert">An X509Certificate.</param>
        /// <param name="chain">An X509Chain.</param>
        /// <param name="policyErrors">A collection of policy errors.</param>
        public static bool ValidateRemoteCertificate(
            object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }
    }
}
