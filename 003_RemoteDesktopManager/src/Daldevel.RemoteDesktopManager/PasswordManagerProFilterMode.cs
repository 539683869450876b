namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the search filters the Password Manager Pro entries.
    /// </summary>
    public enum PasswordManagerProFilterMode
    {
        Name,
        UserName,
        Descend,
        Recursive
    }
}
