namespace Core
{
    public interface IDuo2FAResult
    {
    }
}
