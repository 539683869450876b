namespace Client.Interfaces
{
    /// <summary>
    /// A page of a settings window: Save puts its values back and says whether they were valid.
    /// </summary>
    public interface ISettingPage
    {
        bool Save();
    }
}
