namespace Core
{
    public interface ISelectRoboFormPasswordEntryResult
    {
    }
}
