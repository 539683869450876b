namespace PassMan.Client.ServiceModels
{
    /// <summary>
    /// A credential as the version 4 REST API of Pleasant Password Server gives it.
    /// </summary>
    public class SCredential : CredentialServiceModel
    {
    }
}
