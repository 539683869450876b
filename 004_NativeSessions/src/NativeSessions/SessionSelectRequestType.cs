namespace Daldevel.NativeSessions
{
    /// <summary>
    /// What an Apple Remote Desktop session asks for when another user is logged in.
    /// </summary>
    public enum SessionSelectRequestType
    {
        AskOtherUserLogin,
        ShareDisplay,
        VirtualDisplay,
    }
}
