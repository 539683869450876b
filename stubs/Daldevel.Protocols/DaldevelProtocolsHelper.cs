// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: the text of a protocol operation's result.
namespace Daldevel.Protocols
{
    public static class DaldevelProtocolsHelper
    {
        public static string StringFromError(CompletionCode code)
        {
            switch (code)
            {
                case CompletionCode.Success:
                    return "The operation completed successfully.";
                case CompletionCode.InvalidKey:
                    return "The key is not valid.";
                case CompletionCode.InvalidPassphrase:
                    return "The passphrase is not valid.";
                default:
                    return string.Format("The operation failed ({0}).", (int)code);
            }
        }
    }
}
