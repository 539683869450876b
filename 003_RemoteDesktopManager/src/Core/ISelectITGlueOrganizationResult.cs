namespace Core
{
    public interface ISelectITGlueOrganizationResult
    {
    }
}
