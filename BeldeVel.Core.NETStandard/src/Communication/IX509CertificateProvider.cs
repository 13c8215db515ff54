/*
 * Supplies an X.509 certificate to the communication code that asks for one.
 */
using System.Security.Cryptography.X509Certificates;

namespace BeldeVel.Core.NETStandard.Communication;

public interface IX509CertificateProvider
{
    X509Certificate GetCertificate();
}
