using System;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    /// <summary>
    /// A reader of a Secret Server through one of its web services: lists the secrets and reads their credentials.
    /// </summary>
    public interface ISecretServerAdapter : IDisposable
    {
        bool IsConnected { get; }

        SecretServerGetCredentialsResult GetCredentials(string secretId);

        SecretServerEntry[] GetEntries();

        string GetIDByName(string secretName);

        string GetName(string secretId);

        string GetTemplate(string secretId);

        bool IsSecretIdExists(string secretId);
    }
}
