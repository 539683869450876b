namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialResolverConnectionType
    {
        None,
        Default,
        Static,
        ConnectionString,
        Credential1Password,
        KeeperSdk,
        OTP,
        OTPOnly,
        OneTimePassword,
        PedmRdmDynamic,
        PleasantPassword,
        PrivateKey,
        QuickConnectCredentialNoKey,
        RSASecurID,
        SecretServerRest,
        ThycoticSecretServer,
        SelectiveOTPHost,
        SelectiveOTPMultitier,
        SolroTiarkAAM,
        ExternalPlatform,
    }
}
