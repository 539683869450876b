namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// What a list shows about an entity: whether it is checked as a member.
    /// </summary>
    public class EntityUIState
    {
        public bool IsMember { get; set; }
    }
}
