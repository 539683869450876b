namespace PassMan.Client.ServiceModels
{
    public class CredentialServiceModel
    {
    }
}
