/*
 * Result of a master key prompt: the key, or a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IXmlMasterKeyResult
    {
        bool Canceled { get; }
        string MasterKey { get; }
    }
}
