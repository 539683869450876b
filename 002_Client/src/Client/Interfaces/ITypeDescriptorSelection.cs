namespace Client.Interfaces
{
    /// <summary>
    /// The part of an entry's settings window that shows the entry's type and lets another type of its family be chosen.
    /// </summary>
    public interface ITypeDescriptorSelection
    {
        bool DisableChangeTypes { get; set; }
    }
}
