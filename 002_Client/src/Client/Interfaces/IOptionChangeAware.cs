namespace Client.Interfaces
{
    /// <summary>
    /// A view that follows the options changed by the other views of its window.
    /// </summary>
    public interface IOptionChangeAware
    {
        void OptionChanged(string optionName, object option);
    }
}
