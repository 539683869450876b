namespace Core
{
    public interface ISelectAzureKeyVaultResult
    {
        bool Canceled { get; }

        Microsoft.Azure.KeyVault.KeyVaultClient Client { get; }

        Microsoft.Azure.KeyVault.Models.SecretItem SelectedItem { get; }
    }
}
