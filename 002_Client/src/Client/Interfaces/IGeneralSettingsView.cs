namespace Client.Interfaces
{
    /// <summary>
    /// The general page of an entry's settings window: the group the entry is put in, and the one it was in.
    /// </summary>
    public interface IGeneralSettingsView
    {
        string CurrentGroup { get; }

        string OldGroup { get; set; }
    }
}
