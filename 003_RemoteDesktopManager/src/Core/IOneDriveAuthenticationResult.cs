namespace Core
{
    public interface IOneDriveAuthenticationResult
    {
    }
}
