namespace Core
{
    public interface ISelectITGlueEntryResult
    {
    }
}
