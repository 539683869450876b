// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: how a protocol operation ended.
namespace Daldevel.Protocols
{
    public enum CompletionCode
    {
        Success,
        InvalidKey,
        InvalidPassphrase,
        SUCCESS = Success
    }
}
