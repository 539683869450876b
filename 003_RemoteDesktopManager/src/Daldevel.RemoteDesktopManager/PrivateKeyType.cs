namespace Daldevel.RemoteDesktopManager
{
    public enum PrivateKeyType
    {
        None,
        Undefined,
        PrivateKeyFile,
        PrivateKeyData,
        OpenSSH,
        OpenSSHKeyFile,
        OpenSSHData,
        PrivateKeySearch,
        LocalSearch,
        Connection,
        DatabaseConnection,
        RepositoryConnection,
        RdmVault,
        RdmVaultData,
        SSHAgent,
        UseCredentialsPassword,
    }
}
