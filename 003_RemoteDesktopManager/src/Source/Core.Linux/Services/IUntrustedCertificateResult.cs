/*
 * Reports a user's choice about an untrusted certificate: cancel, or always trust.
 */
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUntrustedCertificateResult
    {
        bool Canceled { get; }
        bool AlwaysTrust { get; }
    }
}
