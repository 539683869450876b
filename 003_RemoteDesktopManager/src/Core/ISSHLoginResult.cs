namespace Core
{
    public interface ISSHLoginResult
    {
    }
}
