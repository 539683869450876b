namespace PassMan.Client.ServiceModels
{
    public class CredentialGroupServiceModel
    {
    }
}
